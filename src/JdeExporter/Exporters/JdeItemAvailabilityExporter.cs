/*
 * Downloads the item availability grid from the JDE data browser as CSV and renames it to the
 * configured item availability file. It first clears stale copies of both the browser's "Book1"
 * download and the target file, then logs in, opens the configured view in a second window, jumps
 * to the grid end, exports and waits for the download. It returns true only when the renamed file
 * exists, and any exception is logged and turns into false.
 */
using Common.Helpers;
using Common.Resources;
using OpenQA.Selenium;
using System;
using System.IO;
using System.Threading;

namespace JdeExporter.Exporters
{
    public class JdeItemAvailabilityExporter : JdeExporter
    {
        public override bool Export()
        {
            LoggingHelper.LogMessage(LogResource.ExportingItemAvailability);
            try
            {
                // Deleting the earlier download means CheckFileDownloaded can only see a file
                // written by this run.
                string OldFileDirectory = string.Format(JdeConfig.JDEExportFilePath, "Book1");
                if (File.Exists(OldFileDirectory))
                {
                    File.Delete(OldFileDirectory);
                }
                string NewFileDirectory = string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemAvailabilityFileName);
                // File.Move below throws if the destination already exists, so the old target has
                // to go first.
                if (File.Exists(NewFileDirectory))
                {
                    File.Delete(NewFileDirectory);
                }

                Login();

                Driver.FindElementById("view").Click();
                IWebElement itemViewBox = Driver.FindElementById("viewName");
                itemViewBox.Click();
                itemViewBox.SendKeys(JdeConfig.ItemAvailabilityBrowser);

                Driver.FindElementByXPath(@"//*[@value='OK']").Click();
                // The OK click opens the view in a new window; if no second handle exists, the
                // indexer throws and control goes to the catch.
                Driver.SwitchTo().Window(Driver.WindowHandles[1]);

                Driver.FindElementByXPath(@"//*[@title='Go to end']").Click();
                // A failure of the Go to end click is not caught here, unlike in the item master
                // exporter, and the sleep waits a fixed 10 seconds.
                Thread.Sleep(10000);

                Driver.FindElementByXPath(@"//*[@title='Export Grid Data (Ctrl + Shift + E)']").Click();
                Driver.FindElementByXPath(@"//*[@title='Export To Comma Separated Values (CSV)']").Click();
                // The click on the element with id hc1 is the last browser step before the code
                // polls for the file.
                Driver.FindElementById("hc1").Click();

                string FileDirectory = string.Format(JdeConfig.JDEExportFilePath, "Book1");
                if (!CheckFileDownloaded(FileDirectory))
                {
                    Console.WriteLine("Failed.");
                    throw new Exception("Item Availability File Download Failed.");
                }

                string NewFileName = string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemAvailabilityFileName);
                // The move renames the download, so the next run's check for "Book1" starts from a
                // clean slate.
                File.Move(FileDirectory, NewFileName);
                if (File.Exists(NewFileName))
                {
                    LoggingHelper.LogMessage(LogResource.ExportingItemAvailabilityComplete);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The finally block still runs after this return, so Quit is reached from there as
                // well.
                Driver.Quit();
                LoggingHelper.LogError(LogResource.ExportingItemAvailabilityFailed);
                LoggingHelper.LogException(ex);
                return false;
            }
            finally
            {
                if(Driver != null)
                {
                    Driver.Quit();
                }
            }
            // Reached only when the move returned without error but the target file cannot be
            // found.
            return false;
        }
    }
}
