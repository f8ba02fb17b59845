/*
 * Base for the CSV parsers, giving every subclass access to the JDE exporter settings.
 */
using Common;
using Common.Configurations;

namespace JdeExporter.FileHandler
{
    public abstract class CsvParser
    {
        protected JdeExporterSettings JdeConfig { get { return ConfigurationManager.GetJdeExporterSettings(); } }
    }
}
