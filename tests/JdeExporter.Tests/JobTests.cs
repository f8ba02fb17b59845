using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.Configurations;
using Database;
using Database.Entities;
using JdeExporter.Exporters;
using JdeExporter.FileHandler;
using Microsoft.EntityFrameworkCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JdeExporter.Tests
{
    // Runs each job as Program.Main joins it, against the PostgreSQL database and the JD Edwards stand-in that the settings name.
    public class JobTests
    {
        /// <summary>
        /// The shared instance from ConfigurationManager; tests that overwrite a property restore
        /// it in finally so later tests see the configured value.
        /// </summary>
        private static readonly JdeExporterSettings JdeConfig = ConfigurationManager.GetJdeExporterSettings();
        /// <summary>
        /// Created once per test run, not per test; each full-export test writes its view file here
        /// before exporting.
        /// </summary>
        private static readonly string ViewDirectory = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Starting this task runs the listener with the configured URL and credentials as soon as
        /// the class's statics initialize; Main loops forever, so the task lasts until the test
        /// process exits.
        /// </summary>
        private static readonly Task WebClient = Task.Run(() => JdeWebClient.Program.Main(new string[] { JdeConfig.JDEDataBrowserUrl, JdeConfig.JDEUsername, JdeConfig.JDEPassword, ViewDirectory }));

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test: it ensures
        /// the export folder exists, truncates all three tables in one statement, and seeds part
        /// 1001, tracked lot LOT-A and one availability row with PART_NUMBER P-OLD.
        /// </summary>
        public JobTests()
        {
            Directory.CreateDirectory(JdeConfig.ExportFileDirectory);
            using (JdeContext Context = new JdeContext())
            {
                Context.Database.ExecuteSqlRaw("TRUNCATE \"MST_JDE_PART\", \"TRC_ITEM_AVAILABILITY\", \"ACT_TRACKING_ASSY\"");
                Context.MST_JDE_PART.Add(new MST_JDE_PART { SHORT_PART_NUMBER = "1001", CUST_PART_NUMBER = "C-OLD", PART_NUMBER = "P-1001" });
                Context.ACT_TRACKING_ASSY.Add(new ACT_TRACKING_ASSY { LOT_NUMBER = "LOT-A" });
                Context.TRC_ITEM_AVAILABILITY.Add(new TRC_ITEM_AVAILABILITY { PART_NUMBER = "P-OLD", SHORT_PART_NUMBER = "1001", LOCATION = "OLD", LOT_NUMBER = "LOT-A", QUANTITY = 1 });
                Context.SaveChanges();
            }
        }

        private static string ItemMasterRow(string ShortPartNumber, string CustPartNumber, string PartNumber)
        {
            // ItemMasterRow("1001", "C-1001", "P-NEW") gives "1001,,,C-1001,,,,,,,P-NEW": short
            // part number in column 0, customer part number in column 3, part number in column 10.
            return ShortPartNumber + ",,," + CustPartNumber + ",,,,,,," + PartNumber;
        }

        private static string ItemAvailabilityRow(string ShortPartNumber, string LotNumber)
        {
            // Puts the short part number in column 0, location WH1 in column 2, the lot in column
            // 3 and quantity 5 in column 6; the 16 commas place the receipt time in column 22.
            return ShortPartNumber + ",,WH1," + LotNumber + ",,,5" + new string(',', 16) + "2026-12-01 08:30";
        }

        /// <summary>
        /// The assertions expect only the seeded 1001 row and one 1002 row, so loading must skip
        /// the header, leave existing part 1001 unchanged, add the doubled 1002 once, and drop 1003
        /// with its empty customer part number, the blank line and the 1004 row that stops before
        /// column 10.
        /// </summary>
        private static readonly string ItemMasterFile = string.Join("\n", "Header", ItemMasterRow("1001", "C-1001", "P-NEW"), ItemMasterRow("1002", "C-1002", "P-1002"), ItemMasterRow("1002", "C-1002", "P-1002"), ItemMasterRow("1003", "", "P-1003"), "", "1004,,,C-1004");
        /// <summary>
        /// Only the first row should load: LOT-X is not a tracked lot and part 9999 is not in
        /// MST_JDE_PART.
        /// </summary>
        private static readonly string ItemAvailabilityFile = string.Join("\n", "Header", ItemAvailabilityRow("1001", "LOT-A"), ItemAvailabilityRow("1001", "LOT-X"), ItemAvailabilityRow("9999", "LOT-A"));

        private static void AssertItemMasterLoaded()
        {
            using (JdeContext Context = new JdeContext())
            {
                // Projected to strings ordered by short part number so one array comparison checks
                // every row and column.
                Assert.Equal(new[] { "1001 C-OLD P-1001", "1002 C-1002 P-1002" }, Context.MST_JDE_PART.OrderBy(Part => Part.SHORT_PART_NUMBER).Select(Part => Part.SHORT_PART_NUMBER + " " + Part.CUST_PART_NUMBER + " " + Part.PART_NUMBER).ToArray());
            }
        }

        private static void AssertItemAvailabilityLoaded()
        {
            using (JdeContext Context = new JdeContext())
            {
                // Assert.Single fails unless exactly one row remains, which also shows the seeded
                // P-OLD row is gone; PART_NUMBER P-1001 can only come from MST_JDE_PART, since the
                // CSV rows carry none.
                TRC_ITEM_AVAILABILITY Item = Assert.Single(Context.TRC_ITEM_AVAILABILITY);
                Assert.Equal("P-1001 1001 WH1 LOT-A 5 2026-12-01 08:30", Item.PART_NUMBER + " " + Item.SHORT_PART_NUMBER + " " + Item.LOCATION + " " + Item.LOT_NUMBER + " " + Item.QUANTITY + " " + Item.LAST_RECEIPT_DT.ToString("yyyy-MM-dd HH:mm"));
            }
        }

        [Fact]
        public void DataExportItemMasterAddsNewCompletePartsOnce()
        {
            // Writing straight to the export path skips the browser, so only parsing and loading
            // are tested.
            File.WriteAllText(string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemMasterFileName), ItemMasterFile);
            new JdeItemMasterParser().ParseAndExportFile();
            AssertItemMasterLoaded();
        }

        [Fact]
        public void DataExportItemAvailabilityReplacesTableWithKnownPartsOnTrackedLots()
        {
            File.WriteAllText(string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemAvailabilityFileName), ItemAvailabilityFile);
            new JdeItemAvailabilityParser().ParseAndExportFile();
            AssertItemAvailabilityLoaded();
        }

        [Fact]
        public void DataExportItemAvailabilityWithARowThatFailsToParseKeepsTheTable()
        {
            // Quantity 4.5 cannot become the short QUANTITY, so parsing fails; the seeded P-OLD
            // row must survive, so the truncate and the inserts have to be undone together.
            File.WriteAllText(string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemAvailabilityFileName), ItemAvailabilityFile + "\n1001,,WH1,LOT-A,,,4.5");
            new JdeItemAvailabilityParser().ParseAndExportFile();
            using (JdeContext Context = new JdeContext())
            {
                Assert.Equal("P-OLD", Assert.Single(Context.TRC_ITEM_AVAILABILITY).PART_NUMBER);
            }
        }

        [Fact]
        public void FullExportItemMasterLoadsTheBrowserView()
        {
            File.WriteAllText(Path.Combine(ViewDirectory, JdeConfig.ItemMasterBrowser + ".csv"), ItemMasterFile);
            Assert.True(new JdeItemMasterExporter().Export());
            new JdeItemMasterParser().ParseAndExportFile();
            AssertItemMasterLoaded();
        }

        [Fact]
        public void FullExportItemAvailabilityLoadsTheBrowserView()
        {
            File.WriteAllText(Path.Combine(ViewDirectory, JdeConfig.ItemAvailabilityBrowser + ".csv"), ItemAvailabilityFile);
            Assert.True(new JdeItemAvailabilityExporter().Export());
            new JdeItemAvailabilityParser().ParseAndExportFile();
            AssertItemAvailabilityLoaded();
        }

        [Fact]
        public void FullExportOfAViewWithNoFileFailsAndLeavesNoExportFile()
        {
            string ExportFile = string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemMasterFileName);
            // Written first so the final check shows a failed Export leaves no export file, even
            // one that was there before.
            File.WriteAllText(ExportFile, ItemMasterFile);
            string Browser = JdeConfig.ItemMasterBrowser;
            JdeConfig.ItemMasterBrowser = "NoSuchView";
            try
            {
                Assert.False(new JdeItemMasterExporter().Export());
            }
            finally
            {
                JdeConfig.ItemMasterBrowser = Browser;
            }
            Assert.False(File.Exists(ExportFile));
        }

        [Fact]
        public void FullExportWithAWrongPasswordFailsAfterTheTryLimit()
        {
            string Password = JdeConfig.JDEPassword;
            JdeConfig.JDEPassword = "Wrong";
            try
            {
                Task<bool> Export = Task.Run(() => new JdeItemMasterExporter().Export());
                // Run on a task so a retry loop that never ends fails the test at the 30-second
                // wait instead of hanging the run.
                Assert.True(Export.Wait(TimeSpan.FromSeconds(30)));
                Assert.False(Export.Result);
            }
            finally
            {
                JdeConfig.JDEPassword = Password;
            }
        }

        [Fact]
        public void FullExportWithNoBrowserThrowsTheDriversError()
        {
            string ChromeExePath = JdeConfig.ChromeExePath;
            // Nothing runs from this path, so the exporter's constructor, not Export, is expected
            // to throw InvalidOperationException.
            JdeConfig.ChromeExePath = "/nonexistent/chromium";
            try
            {
                Assert.Throws<InvalidOperationException>(() => new JdeItemMasterExporter());
            }
            finally
            {
                JdeConfig.ChromeExePath = ChromeExePath;
            }
        }
    }
}
