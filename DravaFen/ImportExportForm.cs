/*
 * Each button hands its work to a helper that runs on the UI thread. Import goes to
 * InventoryImporter with a progress callback bound to the bar and label, and inventory export
 * rebuilds a database view before calling Exporter. Open-order export calls Exporter directly, and
 * the database check calls DatabaseUtility.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DravaFen
{
    public partial class ImportExportForm : Form
    {
        public ImportExportForm()
        {
            InitializeComponent();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void importInventoryButton_Click(object sender, EventArgs e)
        {
            progressBar1.Value = 0;
            statusLabel.Text = "Importing inventory...";

            // ReportProgress is a static field, so this assignment replaces any earlier callback;
            // the importer passes a whole percentage, which fits the progress bar's default 0 to
            // 100 range.
            InventoryImporter.ReportProgress = (progress, statusMessage) =>
            {
                progressBar1.Value = progress;
                statusLabel.Text = statusMessage;
            };

            InventoryImporter.ImportInventoryUsingCsvReader();
        }

        private void exportInventoryButton_Click(object sender, EventArgs e)
        {
            using (SqlConnection connection = new SqlConnection(Settings.ConnectionString))
            {
                connection.Open();
                // The drop script must run first because CreateInventoryView fails if the view
                // already exists.
                using (SqlCommand cmd = new SqlCommand(SeedManSqlScripts.DeleteExistingInventoryView, connection))
                {
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = SeedManSqlScripts.CreateInventoryView;
                    cmd.ExecuteNonQuery();
                }
            }

            progressBar1.Value = 0;
            statusLabel.Text = "Exporting inventory...";

            Exporter exporter = new Exporter();
            exporter.ExportInventory();
            statusLabel.Text = "Export complete.";
        }

        private void exportOpenOrdersButton_Click(object sender, EventArgs e)
        {
            Exporter exporter = new Exporter();
            exporter.ExportOpenOrders();
        }

        private void checkDatabaseButton_Click(object sender, EventArgs e)
        {
            DatabaseUtility.CheckDatabase();
        }
    }
}
