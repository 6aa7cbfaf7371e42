/*
 * Drives the import/export form, and the importer and exporter it calls, against a fresh database,
 * then checks the rows, files and messages they leave behind. Each test starts with
 * TestDatabase.UseNew and seeds tables with raw SQL, so row IDs follow insert order. Dialogs takes
 * one scripted answer per dialog the code opens, in the order they open. Seen records the text
 * each dialog showed, so its last entry is the closing message. Database effects are read through
 * a new data context after the form or importer has finished.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DravaFen.Tests
{
    public class ImportExportTests
    {
        /// <summary>
        /// The full column set the importer reads. The second test shows that a file may carry only
        /// some of these columns, in another order.
        /// </summary>
        private const string Header = "InventoryID,LotNumber,Variety,QuantityOnHand,Cost,MarketPrice,Species,TestDate,Purity,Germination,OverridePLS,ReceivedDate\n";

        /// <summary>
        /// Puts the text in a new file from TestDatabase.NewFile with the given extension and
        /// returns its path, so each test reads its own input.
        /// </summary>
        private static string WriteFile(string extension, string text)
        {
            string path = TestDatabase.NewFile(extension);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ImportInventoryButtonAddsLotsTestsAndVarieties()
        {
            TestDatabase.UseNew();
            // Lot OLD is not in the file. With the Yes answer given below, its quantity ends at
            // zero while its row remains, as the later check shows.
            TestDatabase.Execute("INSERT INTO Tests (Tz, PLS, OverridePLS) VALUES (0, 0, 0); INSERT INTO Inventory (LotNumber, VarietyID, TestID, QuantityOnHand, Cost, ReceivedDate) VALUES (N'OLD', 0, 1, 3, 1, {ts '2024-01-01 00:00:00'})");
            // Row L100 fills every field. Row L200 leaves everything except variety, quantity and
            // market price empty, and the import must accept that. Both varieties are new, so the
            // result counts 2 lots and 2 varieties.
            string csv = WriteFile(".csv", Header
                + ",L100,Oats,10,2.5,1.25,Avena sativa,1/2/2024,98.5,90,True,1/3/2024\n"
                + ",L200,Rye,5,,2,,,,,,\n");
            // The answers come in order: the open-file dialog gets the CSV path, the import's
            // question gets Yes, and the result message gets OK.
            using (ImportExportForm form = new ImportExportForm())
            using (Dialogs dialogs = new Dialogs(Dialogs.File(csv), Dialogs.Press(DialogResult.Yes), Dialogs.Press(DialogResult.OK)))
            {
                form.Show();
                TestDatabase.Click(form, "importInventoryButton");

                Assert.Equal("Import Complete! Added 2 inventory items and 2 varieties!", dialogs.Seen.Last());
                // The progress bar and status label keep what the last row set, so the label names
                // L200.
                Assert.Equal(33, TestDatabase.Control<ProgressBar>(form, "progressBar1").Value);
                Assert.Equal("Importing lot number: L200", TestDatabase.Control<Label>(form, "statusLabel").Text);
            }
            using (CalreTraDataClassesDataContext context = TestDatabase.Context())
            {
                Assert.Equal(0, context.Inventories.Single(i => i.LotNumber == "OLD").QuantityOnHand);
                Inventory lot = context.Inventories.Single(i => i.LotNumber == "L100");
                Assert.Equal(10, lot.QuantityOnHand);
                Assert.Equal(2.5m, lot.Cost);
                // The two dates are a day apart. Reading ReceivedDate from the TestDate column, or
                // the reverse, therefore fails here.
                Assert.Equal(new DateTime(2024, 1, 3), lot.ReceivedDate);
                Assert.Equal("Oats", lot.Variety.Name);
                Assert.Equal(1.25m, lot.Variety.MarketPrice);
                Assert.Equal("Avena sativa", lot.Variety.Species);
                Assert.Equal(new DateTime(2024, 1, 2), lot.Test.TestDate);
                Assert.Equal(98.5m, lot.Test.Purity);
                Assert.True(lot.Test.OverridePLS);
                Assert.Equal("Rye", context.Inventories.Single(i => i.LotNumber == "L200").Variety.Name);
            }
        }

        [Fact]
        public void ImportUpdatesLotsFoundByIdOrLotNumberAndSkipsEmptyOrBadFields()
        {
            TestDatabase.UseNew();
            // Seeds variety 1 (Wheat) and test 1 with purity 95. It also seeds lots 1 (OLD) and 2
            // (L500), which both use that variety and test.
            TestDatabase.Execute("INSERT INTO Varieties (Name, MarketPrice, NewCropPrice, CompetitivePrice, HomeOwnersPrice, PasturePrice) VALUES (N'Wheat', 1, 0, 0, 0, 0);"
                + "INSERT INTO Tests (Purity, Tz, PLS, OverridePLS) VALUES (95, 0, 0, 0);"
                + "INSERT INTO Inventory (LotNumber, VarietyID, TestID, QuantityOnHand, Cost, ReceivedDate) VALUES (N'OLD', 1, 1, 3, 1, {ts '2024-01-01 00:00:00'}), (N'L500', 1, 1, 4, 2, {ts '2024-01-01 00:00:00'})");
            // Row one matches lot 1 by InventoryID and renames it. Its empty Cost and unreadable
            // Purity keep the stored 1 and 95, MarketPrice 4.5 goes to the lot's variety, and
            // Variety Unknown creates no variety. Row two has no ID and matches L500 by lot
            // number; its bad Cost x keeps 2. Row three, L50, matches no lot exactly, so it is the
            // one lot added.
            string csv = WriteFile(".csv", "InventoryID,LotNumber,QuantityOnHand,Cost,Purity,MarketPrice,Variety\n"
                + "1,NEW-NAME,7,,abc,4.5,Unknown\n"
                + ",L500,12,x,,,\n"
                + ",L50,9,,,,\n");
            // The importer is called directly with the path, so no file dialog opens. No and OK
            // answer its two message boxes.
            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.No), Dialogs.Press(DialogResult.OK)))
            {
                InventoryImporter.ImportInventoryUsingCsvReader(csv);
                Assert.Equal("Import Complete! Added 1 inventory items and 0 varieties!", dialogs.Seen.Last());
            }
            using (CalreTraDataClassesDataContext context = TestDatabase.Context())
            {
                Inventory renamed = context.Inventories.Single(i => i.InventoryID == 1);
                Assert.Equal("NEW-NAME", renamed.LotNumber);
                Assert.Equal(7, renamed.QuantityOnHand);
                Assert.Equal(1, renamed.Cost);
                Assert.Equal(95, renamed.Test.Purity);
                Assert.Equal(4.5m, renamed.Variety.MarketPrice);
                Inventory byLotNumber = context.Inventories.Single(i => i.LotNumber == "L500");
                Assert.Equal(12, byLotNumber.QuantityOnHand);
                Assert.Equal(2, byLotNumber.Cost);
                Assert.Equal(9, context.Inventories.Single(i => i.LotNumber == "L50").QuantityOnHand);
                Assert.Equal(1, context.Varieties.Count());
            }
        }

        /// <summary>
        /// Seeds one variety and one test (PLS 0.88, OverridePLS set). It also seeds two lots: L1
        /// with 10 on hand and EMPTY with none, so exports can show that zero-quantity lots are
        /// dropped.
        /// </summary>
        private static void SeedInventory()
        {
            TestDatabase.Execute("INSERT INTO Varieties (Name, Species, MarketPrice, NewCropPrice, CompetitivePrice, HomeOwnersPrice, PasturePrice) VALUES (N'Oats', N'Avena', 1.25, 0, 3, 0, 0);"
                + "INSERT INTO Tests (TestDate, Purity, Germination, Tz, PLS, OverridePLS) VALUES ({ts '2024-01-02 00:00:00'}, 98.5, 90, 0, 0.88, 1);"
                + "INSERT INTO Inventory (LotNumber, WarehouseLocation, VarietyID, TestID, QuantityOnHand, Cost, Origin, ReceivedDate) VALUES (N'L1', N'A-1', 1, 1, 10, 2.5, N'MT', {ts '2024-01-03 00:00:00'}), (N'EMPTY', N'A-2', 1, 1, 0, 1, N'MT', {ts '2024-01-03 00:00:00'})");
        }

        [Fact]
        public void ExportInventoryButtonRecreatesTheViewAndWritesTheInStockLots()
        {
            TestDatabase.UseNew();
            SeedInventory();
            string csv = TestDatabase.NewFile(".csv");
            using (ImportExportForm form = new ImportExportForm())
            using (Dialogs dialogs = new Dialogs(Dialogs.File(csv), Dialogs.Press(DialogResult.OK)))
            {
                form.Show();
                TestDatabase.Click(form, "exportInventoryButton");
                Assert.Equal("Export complete: " + csv, dialogs.Seen.Last());
            }
            // Every field, the last one included, is followed by a comma, and the header ends the
            // same way. Text columns are quoted, money and test values have two decimals, PLS has
            // four, and null test values are empty. Price1 to Price5 follow the seeded
            // MarketPrice, NewCropPrice, CompetitivePrice, HomeOwnersPrice and PasturePrice,
            // giving 1.25, 0, 3, 0, 0. Lot EMPTY is absent.
            Assert.Equal("InventoryID,LotNumber,WarehouseLocation,VarietyID,Variety,QuantityOnHand,Cost,Notes,Origin,ReceivedDate,Price1,Price2,Price3,Price4,Price5,Species,TestDate,Purity,Inert,OtherCrop,Weeds,Germination,HardSeed,Tz,TotalViable,Noxious,Dormant,Restrictions,TestNotes,PLS,OverridePLS,\n"
                + "1,\"L1\",\"A-1\",1,\"Oats\",10.00,2.50,\"\",\"MT\",1/3/2024,1.25,0.00,3.00,0.00,0.00,\"Avena\",1/2/2024,98.50,,,,90.00,,0.00,,\"\",,\"\",\"\",0.8800,True,\n",
                File.ReadAllText(csv));
            // The view itself holds both lots; only the written file drops the lot with nothing on
            // hand.
            using (CalreTraDataClassesDataContext context = TestDatabase.Context())
                Assert.Equal(2, context.ExecuteQuery<int>("SELECT COUNT(*) FROM InventoryExportView").Single());
        }

        [Fact]
        public void ExportInventoryToXml()
        {
            TestDatabase.UseNew();
            SeedInventory();
            string xml = TestDatabase.NewFile(".xml");
            // The .xml extension of the chosen path makes ExportInventory write XML rather than
            // CSV.
            using (new Dialogs(Dialogs.File(xml), Dialogs.Press(DialogResult.OK)))
                new Exporter().ExportInventory();
            string text = File.ReadAllText(xml);
            // Carriage returns are stripped first, so the check holds whichever line ending the
            // writer uses.
            Assert.StartsWith("<?xml version=\"1.0\" standalone=\"yes\"?>\n<ExportedInventory>", text.Replace("\r", ""));
            Assert.Contains("<LotNumber>L1</LotNumber>", text);
            Assert.DoesNotContain("EMPTY", text);
        }

        [Fact]
        public void PriceListScriptsCreateTheShorterView()
        {
            TestDatabase.UseNew();
            SeedInventory();
            // The delete and create scripts run twice. The second delete must drop the view the
            // first create made, and the second create must then succeed.
            TestDatabase.Execute(PriceList.SeedManSqlScripts.DeleteExistingInventoryView);
            TestDatabase.Execute(PriceList.SeedManSqlScripts.CreateInventoryView);
            TestDatabase.Execute(PriceList.SeedManSqlScripts.DeleteExistingInventoryView);
            TestDatabase.Execute(PriceList.SeedManSqlScripts.CreateInventoryView);
            using (CalreTraDataClassesDataContext context = TestDatabase.Context())
                Assert.Equal("L1", context.ExecuteQuery<string>("SELECT LotNumber FROM InventoryExportView WHERE QuantityOnHand > 0").Single());
        }

        /// <summary>
        /// Adds to SeedInventory a species, one customer whose name holds a comma, and four orders.
        /// Each order has one item from lot L1: order 1 is open, order 2 is processed, order 3 is
        /// dated a year before the others, and order 4 is open as well.
        /// </summary>
        private static void SeedOrders()
        {
            SeedInventory();
            TestDatabase.Execute("INSERT INTO Species (Common) VALUES (N'Oat');"
                + "UPDATE Varieties SET SpeciesID = 1;"
                + "INSERT INTO Customers (Company) VALUES (N'Ranch, Inc');"
                + "INSERT INTO Orders (OrderNumber, OrderDate, CustomerID, ProjectName, Area, BagWeight, Processed) VALUES "
                + "(1, {ts '2024-02-01 00:00:00'}, 1, N'North', 1, 50, 0), (2, {ts '2024-02-01 00:00:00'}, 1, N'Done', 1, 50, 1),"
                + "(3, {ts '2023-02-01 00:00:00'}, 1, N'Old', 1, 50, 0), (4, {ts '2024-02-01 00:00:00'}, 1, N'Delete me', 1, 50, 0);"
                + "INSERT INTO OrderItems (OrderID, InventoryID, TestID, PackageNumber, BulkPounds, PLS, PLSPounds, SubTotal, Area) VALUES "
                + "(1, 1, 1, 1, 20, 0.88, 17.6, 25, 1), (2, 1, 1, 1, 5, 0.88, 4.4, 5, 1), (3, 1, 1, 1, 6, 0.88, 5.28, 6, 1), (4, 1, 1, 1, 7, 0.88, 6.16, 7, 1)");
        }

        [Fact]
        public void ExportOpenOrdersButtonWritesTheUnprocessedOrdersOfTheRange()
        {
            TestDatabase.UseNew();
            SeedOrders();
            string csv = TestDatabase.NewFile(".csv");
            // The date-range dialog gets a span covering orders 1, 2 and 4 but not 3, and the save
            // dialog then gets the CSV path.
            using (ImportExportForm form = new ImportExportForm())
            using (new Dialogs(Dialogs.Dates(new DateTime(2024, 1, 1), new DateTime(2024, 3, 1)), Dialogs.File(csv)))
            {
                form.Show();
                TestDatabase.Click(form, "exportOpenOrdersButton");
            }
            // Order 1 is written; order 2 is processed and order 3 falls outside the range. Values
            // are not quoted, so the comma in the company name becomes a hyphen. OrderDate keeps
            // its time part.
            Assert.Equal("OrderDate,OrderID,Company,ProjectName,LotNumber,PLSPounds,BulkPounds,SubTotal,Name,Processed,Common,\n"
                + "2/1/2024 12:00:00 AM,1,Ranch- Inc,North,L1,17.60,20.00,25.00,Oats,False,Oat,\n", File.ReadAllText(csv));
        }

        [Fact]
        public void ExportOpenOrdersWithNoneInRangeSaysNoDataWasFound()
        {
            TestDatabase.UseNew();
            SeedOrders();
            // A range a year after every seeded order finds nothing, so the export ends with the
            // no-data notice.
            using (Dialogs dialogs = new Dialogs(Dialogs.Dates(new DateTime(2025, 1, 1), new DateTime(2025, 3, 1)), Dialogs.Press(DialogResult.OK)))
            {
                new Exporter().ExportOpenOrders();
                Assert.Equal("No Needed Inventory data was found", dialogs.Seen.Last());
            }
        }

        [Fact]
        public void CheckDatabaseButtonMergesVarietiesThatShareAName()
        {
            TestDatabase.UseNew();
            // Varieties 1 and 2 share the name Oats. Variety 2 is referenced by one quote area
            // item and by lot L1, and Rye (3) by another quote area item.
            TestDatabase.Execute("INSERT INTO Varieties (Name, MarketPrice, NewCropPrice, CompetitivePrice, HomeOwnersPrice, PasturePrice) VALUES (N'Oats', 1, 0, 0, 0, 0), (N'Oats', 2, 0, 0, 0, 0), (N'Rye', 3, 0, 0, 0, 0);"
                + "INSERT INTO QuoteAreaItems (VarietyID) VALUES (2), (3);"
                + "INSERT INTO Inventory (LotNumber, VarietyID, TestID, QuantityOnHand, Cost, ReceivedDate) VALUES (N'L1', 2, 0, 1, 1, {ts '2024-01-01 00:00:00'})");
            using (ImportExportForm form = new ImportExportForm())
            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
            {
                form.Show();
                TestDatabase.Click(form, "checkDatabaseButton");
                Assert.StartsWith("Database checked and duplicates removed.", dialogs.Seen.Last());
            }
            using (CalreTraDataClassesDataContext context = TestDatabase.Context())
            {
                // The lower ID, 1, is kept and 2 is deleted. Every reference to 2 moves to 1,
                // while Rye and its reference are untouched.
                Assert.Equal(new[] { 1, 3 }, context.Varieties.Select(v => v.VarietyID).OrderBy(id => id).ToArray());
                Assert.Equal(new[] { 1, 3 }, context.QuoteAreaItems.Select(q => q.VarietyID).OrderBy(id => id).ToArray());
                Assert.Equal(1, context.Inventories.Single().VarietyID);
            }
            // The check also writes a report to the desktop naming the deleted and the kept
            // variety. Each line ends with a space before the newline.
            string report = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "DatabaseCheckReport.txt"));
            Assert.Equal("Deleted duplicate variety: 2 - Oats \nReplacing with 1 - Oats \n", report);
        }
    }
}
