/*
 * Merges Variety rows that share a Name. Each group of same-named rows keeps one row, the
 * QuoteAreaItems and Inventory rows of every other row are pointed at it, and the extra rows are
 * queued for deletion. UpdateReferences only changes tracked entities, so everything is written by
 * the single SubmitChanges at the end. A text report is then saved to the desktop, opened in
 * Notepad and announced in a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;

namespace DravaFen
{
    internal class DatabaseUtility
    {
        public static void CheckDatabase()
        {
            using (CalreTraDataClassesDataContext dataContext = new CalreTraDataClassesDataContext(Settings.ConnectionString))
            {
                // Check for duplicate varieties and merge them
                var duplicateVarieties = dataContext.Varieties
                    .GroupBy(v => v.Name)
                    .Where(g => g.Count() > 1)
                    .ToList();

                string report = "";

                foreach (var group in duplicateVarieties)
                {
                    // No ordering is applied, so the surviving row is whichever the query returns
                    // first; with rows 4, 9 and 12 named alike in that order, 9 and 12 are deleted
                    // and their references move to 4.
                    var primaryVariety = group.First();
                    var duplicates = group.Skip(1).ToList();

                    foreach (var duplicate in duplicates)
                    {
                        // Update references to the duplicate variety
                        UpdateReferences(dataContext, duplicate.VarietyID, primaryVariety.VarietyID);
                        dataContext.Varieties.DeleteOnSubmit(duplicate);
                        report += $"Deleted duplicate variety: {duplicate.VarietyID} - {duplicate.Name} " +
                            $"\nReplacing with {primaryVariety.VarietyID} - {primaryVariety.Name} \n";
                    }
                }

                // This runs even when no duplicates were found, in which case the report file is
                // written empty and is still opened.
                dataContext.SubmitChanges();
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "DatabaseCheckReport.txt");
                File.WriteAllText(filePath, report);
                Process.Start("notepad.exe", filePath);
                MessageBox.Show("Database checked and duplicates removed. \nReport saved to " + filePath);
            }
        }

        private static void UpdateReferences(CalreTraDataClassesDataContext dataContext, int oldVarietyId, int newVarietyId)
        {
            // Update references in the QuoteAreaItems and Inventory tables
            foreach (var item in dataContext.QuoteAreaItems.Where(q => q.VarietyID == oldVarietyId))
            {
                item.VarietyID = newVarietyId;
            }

            foreach (var inventory in dataContext.Inventories.Where(i => i.VarietyID == oldVarietyId))
            {
                inventory.VarietyID = newVarietyId;
            }
        }
    }
}
