/*
 * Reads appsettings.json from the application's base directory once, the first time this class is
 * used, and serves its JdeExporterSettings section and ConnectionString value. A missing file or
 * section shows up as a type-initialization exception at that first use.
 */
using System;
using System.IO;
using System.Text.Json;
using Common.Configurations;

namespace Common
{
    public static class ConfigurationManager
    {
        private static readonly JsonElement Settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))).RootElement;
        /// <summary>
        /// Deserialized once with default options, so JSON keys must match property names case for
        /// case; every caller shares this one instance and sees any change made to it.
        /// </summary>
        private static readonly JdeExporterSettings JdeExporterSettings = Settings.GetProperty("JdeExporterSettings").Deserialize<JdeExporterSettings>();

        public static JdeExporterSettings GetJdeExporterSettings()
        {
            return JdeExporterSettings;
        }

        public static string GetConnectionString()
        {
            return Settings.GetProperty("ConnectionString").GetString();
        }
    }
}
