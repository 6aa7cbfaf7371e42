/*
 * Exports database query results to CSV or XML files chosen by the user. Queries come from fixed
 * SQL text or from .sql files. Every file-based query goes through PreProcessQuery before running.
 * That step replaces {ts '...'} timestamps with a date range picked in a dialog, and replaces
 * other {Name} tokens with typed input. The static minimumDate and maximumDate hold the last
 * chosen range, so each dialog opens pre-filled with the previous choice. Results are loaded with
 * SqlDataAdapter into a DataSet, then written out by ExportDataSet, which also tries to open the
 * saved file in an external program.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace DravaFen
{
    public class Exporter
    {
        /// <summary>
        /// Shared by every caller. While still at the default DateTime (year 1), the Year &lt; 2000
        /// test in Initialize treats the range as unset.
        /// </summary>
        public static DateTime maximumDate;
        public static DateTime minimumDate;

        /// <summary>
        /// Sets the same default range as Initialize. Because the fields are static, it only has an
        /// effect the first time any Exporter is built or Initialize runs.
        /// </summary>
        public Exporter()
		{
            if (maximumDate.Year < 2000)
            {
                maximumDate = DateTime.Today;
                maximumDate = maximumDate.AddDays(1);
                minimumDate = maximumDate;
                minimumDate = minimumDate.AddYears(-1);
            }
		}

        /// <summary>
        /// Fills an unset range with a one-year window ending at tomorrow's midnight: maximumDate
        /// is today plus one day, and minimumDate is that value minus one year. Later calls leave a
        /// range the user already picked untouched.
        /// </summary>
        public static void Initialize ()
        {
            if (maximumDate.Year < 2000)
            {
                maximumDate = DateTime.Today;
                maximumDate = maximumDate.AddDays(1);
                minimumDate = maximumDate;
                minimumDate = minimumDate.AddYears(-1);
            }
        }

        public static String ConnectionString
        {
            get
            {
                return Settings.ConnectionString;
            }
        }

        /// <summary>
        /// Shows the range dialog modally, pre-filled with the given values. The pickers are read
        /// back whichever way the dialog is closed, so cancelling keeps the passed values unless
        /// the user changed them.
        /// </summary>
        public static void SetDateRange(DateTime minDate, DateTime maxDate)
        {
            Initialize();

            DateRangeForm dateRange = new DateRangeForm();

            dateRange.dateTimePickerStart.Value = minDate;
            dateRange.endDateTimePicker.Value = maxDate;

            dateRange.ShowDialog();

            minimumDate = dateRange.dateTimePickerStart.Value;
            maximumDate = dateRange.endDateTimePicker.Value;
        }

        /*
         * Canned Queries follow, replacing queries created any other way
         */
        public void ExportInventory()
        {
            // Keeps only varieties that have a name and lots with stock above zero. The inner
            // joins also drop inventory rows whose VarietyID or TestID has no match.
            String query = 
                @"SELECT Inventory.InventoryID, Inventory.LotNumber, Inventory.WarehouseLocation, Inventory.VarietyID, v.Name AS Variety, Inventory.QuantityOnHand, Inventory.Cost, Inventory.Notes, Inventory.Origin, CAST(Inventory.ReceivedDate AS date) as ReceivedDate, 
				v.MarketPrice as Price1, v.NewCropPrice as Price2, v.CompetitivePrice as Price3, v.HomeOwnersPrice as Price4, v.PasturePrice as Price5, v.Species, 
				CAST(Tests.TestDate AS date) as TestDate, Tests.Purity, Tests.Inert, Tests.OtherCrop, Tests.Weeds, 

				Tests.Germination, Tests.HardSeed, Tests.Tz, Tests.TotalViable, Tests.Noxious, Tests.Dormant, Tests.Restrictions, 
				Tests.Notes AS TestNotes, Tests.PLS, Tests.OverridePLS
				FROM Inventory INNER JOIN 
				Varieties v ON Inventory.VarietyID = v.VarietyID INNER JOIN Tests ON Inventory.TestID = Tests.TestID
				WHERE(NOT(v.Name IS NULL) AND Inventory.QuantityOnHand > 0.0)";

            DataSet dataSet = new DataSet("ExportedInventory");
            using (SqlConnection myConnection = new SqlConnection(ConnectionString))
            {
                myConnection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand(query, myConnection));
                adapter.Fill(dataSet);
            }

            // Counts rows across every table in the DataSet; the count is used only in the save
            // dialog's title.
            int count = 0;
            foreach (DataTable table in dataSet.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    count++;
                }
            }


            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // The default file name carries the current local time down to the minute, so repeated
            // exports do not suggest the same name.
            saveFileDialog.FileName = String.Format("Inventory_{0:yyyyMMdd_HHmm}.csv", DateTime.Now);
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Filter = "Text Files (*.csv)|*.csv|XML Files (*.xml)|*.xml";
            saveFileDialog.Title = "Found " + count + " Inventory Items";
            // If the dialog is cancelled, nothing is written and no message is shown.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                
                String fileName = saveFileDialog.FileName;
                // XML is chosen when ".xml" appears anywhere in the lower-cased name, not only as
                // the extension; every other name gets CSV.
                if (fileName.ToLower().Contains(".xml"))
                {
                    dataSet.WriteXml(fileName);
                }
                else
                {
                    String textOutput = "";

                    foreach (DataTable table in dataSet.Tables)
                    {
                        foreach (DataColumn column in table.Columns)
                        {
                            // Each header and data line ends with a trailing comma, one per
                            // column.
                            textOutput += column.ColumnName + ",";
                        }
                        textOutput += "\n";
                        foreach (DataRow row in table.Rows)
                        {
                            foreach (DataColumn column in table.Columns)
                            {
                                string fieldValue = row[column].ToString();
                                // String values are wrapped in double quotes, and embedded quotes
                                // are doubled: a value of 5" bag is written as "5"" bag".
                                if (column.DataType == typeof(String))
                                {
                                    fieldValue = "\"" + fieldValue.Replace("\"", "\"\"") + "\"";
                                }
                                if (column.DataType == typeof(DateTime))
                                {
                                    // Removes a midnight time suffix from date columns, so a
                                    // date-only value prints without its time. This only matches
                                    // when DateTime.ToString produces that exact text under the
                                    // current culture.
                                    fieldValue = fieldValue.Replace(" 12:00:00 AM", "");
                                }
                                textOutput += fieldValue + ",";
                            }
                            textOutput += "\n";
                        }
                    }
                    // The whole CSV is built in memory and then written at once. Any existing file
                    // of that name is overwritten.
                    using (StreamWriter sw = new StreamWriter(saveFileDialog.FileName))
                    {
                        sw.Write(textOutput);
                    }

                }
                MessageBox.Show("Export complete: " + fileName, "Export complete", MessageBoxButtons.OK);

                return;
            }
        }

        public void ExportOpenOrders()
        {
            String queryBase =
                @"SELECT Orders.OrderDate, Orders.OrderID, Customers.Company, Orders.ProjectName, Inventory.LotNumber, OrderItems.PLSPounds, OrderItems.BulkPounds, OrderItems.SubTotal, Varieties.Name, Orders.Processed, Species.Common FROM ((((OrderItems OrderItems INNER JOIN Orders Orders ON OrderItems.OrderID=Orders.OrderID) INNER JOIN Inventory Inventory ON OrderItems.InventoryID=Inventory.InventoryID) LEFT OUTER JOIN Varieties Varieties ON Inventory.VarietyID=Varieties.VarietyID) LEFT OUTER JOIN Species Species ON Varieties.SpeciesID=Species.SpeciesID) INNER JOIN Customers Customers ON Orders.CustomerID=Customers.CustomerID WHERE Orders.Processed=0 AND Orders.ProjectName NOT LIKE '%Delete%' ";
            String orderBy =
                @"ORDER BY Varieties.Name, Inventory.LotNumber, Orders.OrderDate";

            // The two literal timestamps are not used as written. ExportQueryResults runs the text
            // through PreProcessQuery, which puts the user's start date after ">=" and the end
            // date after "<".
            String query =
                queryBase + 
                "AND (Orders.OrderDate>={ts '2003-03-30 00:00:00'} AND Orders.OrderDate<{ts '2004-03-30 00:00:00'})" +
                orderBy;

            ExportQueryResults(query, "NeededInventory", "Needed Inventory");
        }

        /// <summary>
        /// Returns "" for null or empty input and returns the query unchanged when it has no '{'.
        /// Otherwise it splits on '{' and handles each piece after the first. A piece starting with
        /// "ts '" is a timestamp. Any other piece whose '}' is not its first character is a
        /// prompted parameter. The pieces are joined back with no separator, so a piece is only
        /// given back a '{' where it is explicitly prepended.
        /// </summary>
        public static string PreProcessQuery (string query)
        {
            if (query == null || query.Length == 0)
            {
                return "";
            }

            // Ensures minimumDate and maximumDate hold a usable range before they pre-fill the
            // dialog.
            Initialize();

            string start = "";
            string end = "";

            string[] pieces = query.Split(new Char[] { '{' });
            if (pieces.Length < 2)
            {
                return query;
            }

            for (int p = 1; p < pieces.Length; p++)
            {
                string extra = "";
                // Worked example: "WHERE d>={ts 'a'} AND d<{ts 'b'}" splits into "WHERE d>=", "ts
                // 'a'} AND d<" and "ts 'b'}". For the second piece, extra becomes "} AND d<", the
                // '}' and the text after it. A piece with no '}', or one starting with '}', is
                // skipped and rejoined without its '{'.
                int endToken = pieces[p].IndexOf("}");
                if (endToken > 0)
                {
                    extra = pieces[p].Substring(endToken);
                }
                else
                {
                    continue;
                }
                

                //  It's a date+time token {ts '9999-12-31 23:59:59'}
                if (pieces[p].StartsWith("ts '"))
                {
                    // The range dialog is shown at most once per query, so every timestamp in one
                    // query shares the same chosen range.
                    if (start.Length == 0)
                    {
                        SetDateRange(minimumDate, maximumDate);

                        // The "u" format gives "yyyy-MM-dd HH:mm:ss" followed by 'Z'. Trimming the
                        // 'Z' leaves text that fits inside the {ts '...'} literal.
                        start = minimumDate.ToString("u");
                        start = start.TrimEnd(new Char[] { 'Z' });

                        end = maximumDate.ToString("u");
                        end = end.TrimEnd(new Char[] { 'Z' });
                    }

                    if (p > 0)
                    {
                        //  This date is preceeded by >= or >
                        if (pieces[p-1].EndsWith(">=") || pieces[p-1].EndsWith(">") )
                        {
                            pieces[p] = "{ts '" + start + '\'' + extra;
                        }
                        else if (pieces[p-1].EndsWith("<=") || pieces[p-1].EndsWith("<"))
                        {
                            pieces[p] = "{ts '" + end + '\'' + extra;
                        }
                        else
                        {
                            pieces[p] = "{" + pieces[p];
                        }
                    }
                }
                //  It's a named parameter  {Market_Year}  or  {Market_Year:Market Year?}
                else
                {
                    // For "Market_Year} AND x", tokens is "Market_Year" and " AND x". Entering 2
                    // turns the piece into "2 AND x", which drops both braces. Empty input leaves
                    // the piece as it was, without its '{'.
                    string[] tokens = pieces[p].Split(new Char[] { '}' });
                    if (tokens.Length >= 1 && tokens.Length <= 2)
                    {
                        string parameter = Microsoft.VisualBasic.Interaction.InputBox("\n\n\n\n\t\tInput " + tokens[0] + ":", "Input Query Parameter", "", -1, -1);
                        if (parameter != null && parameter.Length > 0)
                        {
                            pieces[p] = parameter + tokens[1];
                        }
                    }
                }


            }

            query = String.Join("", pieces);

            return query;
        }

        /// <summary>
        /// Repeatedly asks for a .sql file in the Reports folder next to the executable and exports
        /// its results, until the user cancels the dialog.
        /// </summary>
        public static void TestQueryFiles(string fileName)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.CheckPathExists = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.DefaultExt = "sql";
            openFileDialog.Filter = "Query Files (*.sql)|*.sql";
            openFileDialog.InitialDirectory = Application.ExecutablePath;

            // ExecutablePath includes the executable's file name. Cutting after the last backslash
            // and appending "Reports" gives the sibling Reports folder.
            int pos = openFileDialog.InitialDirectory.LastIndexOf("\\");
            if (pos > 0)
            {
                openFileDialog.InitialDirectory = openFileDialog.InitialDirectory.Remove(pos + 1) + "Reports";
            }

            DialogResult dialogResult = openFileDialog.ShowDialog();

            while (dialogResult == DialogResult.OK)
            {
                ExportQueryFileResults(openFileDialog.FileName, "", "");
                dialogResult = openFileDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Uses the given file directly only if its name is longer than four characters, contains
        /// ".sql" and does not contain "Browse". If that export yields null or "", for example when
        /// there are no rows, a file dialog opens instead.
        /// </summary>
        public static string ExportSelectedQueryFileResults(string fileName = "")
        {
            if ((fileName != null && fileName.Length > 4) && (fileName.Contains(".sql")) && (!fileName.Contains("Browse")))
            {
                string result = Exporter.ExportQueryFileResults(fileName, "", "");
                if (result != null && result.Length > 0)
                {
                    return result;
                }
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.CheckPathExists = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.DefaultExt = "sql";
            openFileDialog.Filter = "Query Files (*.sql)|*.sql";
            openFileDialog.Title = "Open Query File";
            openFileDialog.InitialDirectory = Directory.GetCurrentDirectory();

            // The dialog starts in the Reports subfolder of the current working directory, not the
            // executable's folder.
            openFileDialog.InitialDirectory = openFileDialog.InitialDirectory + "\\Reports";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return Exporter.ExportQueryFileResults(openFileDialog.FileName, "", "");
            }
            return "";
        }

        /// <summary>
        /// Returns "" for an empty name or an unreadable file. Otherwise it returns whatever
        /// ExportQueryResults gives.
        /// </summary>
        public static string ExportQueryFileResults(string queryFileName, string dataSetTitle = "", string dataTitle = "")
        {
            if (queryFileName.Length == 0)
            {
                return "";
            }

            string query = "";

            string baseViewFileName = queryFileName;
            int pos = baseViewFileName.IndexOf('.');

            // A name without ".sql" is cut at its first '.' and given ".sql", so
            // "Reports\Sales.rpt" is read as "Reports\Sales.sql".
            if (!baseViewFileName.Contains(".sql"))
            {
                if (pos > 0)
                {
                    baseViewFileName = baseViewFileName.Remove(pos);
                }
                baseViewFileName = baseViewFileName + ".sql";
            }

            if (dataSetTitle == null || dataSetTitle.Length == 0)
            {
                dataSetTitle = "";
                // The default title is the file name between the last slash and the first dot, so
                // "C:\Reports\Sales.sql" gives "Sales". A name with no slash before it falls back
                // to "Data".
                pos = baseViewFileName.LastIndexOfAny(new Char[] { '\\', '/' });
                if (pos > 0)
                {
                    dataSetTitle = baseViewFileName.Substring(pos + 1);
                    pos = dataSetTitle.IndexOf('.');
                    if (pos > 0)
                    {
                        dataSetTitle = dataSetTitle.Remove(pos);
                    }
                }
                if (dataSetTitle.Length == 0)
                {
                    dataSetTitle = "Data";
                }
            }

            if (dataTitle == null || dataTitle.Length == 0)
            {
                dataTitle = dataSetTitle;
            }


            // Any read failure, such as a missing file, is turned into an empty result instead of
            // an exception.
            try
            {
                using (StreamReader sr = new StreamReader(baseViewFileName))
                {
                    query = sr.ReadToEnd();
                }
            }
            catch
            {
                return "";
            }

            if (query.Length > 0)
            {
                return Exporter.ExportQueryResults(query, dataSetTitle, dataTitle);
            }

            return "";
        }

        /// <summary>
        /// PreProcessQuery may show the date and parameter prompts before the query runs. The
        /// DataSet takes dataSetTitle as its name, which ExportDataSet then uses as the suggested
        /// file name.
        /// </summary>
        public static string ExportQueryResults(string query, string dataSetTitle, string dataTitle)
        {
            string processedQuery = PreProcessQuery(query);
            if (processedQuery == null || processedQuery.Length == 0)
            {
                return "";
            }

            DataSet dataSet = new DataSet(dataSetTitle);
            using (SqlConnection myConnection = new SqlConnection(ConnectionString))
            {
                myConnection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand(processedQuery, myConnection));
                adapter.Fill(dataSet);
            }

            return ExportDataSet(dataSet, dataTitle);
        }

        /// <summary>
        /// Returns the saved path, or null when there are no rows or the save dialog is cancelled.
        /// </summary>
        public static string ExportDataSet(DataSet dataSet, string dataTitle)
        {
            String fileName = "";
            String textOutput = "";

            if (dataTitle == null)
            {
                dataTitle = "";
            }

            int count = 0;
            // Only the first table's row count decides whether anything is exported and what count
            // the dialog title shows.
            if (0 < dataSet.Tables.Count)
            {
                count = dataSet.Tables[0].Rows.Count;
            }

            if (count == 0)
            {
                MessageBox.Show("No " + dataTitle + " data was found", "No data found", MessageBoxButtons.OK);
                return null;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.FileName = dataSet.DataSetName + ".csv";
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Filter = "Text Files (*.csv)|*.csv|XML Files (*.xml)|*.xml";
            saveFileDialog.Title = "Found " + count + " " + dataTitle + " Items";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                fileName = saveFileDialog.FileName;


                if (fileName.ToLower().Contains(".xml"))
                {
                    dataSet.WriteXml(fileName);
                }
                else
                {
                    // The header comes from the first table's columns, but rows from every table
                    // are appended below it.
                    foreach (DataColumn column in dataSet.Tables[0].Columns)
                    {
                        textOutput += column.ColumnName + ",";
                    }
                    textOutput += "\n";
                    foreach (DataTable table in dataSet.Tables)
                    {
                       foreach (DataRow row in table.Rows)
                        {
                            foreach (DataColumn column in table.Columns)
                            {
                                string fieldValue = row[column].ToString();
                                // Commas inside values are replaced with '-' instead of quoted, so
                                // "Smith, Inc" is written as Smith- Inc and stays in one column.
                                fieldValue = fieldValue.Replace(",", "-");
                                textOutput += fieldValue + ",";
                            }
                            textOutput += "\n";
                        }
                    }
                    using (StreamWriter sw = new StreamWriter(saveFileDialog.FileName))
                    {
                        sw.Write(textOutput);
                    }
                }

                // Tries to open the saved file with excel.exe. If that program cannot be started,
                // the error is ignored and the path is still returned.
                Process openExcel = new Process();
                openExcel.StartInfo = new ProcessStartInfo("excel.exe", '\"' + saveFileDialog.FileName + '\"');
                try
                {
                    openExcel.Start();
                }
                catch
                {
                }
                return saveFileDialog.FileName;
            }
            return null;
        }
    }
}
