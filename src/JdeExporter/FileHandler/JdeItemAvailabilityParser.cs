/*
 * Reads the downloaded item availability CSV and replaces the contents of the item availability
 * table with its rows. ParseAndExportFile does nothing when the file is absent, and exports only
 * when at least one parsed row survives. A row survives only if its short part number resolves to
 * a part master record with a non-empty PART_NUMBER and its lot number exists in the tracking
 * assembly repository. Importing the item master first therefore affects this result, since rows
 * for parts missing from MST_JDE_PART are dropped.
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
    public class JdeItemAvailabilityParser : CsvParser
    {
        public JdeItemAvailabilityParser() : base()
        {

        }

        public void ParseAndExportFile()
        {
            string FileDirectory = string.Format(JdeConfig.ExportFilePath, JdeConfig.ItemAvailabilityFileName);
            if (!File.Exists(FileDirectory))
            {
                return;
            }
            List<TRC_ITEM_AVAILABILITY> PartsList = ParseFile(FileDirectory);
            // An empty list, whether no rows matched or a parse error cleared it, leaves the table
            // untouched.
            if (PartsList.Count > 0)
            {
                ExportParts(PartsList);
            }
        }

        /// <summary>
        /// Columns are taken by position: 0 short part number, 2 location, 3 lot number, 6 quantity
        /// and 22 last receipt date.
        /// </summary>
        private List<TRC_ITEM_AVAILABILITY> ParseFile(string FilePath)
        {
            LoggingHelper.LogMessage(LogResource.ParsingItemAvailability);
            List<TRC_ITEM_AVAILABILITY> PartsList = new List<TRC_ITEM_AVAILABILITY>();
            MstJdePartRepository jdePartsRepo = null;
            ActTrackingAssyRepository actTrackingAssyRepo = null;
            try
            {
                using (StreamReader reader = new StreamReader(FilePath))
                {
                    jdePartsRepo = new MstJdePartRepository();
                    actTrackingAssyRepo = new ActTrackingAssyRepository();
                    // Discards the header line before reading data rows.
                    reader.ReadLine();
                    while (!reader.EndOfStream)
                    {
                        string[] Values = reader.ReadLine().Split(',');
                        TRC_ITEM_AVAILABILITY TracItemAvailability = new TRC_ITEM_AVAILABILITY();
                        MST_JDE_PART JdePart = jdePartsRepo.Find(Values[0]);
                        if (JdePart != null && !string.IsNullOrEmpty(JdePart.PART_NUMBER))
                        {
                            TracItemAvailability.PART_NUMBER = JdePart.PART_NUMBER;
                            TracItemAvailability.SHORT_PART_NUMBER = Values[0];
                            TracItemAvailability.LOCATION = Values[2];
                            TracItemAvailability.LOT_NUMBER = Values[3];
                            // short.Parse throws on text or on values outside -32768 to 32767. For
                            // example, a quantity of 40000 throws, and the catch then clears the
                            // whole list. A line with fewer than 23 fields throws at Values[22]
                            // and has the same effect.
                            TracItemAvailability.QUANTITY = short.Parse(Values[6]);
                            DateTime dt;
                            // When parsing fails, dt keeps its default, DateTime.MinValue, and
                            // that value is stored.
                            DateTime.TryParse(Values[22], out dt);
                            TracItemAvailability.LAST_RECEIPT_DT = dt;
                            if (actTrackingAssyRepo.LotNumberExists(TracItemAvailability.LOT_NUMBER))
                            {
                                PartsList.Add(TracItemAvailability);
                            }
                        }
                        
                    }
                }
            }
            catch(Exception ex)
            {
                LoggingHelper.LogException(ex);
                // Any error discards the rows already collected, so the caller sees an empty list
                // and skips the export.
                PartsList.Clear();
            }
            finally
            {
                // Both repositories are disposed whether or not parsing succeeded; the using block
                // has already closed the reader.
                if(jdePartsRepo != null)
                {
                    jdePartsRepo.Dispose();
                    jdePartsRepo = null;
                }
                 
                if(actTrackingAssyRepo != null)
                {
                    actTrackingAssyRepo.Dispose();
                    actTrackingAssyRepo = null;
                }
            }
            LoggingHelper.LogMessage(LogResource.ParsingItemAvailabilityComplete, PartsList.Count);
            return PartsList;
        }

        /// <summary>
        /// Truncates the table and inserts inside one transaction, calling RollbackTransaction on
        /// any failure. A part is added only when Find returns null for its short part number, lot
        /// number, location and quantity.
        /// </summary>
        private bool ExportParts(List<TRC_ITEM_AVAILABILITY> Parts)
        {
            LoggingHelper.LogMessage(LogResource.ItemAvailabilityExportStarted);
            TrcItemAvailabilityRepository ItemAvailabilityRepository = null;
            try
            {
                ItemAvailabilityRepository = new TrcItemAvailabilityRepository();
                ItemAvailabilityRepository.BeginTransaction();
                ItemAvailabilityRepository.TruncateTable();
                foreach (TRC_ITEM_AVAILABILITY Part in Parts)
                {
                    if (ItemAvailabilityRepository.Find(Part.SHORT_PART_NUMBER, Part.LOT_NUMBER, Part.LOCATION, Part.QUANTITY) == null)
                    {
                        ItemAvailabilityRepository.AddEntry(Part);
                    }
                }
                ItemAvailabilityRepository.Save();
                ItemAvailabilityRepository.CommitTransaction();
                LoggingHelper.LogMessage(LogResource.ItemAvailabilityExportSuccess);
                return true;
            }
            catch (Exception ex)
            {
                // The null-conditional call covers a failure in the repository constructor, when
                // there is no transaction to roll back.
                ItemAvailabilityRepository?.RollbackTransaction();
                LoggingHelper.LogError(LogResource.ItemAvailabilityExportFailed);
                LoggingHelper.LogException(ex);
            }
            finally
            {
                if(ItemAvailabilityRepository != null)
                {
                    ItemAvailabilityRepository.Dispose();
                    ItemAvailabilityRepository = null;
                }
            }
            return false;
        }
    }
}
