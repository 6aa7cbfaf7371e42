/*
 * Checks how query files are run and exported: plain SQL text in which a word in braces asks for a
 * value and a compared date takes the chosen range. The rows go to the file picked in the save
 * dialog, as CSV or XML according to its extension. WriteQuery resets the database with three
 * orders and writes the file into a Reports folder under the current directory, which is where
 * lookups by bare name find it. The same export is reached through Exporter directly, through the
 * open-file prompt and through Report.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using Xunit;

namespace DravaFen.Tests
{
    public class QueryFileTests
    {
        /// <summary>
        /// {Project} is replaced by the entered text. The two placeholder dates follow &gt;= and
        /// &lt;=, so they take the chosen range's ends. Only order 1 is both North and in the
        /// range: order 2 is South and order 3 is a year earlier.
        /// </summary>
        private const string OrdersQuery = "SELECT Orders.OrderID, Orders.ProjectName FROM Orders WHERE Orders.ProjectName = '{Project}' AND Orders.OrderDate>={ts '2000-01-01 00:00:00'} AND Orders.OrderDate<={ts '2000-01-02 00:00:00'} ORDER BY Orders.OrderID";

        /// <summary>Seeds three orders and writes the query file into the Reports folder beside the program.</summary>
        private static string WriteQuery(string name, string query)
        {
            TestDatabase.UseNew();
            TestDatabase.Execute("INSERT INTO Orders (OrderNumber, OrderDate, CustomerID, ProjectName, Area, BagWeight) VALUES "
                + "(1, {ts '2024-02-01 00:00:00'}, 1, N'North', 1, 50), (2, {ts '2024-02-01 00:00:00'}, 1, N'South', 1, 50), (3, {ts '2023-02-01 00:00:00'}, 1, N'North', 1, 50)");
            Directory.CreateDirectory("Reports");
            string path = Path.GetFullPath(Path.Combine("Reports", name));
            File.WriteAllText(path, query);
            return path;
        }

        private static Action<Form>[] OrdersAnswers(string output)
        {
            // The answers in the order they are asked: the text for the braced word, the date
            // range, then the output path.
            return new[] { Dialogs.Input("North"), Dialogs.Dates(new DateTime(2024, 1, 1), new DateTime(2024, 3, 1)), Dialogs.File(output) };
        }

        [Fact]
        public void ExportQueryFileResultsFillsTheTokensAndWritesTheRows()
        {
            string query = WriteQuery("Orders.sql", OrdersQuery);
            string csv = TestDatabase.NewFile(".csv");
            using (Dialogs dialogs = new Dialogs(OrdersAnswers(csv)))
            {
                Assert.Equal(csv, Exporter.ExportQueryFileResults(query));
                // Seen holds the titles of the two prompts and then the count of rows found.
                Assert.Equal(new[] { "Input Query Parameter", "Date Range", "Found 1 Orders Items" }, dialogs.Seen);
            }
            // The header holds the selected columns without their table prefix, and every line
            // ends with a comma.
            Assert.Equal("OrderID,ProjectName,\n1,North,\n", File.ReadAllText(csv));

            // A date that no comparison precedes is kept as written.
            query = WriteQuery("OnDate.sql", "SELECT OrderID FROM Orders WHERE OrderDate = {ts '2023-02-01 00:00:00'}");
            csv = TestDatabase.NewFile(".csv");
            // Only a date range and a file are answered here, since this query has no braced word.
            using (new Dialogs(Dialogs.Dates(new DateTime(2024, 1, 1), new DateTime(2024, 3, 1)), Dialogs.File(csv)))
                Assert.Equal(csv, Exporter.ExportQueryFileResults(query));
            Assert.Equal("OrderID,\n3,\n", File.ReadAllText(csv));
        }

        [Fact]
        public void ExportQueryFileResultsFindsTheSqlFileAndSaysWhenNothingIsFound()
        {
            string query = WriteQuery("Orders.sql", OrdersQuery);
            string xml = TestDatabase.NewFile(".xml");
            // A relative path without an extension still resolves to Reports/Orders.sql, and the
            // .xml output path gives XML.
            using (new Dialogs(OrdersAnswers(xml)))
                Exporter.ExportQueryFileResults("Reports/Orders");
            string text = File.ReadAllText(xml);
            Assert.Contains("<Orders>", text);
            Assert.Contains("<OrderID>1</OrderID>", text);
            Assert.DoesNotContain("<OrderID>2</OrderID>", text);

            // With West no order matches, so nothing is written, null comes back, and the last
            // message says no data was found.
            using (Dialogs dialogs = new Dialogs(Dialogs.Input("West"), Dialogs.Dates(new DateTime(2024, 1, 1), new DateTime(2024, 3, 1)), Dialogs.Press(DialogResult.OK)))
            {
                Assert.Null(Exporter.ExportQueryFileResults(query));
                Assert.Equal("No Orders data was found", dialogs.Seen.Last());
            }
        }

        [Fact]
        public void SelectedAndTestedQueryFilesAreAskedForInTheOpenDialog()
        {
            string query = WriteQuery("Projects.sql", "SELECT ProjectName FROM Orders ORDER BY OrderID");
            string first = TestDatabase.NewFile(".csv"), second = TestDatabase.NewFile(".csv"), third = TestDatabase.NewFile(".csv");
            // Given the file, only the save dialog opens. Given nothing, the open dialog comes
            // first and its title is recorded.
            using (new Dialogs(Dialogs.File(first)))
                Assert.Equal(first, Exporter.ExportSelectedQueryFileResults(query));
            using (Dialogs dialogs = new Dialogs(Dialogs.File(query), Dialogs.File(second)))
            {
                Assert.Equal(second, Exporter.ExportSelectedQueryFileResults());
                Assert.Equal("Open Query File", dialogs.Seen[0]);
            }
            // TestQueryFiles asks for the query in the open dialog and exports to the third path.
            // The Cancel answer then closes the dialog that follows.
            using (new Dialogs(Dialogs.File(query), Dialogs.File(third), Dialogs.Press(DialogResult.Cancel)))
                Exporter.TestQueryFiles("");
            // This query has no braced word or date, so no other prompts appear, and the rows
            // follow ORDER BY OrderID.
            Assert.Equal("ProjectName,\nNorth,\nSouth,\nNorth,\n", File.ReadAllText(third));
        }

        [Fact]
        public void ReportExportsFromTheReportsFolderOrSaysItIsNotFound()
        {
            WriteQuery("Orders.sql", OrdersQuery);
            string csv = TestDatabase.NewFile(".csv");
            // Constructing a Report on a .sql name runs the export at once, finding the file in
            // the Reports folder by name.
            using (new Dialogs(OrdersAnswers(csv)))
                new Report("Orders.sql");
            Assert.Equal("OrderID,ProjectName,\n1,North,\n", File.ReadAllText(csv));

            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
            {
                // A missing file is reported when printing, and no other dialog opens.
                new Report("Missing.sql").PrintReport("Office");
                Assert.StartsWith("Report file not found: ", dialogs.Seen.Single());
            }
        }

        [Fact]
        public void ReportLoadsIntoTheEngineAndIsViewed()
        {
            string path = WriteQuery("Orders.rpt", "");
            ReportDocument shown = null;
            int exportFormats = 0;
            // Answers the viewer form by capturing its report source and allowed export formats,
            // then closing it.
            Action<Form> view = form =>
            {
                shown = (ReportDocument)((ReportViewForm)form).crystalReportViewer.ReportSource;
                exportFormats = ((ReportViewForm)form).crystalReportViewer.AllowedExportFormats;
                form.Close();
            };
            using (new Dialogs(view))
                new Report(path, false).PrintReport("");
            // The loaded document is the .rpt file written above, even though that file is empty.
            Assert.Equal(path, shown.FileName);
            Assert.Equal(1, exportFormats);
        }
    }
}
