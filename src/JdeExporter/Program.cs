/*
 * Command-line entry point that runs one of the JDE jobs, chosen by two arguments: a mode and a
 * dataset. It exits if another process with the same executable name is running, and hides the
 * console window on Windows. FULL-EXPORT downloads the file through the browser exporter and then
 * imports it, while DATA-EXPORT only imports a file already on disk. Both arguments are compared
 * after ToUpper, and unrecognised values only log the start and stop.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using JdeExporter.Exporters;
using JdeExporter.FileHandler;
using Common.Helpers;
using System;
using System.Threading;
using Common.Resources;

namespace JdeExporter
{
    class Program
    {
        private const int SW_HIDE = 0;

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        static void Main(string[] args)
        {
            // The process list includes this instance, so a count above one means another copy is
            // running; in that case the program waits 5 seconds and exits with code 0.
            if(Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length > 1)
            {
                Console.WriteLine("Another Instance Of This Program Is Already Running.");
                Thread.Sleep(5000);
                Environment.Exit(0);
            }

            if (OperatingSystem.IsWindows())
            {
                var window = GetConsoleWindow();
                // SW_HIDE passed to ShowWindow hides the console window.
                ShowWindow(window, SW_HIDE);
            }
            if (args.Length != 2)
            {
                // A wrong argument count exits with code 0 before anything is logged.
                Environment.Exit(0);
            }
            LoggingHelper.LogMessage(LogResource.SystemStarted);
            if (args[0].ToUpper() == "FULL-EXPORT")
            {
                if (args[1].ToUpper() == "ITEM-MASTER")
                {
                    JdeItemMasterExporter exporter = new JdeItemMasterExporter();
                    // The result of Export is not checked. After a failure past its opening
                    // deletions the target file is absent, so ParseAndExportFile returns without
                    // importing.
                    exporter.Export();
                    JdeItemMasterParser parser = new JdeItemMasterParser();
                    parser.ParseAndExportFile();
                }
                else if (args[1].ToUpper() == "ITEM-AVAILABILITY")
                {
                    JdeItemAvailabilityExporter exporter = new JdeItemAvailabilityExporter();
                    exporter.Export();
                    JdeItemAvailabilityParser parser = new JdeItemAvailabilityParser();
                    parser.ParseAndExportFile();
                }
            }    
            else if (args[0].ToUpper() == "DATA-EXPORT")
            {
                if (args[1].ToUpper() == "ITEM-MASTER")
                {
                    JdeItemMasterParser parser = new JdeItemMasterParser();
                    parser.ParseAndExportFile();
                }
                else if (args[1].ToUpper() == "ITEM-AVAILABILITY")
                {
                    JdeItemAvailabilityParser parser = new JdeItemAvailabilityParser();
                    parser.ParseAndExportFile();
                }
            }
            LoggingHelper.LogMessage(LogResource.SystemStopped);
            // The exit code is 0 whether or not the export and import succeeded.
            Environment.Exit(0);
        }
    }
}
