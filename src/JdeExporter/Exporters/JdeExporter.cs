/*
 * Drives a Chrome browser through Selenium to sign in to a JDE data browser page and export grid
 * data, giving derived exporters a shared setup and shared helpers. The constructor reads the
 * settings, builds the driver options, makes sure the export directory exists, starts the driver
 * with retries, sets the implicit wait, clears cookies and opens the configured URL, so a derived
 * Export can call Login right away. FailCount is shared by the driver start retries and the Login
 * recursion, so attempts used by one leave fewer for the other. The frame search helpers shorten
 * the implicit wait while they search and then restore the configured value.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using System;
using System.IO;
using System.Threading;
using Common;
using Common.Configurations;

namespace JdeExporter.Exporters
{
    public abstract class JdeExporter
    {
        private int FailCount;
        protected ChromeOptions DriverOptions;
        protected ChromeDriverService DriverService;
        protected ChromeDriver Driver;
        /// <summary>
        /// Each access calls ConfigurationManager.GetJdeExporterSettings again; this class keeps no
        /// copy of the settings.
        /// </summary>
        protected static JdeExporterSettings JdeConfig { get { return ConfigurationManager.GetJdeExporterSettings(); } }


        /// <summary>
        /// Reads and writes the driver's own timeout, so it can only be used after
        /// InstantiateCrawler has assigned Driver.
        /// </summary>
        public TimeSpan ImplicitWait { get { return Driver.Manage().Timeouts().ImplicitWait; } set { Driver.Manage().Timeouts().ImplicitWait = value; } }
        public JdeExporter()
        {
            DriverService = ChromeDriverService.CreateDefaultService();
            DriverService.HideCommandPromptWindow = true;
            DriverOptions = new ChromeOptions();
            DriverOptions.BinaryLocation = JdeConfig.ChromeExePath;
            // Chrome saves downloads into this folder without asking; the exporters then poll
            // JDEExportFilePath for the downloaded file.
            DriverOptions.AddUserProfilePreference("download.default_directory", @"C:\Downloads");
            DriverOptions.AddUserProfilePreference("download.prompt_for_download", false);
            DriverOptions.AddUserProfilePreference("disable-popup-blocking", "true");
            if (JdeConfig.SeleniumHeadless)
            {
                DriverOptions.AddArgument("headless");
            }
            if (!Directory.Exists(JdeConfig.ExportFileDirectory))
            {
                Directory.CreateDirectory(JdeConfig.ExportFileDirectory);
            }
            // The driver must exist before the next three lines, because each of them goes through
            // Driver.
            InstantiateCrawler();
            ImplicitWait = TimeSpan.FromSeconds(JdeConfig.SeleniumImplicitWait);
            DeleteCookies();
            Driver.Navigate().GoToUrl(JdeConfig.JDEDataBrowserUrl);
        }

        /// <summary>
        /// Retries ChromeDriver creation by recursion on WebDriverException and rethrows any other
        /// exception at once. Starting from a FailCount of 0 with a SeleniumTryLimit of 3, the
        /// counter climbs 1, 2, 3, so four attempts are made before the last exception is rethrown.
        /// </summary>
        private void InstantiateCrawler()
        {
            try
            {
                Driver = new ChromeDriver(DriverService, DriverOptions);
            }
            catch (Exception ex)
            {
                if (ex is WebDriverException)
                {
                    if (FailCount < JdeConfig.SeleniumTryLimit)
                    {
                        FailCount++;
                        InstantiateCrawler();
                    }
                    else
                    {
                        throw ex;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        public abstract bool Export();

        /// <summary>
        /// Walks frame indexes 0 to 19 and returns to the parent frame before each switch,
        /// returning the first match, or null if no frame holds one. A failed frame switch or
        /// lookup just moves on to the next index. The driver stays switched into the frame where
        /// the element was found, so later plain FindElement calls search that frame.
        /// </summary>
        protected IWebElement SearchElementByXPath(string XPath)
        {
            IWebElement Item = null;
            ImplicitWait = TimeSpan.FromSeconds(0.5);
            for (int a = 0; a < 20; a++)
            {
                try
                {
                    Driver.SwitchTo().ParentFrame();
                    Driver.SwitchTo().Frame(a);
                    Item = Driver.FindElementByXPath(XPath);
                }
                catch
                {
                    continue;
                }
                break;
            }
            // Restores the configured wait whether or not an element was found, because every
            // lookup failure is caught inside the loop.
            ImplicitWait = TimeSpan.FromSeconds(JdeConfig.SeleniumImplicitWait);
            return Item;
        }

        /// <summary>
        /// Uses the same frame walk and wait handling as SearchElementByXPath, but matches by
        /// element id.
        /// </summary>
        protected IWebElement SearchElementById(string Id)
        {
            IWebElement Item = null;
            ImplicitWait = TimeSpan.FromSeconds(0.5);
            for (int a = 0; a < 20; a++)
            {
                try
                {
                    Driver.SwitchTo().ParentFrame();
                    Driver.SwitchTo().Frame(a);
                    Item = Driver.FindElementById(Id);
                }
                catch
                {
                    continue;
                }
                break;
            }
            ImplicitWait = TimeSpan.FromSeconds(JdeConfig.SeleniumImplicitWait);
            return Item;
        }

        /// <summary>
        /// Polls once per second while LoopCount is at most 20, so a missing file is checked 21
        /// times over about 21 seconds before false is returned. A file found on the first check
        /// returns true with no sleep.
        /// </summary>
        protected bool CheckFileDownloaded(string FilePath)
        {
            bool Found = false;
            int LoopCount = 0;
            while (Found == false && LoopCount <= 20)
            {
                if (File.Exists(FilePath))
                {
                    Found = true;
                }
                else
                {
                    LoopCount++;
                    Found = false;
                    Thread.Sleep(1000);
                }
            }
            return Found;
        }

        /// <summary>
        /// Types the configured credentials; the trailing carriage return and newline submit the
        /// form. The method then looks for the User field again. If the lookup succeeds and
        /// FailCount, compared before it is incremented, is still below SeleniumTryLimit, it
        /// recurses to log in again. When the lookup throws because the field is gone, the empty
        /// catch ends the method normally.
        /// </summary>
        protected void Login()
        {
            Driver.FindElementById("User").SendKeys(JdeConfig.JDEUsername);
            Driver.FindElementById("Password").SendKeys(JdeConfig.JDEPassword + "\r\n");

            try
            {
                if (Driver.FindElementById("User") == null || FailCount++ >= JdeConfig.SeleniumTryLimit)
                {
                    return;
                }
                Login();
            }
            catch { }
        }

        protected void Disconnect()
        {
            Driver.Quit();
        }

        protected void DeleteCookies()
        {
            Driver.Manage().Cookies.DeleteAllCookies();
        }
    }
}
