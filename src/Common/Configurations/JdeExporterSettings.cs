/*
 * Holds the JdeExporterSettings section of appsettings.json in settable properties that
 * System.Text.Json fills by exact name; a key left out keeps the default of null, false or zero.
 */
namespace Common.Configurations
{
    public class JdeExporterSettings
    {
        public string ChromeExePath { get; set; }
        public bool SeleniumHeadless { get; set; }
        public double SeleniumImplicitWait { get; set; }
        public int SeleniumTryLimit { get; set; }
        public string ExportFileDirectory { get; set; }
        /// <summary>
        /// Used as a composite format string: the tests pass it to string.Format with a file name
        /// as argument {0}.
        /// </summary>
        public string ExportFilePath { get; set; }
        public string JDEExportFilePath { get; set; }
        public string JDEDataBrowserUrl { get; set; }
        public string JDEUsername { get; set; }
        public string JDEPassword { get; set; }
        public string ItemMasterBrowser { get; set; }
        public string ItemAvailabilityBrowser { get; set; }
        public string ItemMasterFileName { get; set; }
        public string ItemAvailabilityFileName { get; set; }
    }
}
