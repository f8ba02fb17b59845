/*
 * Reads the downloaded item master CSV into MST_JDE_PART entities and adds those whose short part
 * number is not yet stored. Unlike the availability import it does not clear the table, so
 * existing parts are kept and never updated. ParseFile has no catch, so a read error propagates
 * out of ParseAndExportFile to the caller.
 */
using Common;
using Common.Configurations;
using Common.Helpers;
using Common.Resources;
using Database.Entities;
using Database.Repositories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JdeExporter.FileHandler
{
    public class JdeItemMasterParser : CsvParser
    {
        public JdeItemMasterParser() : base()
        {

        }

        public void ParseAndExportFile()
        {
            string FileDirectory = string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemMasterFileName);
            if(!File.Exists(FileDirectory))
            {
                return;
            }
            List<MST_JDE_PART> PartsList = ParseFile(FileDirectory);
            if(PartsList.Count > 0)
            {
                ExportParts(PartsList);
            }
        }

        private List<MST_JDE_PART> ParseFile(string FilePath)
        {
            LoggingHelper.LogMessage(LogResource.ParsingItemMaster);
            List<MST_JDE_PART> PartsList = new List<MST_JDE_PART>();
            using (StreamReader reader = new StreamReader(FilePath))
            {
                // Skips the header row.
                reader.ReadLine();
                while (!reader.EndOfStream)
                {
                    string[] Values = reader.ReadLine().Split(',');
                    MST_JDE_PART JdePart = new MST_JDE_PART();
                    JdePart.SHORT_PART_NUMBER = Values[0];
                    // ElementAtOrDefault returns null for absent columns, so short lines are
                    // dropped instead of throwing. For example, "A,B,C,D" has no index 10, which
                    // makes PART_NUMBER null and the row is skipped. Values[0] always exists
                    // because Split returns at least one element.
                    JdePart.CUST_PART_NUMBER = Values.ElementAtOrDefault(3);
                    JdePart.PART_NUMBER = Values.ElementAtOrDefault(10);

                    // A row is kept only when the short part number, customer part number and part
                    // number are all non-empty.
                    if (!string.IsNullOrEmpty(JdePart.SHORT_PART_NUMBER) && !string.IsNullOrEmpty(JdePart.CUST_PART_NUMBER) && !string.IsNullOrEmpty(JdePart.PART_NUMBER))
                    {
                        PartsList.Add(JdePart);
                    }
                }
            }
            LoggingHelper.LogMessage(LogResource.ParsingItemMasterComplete, PartsList.Count);
            return PartsList;
        }

        /// <summary>
        /// Adds each part whose short part number Find does not return, inside one transaction; any
        /// exception rolls back, is logged and yields false.
        /// </summary>
        private bool ExportParts(List<MST_JDE_PART> Parts)
        {
            LoggingHelper.LogMessage(LogResource.ItemMasterExportStarted);
            MstJdePartRepository JdePartRepository = null;
            try
            {
                JdePartRepository = new MstJdePartRepository();
                JdePartRepository.BeginTransaction();
                foreach (MST_JDE_PART Part in Parts)
                {
                    if (JdePartRepository.Find(Part.SHORT_PART_NUMBER) == null)
                    {
                        JdePartRepository.AddEntry(Part);
                    }
                }
                JdePartRepository.Save();
                JdePartRepository.CommitTransaction();
                LoggingHelper.LogMessage(LogResource.ItemMasterExportSuccess);
                return true;
            }
            catch (Exception ex)
            {
                JdePartRepository?.RollbackTransaction();
                LoggingHelper.LogError(LogResource.ItemMasterExportFailed);
                LoggingHelper.LogException(ex);
            }
            finally
            {
                if(JdePartRepository != null)
                {
                    JdePartRepository.Dispose();
                    JdePartRepository = null;
                }
            }
            return false;
        }
    }
}
