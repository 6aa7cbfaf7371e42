/*
 * Wraps a Crystal Reports ReportDocument behind one report-file name. The constructor either sends
 * the name on to Exporter for a query-file export (the default), or loads the report and applies
 * the database login from Settings. The print, view, parameter and sort methods all act on the
 * loaded document and need the constructor to have loaded it. PrintReport and ViewReport return
 * quietly when it was not loaded.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace DravaFen
{
    /*
     * This Class is just a wrapper for the de facto Crystal Report class
     */
    public class Report
    {
		/// <summary>
		/// Stays null when the constructor exports or cannot find the file. It is set only on the
		/// load path.
		/// </summary>
		private ReportDocument reportDoc;

        /// <summary>
        /// Always returns true, whatever the export did.
        /// </summary>
        public bool ExportReportToCSV(string fileName)
		{
            Exporter.ExportSelectedQueryFileResults(fileName);

            return true;
		}

        /// <summary>
        /// A missing file is looked up again by its bare name in the Reports subfolder of the
        /// current directory. That subfolder is skipped when the current path already contains
        /// "Reports".
        /// </summary>
        public Report(string fileName, bool export = true)
		{
            if (fileName.Length == 0)
            {
                if (export == true)
                {
                    ExportReportToCSV("");
                }
                return;
            }

            if (File.Exists(fileName) == false)
            {
                string current = Directory.GetCurrentDirectory() + "\\";
                if (current.Contains("Reports") == false)
                {
                    current = current + "Reports\\";
                }
                fileName = current + Path.GetFileName(fileName);
            }

            if (File.Exists(fileName) == false)
            {
                MessageBox.Show("Report file not found: " + fileName);
                return;
            }

            if (export == true)
            {
                // The report's own name is passed to Exporter, which uses it directly only when it
                // contains ".sql". A .rpt name therefore leads to the query file dialog.
                ExportReportToCSV(fileName);
                return;
            }

            this.reportDoc = new ReportDocument();
            this.reportDoc.Load(fileName);
            // Must follow Load, because it walks the tables of the loaded document.
            this.SetLoginForReport();
		}

        /// <summary>
        /// Applies one set of server, database and credential values from Settings to every table
        /// in the report, with integrated security turned off.
        /// </summary>
        private void SetLoginForReport()
        {
            TableLogOnInfo logOnInfo = new TableLogOnInfo();
            ConnectionInfo connectionInfo = new ConnectionInfo();

            connectionInfo.ServerName = Settings.ServerName;
            connectionInfo.DatabaseName = Settings.DatabaseName;
            connectionInfo.UserID = Settings.UserID;
            connectionInfo.Password = Settings.Password;
            connectionInfo.IntegratedSecurity = false;

            for (int i = 0; i < this.reportDoc.Database.Tables.Count; i++)
            {
                logOnInfo = this.reportDoc.Database.Tables[i].LogOnInfo;
                logOnInfo.ConnectionInfo = connectionInfo;
                this.reportDoc.Database.Tables[i].ApplyLogOnInfo(logOnInfo);
            }
        }

        public void PrintReport(string printerName)
        {
            // An empty printer name shows the report on screen instead of printing it.
            if (printerName == "")
            {
                this.ViewReport();
                return;
            }

            if (this.reportDoc == null)
            {
                return;
            }

            PrinterSettings printerSettings = new PrinterSettings();
            printerSettings.PrinterName = printerName;

            PageSettings pageSettings = new PageSettings(printerSettings);

            // Prints with collation turned off.
            this.reportDoc.PrintToPrinter(printerSettings, pageSettings, false);
        }

        public void ViewReport()
        {
            if (this.reportDoc == null)
            {
                return;
            }

            // The viewer form is modal and is disposed on close. The report document itself stays
            // with this object.
            using (ReportViewForm reportViewForm = new ReportViewForm())
            {
                reportViewForm.crystalReportViewer.ReportSource = this.reportDoc;
                reportViewForm.crystalReportViewer.Refresh();

                reportViewForm.ShowDialog();
            }
        }

        public bool SelectPrinter(string printerName)
        {
            this.reportDoc.PrintOptions.PrinterName = printerName;
            return true;
        }

		public bool DoPrinterSetup()
		{
            return true;
		}

        /// <summary>
        /// Only parameters named StartDate and EndDate are filled. The dialog is shown once,
        /// because DialogResult leaves None after the first close, and both parameters reuse its
        /// values. The pickers are read whichever way the dialog closes, and the method always
        /// returns true.
        /// </summary>
        public bool GetDateRange()
        {
            DateRangeForm dateRange = new DateRangeForm();

            foreach (ParameterField parameter in this.reportDoc.ParameterFields)
            {
                if (parameter.Name == "StartDate")
                {
                    if (dateRange.DialogResult == DialogResult.None)
                    {
                        dateRange.ShowDialog();
                    }
                    this.reportDoc.SetParameterValue("StartDate", dateRange.dateTimePickerStart.Value);
                }
                if (parameter.Name == "EndDate")
                {
                    if (dateRange.DialogResult == DialogResult.None)
                    {
                        dateRange.ShowDialog();
                    }
                    this.reportDoc.SetParameterValue("EndDate", dateRange.endDateTimePicker.Value);
                }
            
            }
            return true;
        }

        public bool SetParameterValue(int parameterNumber, int parameterValue)
		{
            // Takes a 1-based number, so parameter 1 sets index 0.
            this.reportDoc.SetParameterValue(parameterNumber - 1, parameterValue);

            return true;
		}

        /// <summary>
        /// Returns false, leaving the report unchanged, when no parameter has that exact name.
        /// </summary>
        public bool SetParameterValue(string parameterName, string parameterValue)
        {
            foreach (ParameterField param in reportDoc.ParameterFields)
            {
                if (param.Name == parameterName)
                {
                    this.reportDoc.SetParameterValue(parameterName, parameterValue);
                    return true;
                }
            }            

            return false;
        }

        /// <summary>
        /// Finds the table and field by case-insensitive name and returns false when either is
        /// missing. A match only replaces the first existing sort field, and only when keepExisting
        /// is false. Every other case returns false without adding a sort.
        /// </summary>
        public bool AddSort(string tableName, string fieldName, bool descending, bool keepExisting)
        {
            FieldDefinition field = null;
            foreach (Table table in this.reportDoc.Database.Tables)
            {
                if (table.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (DatabaseFieldDefinition dbField in table.Fields)
                    {
                        if (dbField.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
                        {
                            field = dbField;
                            break;
                        }
                    }
                    if (field != null)
                    {
                        break;
                    }
                }
            }
            if (field == null)
            {
                return false;
            }

            SortDirection sortValue = (descending ? SortDirection.DescendingOrder : SortDirection.AscendingOrder);

            SortFields sortFields = this.reportDoc.DataDefinition.SortFields;
            if (!keepExisting && sortFields.Count > 0)
            {
                sortFields[0].Field = field;
                sortFields[0].SortDirection = sortValue;
                return true;
            }

            return false;
        }

	}
}
