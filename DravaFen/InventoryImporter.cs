/*
 * Loads an inventory CSV into the database, matching each row to an existing Inventory lot or
 * creating one, and filling in its Variety and Test rows. ImportInventoryUsingCsvReader takes a
 * file name or asks for one, optionally zeroes every QuantityOnHand, and counts the file's lines
 * for progress. It reads the first row as header names, then walks each later row column by column
 * in header order, choosing the property to set from the header. Rows are committed one at a time
 * through a single data context, and progress goes out through the static ReportProgress callback,
 * which stays silent if unset.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Data.Linq;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace DravaFen
{
    public class InventoryImporter
    {
        // Define a delegate for the progress reporting callback
        public delegate void ReportProgressDelegate(int progress, string statusMessage);

        /// <summary>
        /// Null unless a caller assigns it; calls go through ?.Invoke, so an unset callback just
        /// drops progress updates.
        /// </summary>
        public static ReportProgressDelegate ReportProgress;

        /// <summary>
        /// An empty or null name opens a file dialog; cancelling it ends the import with no change
        /// and no message.
        /// </summary>
        public static void ImportInventoryUsingCsvReader(string importFilename = "")
        {
            // Get the import filename from the user
            if (string.IsNullOrEmpty(importFilename))
            {
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    DefaultExt = "csv",
                    Filter = "Text Files (*.csv)|*.csv",
                    Title = "Select Inventory File"
                };

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    importFilename = fileDialog.FileName;
                }
                else
                {
                    return;
                }
            }

            // Ask the user if they want to zero all inventory items
            if (MessageBox.Show("Would you like to zero all inventory items before importing?", "Zero Inventory Items", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Uses its own context and raw SQL that runs at once, so the zeroing is committed
                // before the file is even read and stays in place whatever happens to the import
                // afterwards.
                using (CalreTraDataClassesDataContext dataContext = new CalreTraDataClassesDataContext(Settings.ConnectionString))
                {
                    dataContext.ExecuteCommand("UPDATE Inventory SET QuantityOnHand = 0");
                }
            }

            // lotCount and varietyCount count only rows this import creates, while
            // originalRowsProcessed counts rows that reach a non-empty LotNumber column and drives
            // the progress percentage.
            int lotCount = 0;
            int varietyCount = 0;
            int originalRowsProcessed = 0;
            int numRows = 0;

            // Count the number of rows in the CSV file to help with progress
            try
            {
                // Counts physical lines with the header included, so the percentage stays below
                // 100, and a quoted field spanning lines adds to the count; an IOException shows
                // its message and stops here.
                numRows = File.ReadAllLines(importFilename).Length;
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message);
                return;
            }

            // Read the file using the TextFieldParser
            using (TextFieldParser csvParser = new TextFieldParser(importFilename))
            {
                // TextFieldParser splits on commas and by default honours fields wrapped in
                // quotes, so a comma inside a quoted note stays in one field.
                csvParser.SetDelimiters(new string[] { "," });
                // The first row is taken as the header; an empty file yields null and the method
                // returns without a message.
                var headerNames = csvParser.ReadFields()?.ToList();

                if (headerNames == null)
                {
                    return;
                }

                // One context serves every row, and each row is submitted before the next is read,
                // so a lot or variety created earlier is found by the lookups of later rows rather
                // than inserted again.
                using (CalreTraDataClassesDataContext dataContext = new CalreTraDataClassesDataContext(Settings.ConnectionString))
                {
                    while (!csvParser.EndOfData)
                    {
                        // Read the current row
                        var fields = csvParser.ReadFields();

                        // Check for a valid row
                        if (fields != null && fields.Length >= headerNames.Count)
                        {
                            // Get the existing inventory item or create a new one
                            Inventory inventory = null;
                            // True only when this row created the lot; the Variety column uses it
                            // to decide whether a missing variety may be created.
                            bool newInventory = false;

                            // Columns are handled in header order, and most need a lot already
                            // chosen, so InventoryID or LotNumber must come before the columns
                            // that fill it; columns earlier than that are skipped for the row.
                            // Fields beyond the header count are ignored, and rows with fewer
                            // fields than headers were already skipped by the check above.
                            for (int i = 0; i < headerNames.Count; i++)
                            {
                                // A blank cell never clears a stored value; the column is simply
                                // left as it is.
                                if (string.IsNullOrEmpty(fields[i]))
                                {
                                    continue;
                                }

                                try
                                {
                                    // Inside this switch, continue moves on to the next column of
                                    // the same row, which for a column has the same outcome as
                                    // break.
                                    switch (headerNames[i])
                                    {
                                        case "InventoryID":
                                            int inventoryId = Convert.ToInt32(fields[i]);
                                            // An ID with no match leaves inventory null, so a
                                            // later LotNumber column can still find or create the
                                            // lot.
                                            inventory = dataContext.Inventories.FirstOrDefault(inv => inv.InventoryID == inventoryId);
                                            break;
                                        case "LotNumber":
                                            string lotNumber = fields[i];
                                            // The post-increment uses the count before this row:
                                            // with 201 lines counted, the 100th lot gives 99 / 201
                                            // * 100 = 49.25, truncated to 49.
                                            int progress = (int)((float)originalRowsProcessed++ / numRows * 100.0f);
                                            // Progress is reported once per row, at its LotNumber
                                            // column and before the lot is looked up, so rows
                                            // without a lot number send no update.
                                            ReportProgress?.Invoke(progress, "Importing lot number: " + lotNumber);

                                            if (inventory == null)
                                            {
                                                // If several lots share this number, FirstOrDefault
                                                // takes whichever the query returns first.
                                                inventory = dataContext.Inventories.FirstOrDefault(inv => inv.LotNumber == lotNumber);
                                            }
                                            else
                                            {
                                                // When InventoryID already picked the lot, the
                                                // file's lot number overwrites the stored one
                                                // instead of being used for lookup.
                                                inventory.LotNumber = lotNumber;
                                            }

                                            if (inventory == null)
                                            {
                                                // A new lot always gets a new Test dated now,
                                                // inserted along with it through the association, so
                                                // the test columns after it have a row to fill;
                                                // ReceivedDate defaults to now unless a later
                                                // ReceivedDate column sets it.
                                                inventory = new Inventory
                                                {
                                                    LotNumber = lotNumber,
                                                    Test = new Test { TestDate = DateTime.Now },
                                                    ReceivedDate = DateTime.Now,
                                                    Notes = "Created by import on " + DateTime.Now.ToString(),
                                                };
                                                // Only queued here; the insert happens at the
                                                // per-row SubmitChanges below.
                                                dataContext.Inventories.InsertOnSubmit(inventory);
                                                lotCount++;
                                                newInventory = true;
                                            }
                                            break;
                                        case "WarehouseLocation":
                                            if (inventory == null)
                                            {
                                                continue;
                                            }
                                            inventory.WarehouseLocation = fields[i];
                                            break;
                                        case "Variety":
                                            // An existing lot keeps its variety; this column only
                                            // fills a lot that has none.
                                            if (inventory == null || inventory.Variety != null)
                                            {
                                                continue; // Avoid modifying the variety if it's already set
                                            }
                                            string varietyName = fields[i];
                                            if (string.IsNullOrEmpty(varietyName))
                                            {
                                                continue;
                                            }
                                            // The lookup compares against the trimmed name, but a
                                            // created variety stores the name as read, surrounding
                                            // spaces included.
                                            var variety = dataContext.Varieties.FirstOrDefault(v => v.Name == varietyName.Trim());

                                            // Only add a new variety if this is a new lot
                                            if (newInventory && variety == null)
                                            {
                                                // New varieties start with every price at zero,
                                                // which the price columns later in the row can
                                                // replace.
                                                variety = new Variety { Name = varietyName, MarketPrice = 0, NewCropPrice = 0, CompetitivePrice = 0, HomeOwnersPrice = 0, PasturePrice = 0, Notes = "Created by import on " + DateTime.Now.ToString() };
                                                dataContext.Varieties.InsertOnSubmit(variety);
                                                varietyCount++;
                                            }
                                            // For an existing lot with no variety and no match by
                                            // name this assigns null, the lot stays without one,
                                            // and the price and Species columns after it are
                                            // skipped.
                                            inventory.Variety = variety;
                                            break;
                                        case "QuantityOnHand":
                                            if (inventory == null)
                                            {
                                                continue;
                                            }
                                            // Convert.ToDecimal parses with the current culture;
                                            // text it cannot parse throws, and the catch below
                                            // skips just this column.
                                            inventory.QuantityOnHand = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Cost":
                                            if (inventory == null)
                                            {
                                                continue;
                                            }
                                            inventory.Cost = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Notes":
                                            if (inventory == null)
                                            {
                                                continue;
                                            }
                                            inventory.Notes = fields[i];
                                            break;
                                        case "MarketPrice":
                                        case "Price1":
                                            // Prices are stored on the Variety, which every lot of
                                            // that variety shares, so the last row that names a
                                            // variety sets the price for all its lots; Price1 to
                                            // Price5 are accepted as aliases for the named price
                                            // columns.
                                            if (inventory?.Variety == null)
                                            {
                                                continue;
                                            }
                                            inventory.Variety.MarketPrice = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Price2":
                                        case "NewCropPrice":
                                            if (inventory?.Variety == null)
                                            {
                                                continue;
                                            }
                                            inventory.Variety.NewCropPrice = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Price3":
                                        case "CompetitivePrice":
                                            if (inventory?.Variety == null)
                                            {
                                                continue;
                                            }
                                            inventory.Variety.CompetitivePrice = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Price4":
                                        case "HomeOwnersPrice":
                                            if (inventory?.Variety == null)
                                            {
                                                continue;
                                            }
                                            inventory.Variety.HomeOwnersPrice = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Price5":
                                        case "PasturePrice":
                                            if (inventory?.Variety == null)
                                            {
                                                continue;
                                            }
                                            inventory.Variety.PasturePrice = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Species":
                                            if (inventory?.Variety == null)
                                            {
                                                continue;
                                            }
                                            inventory.Variety.Species = fields[i];
                                            break;
                                        case "TestDate":
                                            // Test columns need a Test row; an existing lot
                                            // without one gets none from the import, so these
                                            // columns are skipped for it.
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            // Convert.ToDateTime reads dates in the current
                                            // culture's format, so a value like 03/04 can mean
                                            // different days depending on the machine's settings.
                                            inventory.Test.TestDate = Convert.ToDateTime(fields[i]);
                                            break;
                                        case "Purity":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Purity = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Inert":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Inert = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "OtherCrop":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.OtherCrop = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Weeds":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Weeds = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Germination":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Germination = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "HardSeed":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.HardSeed = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Tz":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Tz = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "TotalViable":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.TotalViable = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Noxious":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Noxious = fields[i];
                                            break;
                                        case "Dormant":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Dormant = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "Restrictions":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.Restrictions = fields[i];
                                            break;
                                        case "TestNotes":
                                            if (inventory?.Test == null) 
                                            {
                                                continue;
                                            }
                                            inventory.Test.Notes = fields[i];
                                            break;
                                        case "PLS":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            inventory.Test.PLS = Convert.ToDecimal(fields[i]);
                                            break;
                                        case "OverridePLS":
                                            if (inventory?.Test == null)
                                            {
                                                continue;
                                            }
                                            // Convert.ToBoolean accepts only true or false text in
                                            // any letter case; values such as 1 or yes throw, and
                                            // the column is skipped.
                                            inventory.Test.OverridePLS = Convert.ToBoolean(fields[i]);
                                            break;
                                        case "Origin":
                                            if (inventory == null)
                                            {
                                                continue;
                                            }
                                            inventory.Origin = fields[i];
                                            break;
                                        case "ReceivedDate":
                                            if (inventory == null)
                                            {
                                                continue;
                                            }
                                            inventory.ReceivedDate = Convert.ToDateTime(fields[i]);
                                            break;
                                        default:
                                            // For debugging, print the unimported header names
                                            if (!string.IsNullOrEmpty(headerNames[i]))
                                            {
                                                // The row number printed is the count of lot numbers
                                                // seen so far, not the line number in the file.
                                                Console.WriteLine("Unknown Header: " + headerNames[i] + " Value: " + fields[i] + " Row: " + originalRowsProcessed.ToString() + " Column: " + i.ToString());
                                            }
                                            break;
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failing column is only written to the console; the rest of
                                    // the row is still processed and the row is submitted with
                                    // whatever columns succeeded.
                                    Console.WriteLine("Error processing column {0}: {1}", headerNames[i], e.Message);
                                    continue;
                                }
                            }

                            // Check for inserts and/or updates before submitting changes
                            ChangeSet changes = dataContext.GetChangeSet();

                            // Rows that changed nothing, such as those whose lot was never found,
                            // skip the database round trip; since commits happen row by row, rows
                            // already submitted stay in the database if a later row stops the
                            // import.
                            if (changes.Inserts.Count > 0 || changes.Updates.Count > 0)
                            {
                                dataContext.SubmitChanges();
                            }
                        }
                    }
                }
            }

            // The counts cover only newly created lots and varieties; lots that were merely
            // updated are not counted.
            MessageBox.Show($"Import Complete! Added {lotCount} inventory items and {varietyCount} varieties!");
        }
    }
}
