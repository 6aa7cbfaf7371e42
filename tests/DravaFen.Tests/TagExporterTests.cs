/*
 * Checks the Excel tags TagExporter fills for an order package, reading them back from the desktop
 * where it writes them. A package with several items gets a blended tag with purity weighted by
 * pounds, plus a second _EX file for a partial bag. A package with one item gets an individual
 * tag. The T168 flag writes one sheet per package, named by order and package number. SeedOrders
 * builds the four orders every test uses, Open loads a workbook and rejects any cell still holding
 * <<, and Row reads the first eight cells of a row for compact comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using Xunit;

namespace DravaFen.Tests
{
    public class TagExporterTests
    {
        /// <summary>
        /// Tag files are written to, and read back from, the current user's desktop.
        /// </summary>
        private static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        /// <summary>
        /// Order 1: package 1 holds 80 lb of lot L1 and 50 lb of lot L2, package 2 holds 20 lb of L1.
        /// Order 2: package 1 holds five items.
        /// Order 3: its only package, numbered 2, holds 30 lb of L2 without a description and 20 lb of L1.
        /// Order 4: packages 3 and 1, in that order.
        /// </summary>
        private static void SeedOrders()
        {
            TestDatabase.UseNew();
            TestDatabase.Execute("INSERT INTO Companies (Name, Address1, Address2, City, State, Zip, Web, Phone) VALUES (N'Drava Seed', N'1 Mill Rd', N'Suite 2', N'Fenton', N'MT', N'59000', N'drava.example', N'555-0100');"
                + "INSERT INTO Customers (Company) VALUES (N'Ranch');"
                + "INSERT INTO Varieties (Name, Species, Variety, MarketPrice, NewCropPrice, CompetitivePrice, HomeOwnersPrice, PasturePrice) VALUES (N'Oats', N'Avena', N'Common', 0, 0, 0, 0, 0), (N'Rye', N'Secale', N'Elbon', 0, 0, 0, 0, 0);"
                + "INSERT INTO Tests (TestDate, Purity, Inert, OtherCrop, Weeds, Germination, HardSeed, Tz, TotalViable, Noxious, Dormant, PLS, OverridePLS) VALUES "
                + "({ts '2024-01-02 00:00:00'}, 98, 1.3, 0.5, 0.2, 90, 2, 0, 93, N'None found', 1, 0.88, 0), ({ts '2024-01-05 00:00:00'}, 96, 2, 1, 1, 85, 5, 0, 91, N'Dock 2/lb', 3, 0.8, 0);"
                + "INSERT INTO Inventory (LotNumber, VarietyID, TestID, QuantityOnHand, Cost, Origin, ReceivedDate) VALUES (N'L1', 1, 1, 100, 1, N'MT', {ts '2024-01-03 00:00:00'}), (N'L2', 2, 2, 100, 1, N'WA', {ts '2024-01-03 00:00:00'});"
                + "INSERT INTO Orders (OrderNumber, CustomerID, ProjectName, ProjectNumber, Area, BagWeight) VALUES (501, 1, N'North Mix', N'P-7', 2, 50), (502, 1, N'Big Mix', N'P-8', 1, 50), (503, 1, N'Hay Mix', N'P-9', 1, 50), (504, 1, N'Gap Mix', N'P-10', 1, 50);"
                + "INSERT INTO OrderItems (OrderID, InventoryID, TestID, PackageNumber, BulkPounds, PLS, Area, Description, BlendName) VALUES "
                + "(1, 1, 1, 1, 80, 0.88, 2, N'', N''), (1, 2, 2, 1, 50, 0.8, 2, N'Cereal rye', N''), (1, 1, 1, 2, 20, 0.88, 2, N'', N''),"
                + "(2, 1, 1, 1, 1, 0.88, 1, N'Kind 1', N''), (2, 1, 1, 1, 1, 0.88, 1, N'Kind 2', N''), (2, 1, 1, 1, 1, 0.88, 1, N'Kind 3', N''), (2, 1, 1, 1, 1, 0.88, 1, N'Kind 4', N''), (2, 1, 1, 1, 1, 0.88, 1, N'Kind 5', N''),"
                + "(3, 2, 2, 2, 30, 0.8, 1, NULL, N''), (3, 1, 1, 2, 20, 0.88, 1, N'Oat hay', N''), (4, 1, 1, 3, 10, 0.88, 1, N'', N''), (4, 2, 2, 1, 10, 0.8, 1, N'', N'')");
        }

        private static ExcelWorksheet Open(string name)
        {
            // The check after this line fails if any text cell from column A to ZZ still contains
            // <<.
            ExcelWorksheet sheet = new ExcelPackage(new FileInfo(Path.Combine(Desktop, name))).Workbook.Worksheets[1];
            Assert.DoesNotContain(sheet.Cells["A:ZZ"], cell => cell.Value is string && ((string)cell.Value).Contains("<<"));
            return sheet;
        }

        [Fact]
        public void PackageWithSeveralItemsGetsTheBlendedTagAndAPartialBag()
        {
            SeedOrders();
            // Package 1 of order 1 has two items, 80 lb of L1 and 50 lb of L2, so 130 lb in all
            // and a blended tag.
            Assert.True(new TagExporter().ExportTags(1, 1, 50, "Mix.xlsx"));

            ExcelWorksheet tag = Open("Mix.xlsx");
            Assert.Equal("North Mix", tag.Cells["A1"].Value);
            Assert.Equal("P-7", tag.Cells["B2"].Value);
            Assert.Equal(50.0, tag.Cells["D2"].Value);
            Assert.Equal("Ranch", tag.Cells["B3"].Value);
            // Purity is weighted by each item's share of the package: 98 × 80/130 ≈ 60.31 for L1
            // and 96 × 50/130 ≈ 36.92 for L2. Germination, hard seed, dormant and total viable are
            // copied as tested. An empty description falls back to species and variety (Avena
            // Common), while Cereal rye is used as given.
            Assert.Equal(new object[] { "Avena Common", "1/2/2024", 98 * (80 / 130.0), 90.0, 2.0, 1.0, 93.0, "MT" }, Row(tag, 5));
            Assert.Equal(new object[] { "Cereal rye", "1/5/2024", 96 * (50 / 130.0), 85.0, 5.0, 3.0, 91.0, "WA" }, Row(tag, 6));
            Assert.Equal("Other Crop", tag.Cells["A7"].Value);
            // Other crop, weeds and inert are pound-weighted averages over the package. Other crop
            // is (0.5×80 + 1×50)/130 ≈ 0.692, weeds (16 + 50)/130 ≈ 0.508, and inert (104 +
            // 100)/130 ≈ 1.569.
            Assert.Equal((0.5 * 80 + 1.0 * 50) / 130, (double)tag.Cells["B7"].Value, 10);
            Assert.Equal((0.2 * 80 + 1.0 * 50) / 130, (double)tag.Cells["D7"].Value, 10);
            Assert.Equal((1.3 * 80 + 2.0 * 50) / 130, (double)tag.Cells["F7"].Value, 10);
            Assert.Equal("Dock 2/lb", tag.Cells["B8"].Value);
            // Row 9 carries the company seeded in Companies, with city, state and zip joined in
            // one cell.
            Assert.Equal(new object[] { "Drava Seed", "1 Mill Rd", "Suite 2", "Fenton, MT 59000", "555-0100", "drava.example" }, Row(tag, 9).Take(6));

            // 130 lb at 50 lb a bag gives two full bags on the main tag and 30 lb in the _EX file.
            Assert.Equal(30.0, Open("Mix_EX.xlsx").Cells["D2"].Value);

            // A bag weight of zero falls back to 50 lb.
            Assert.True(new TagExporter().ExportTags(1, 1, 0, "Zero.xlsx"));
            Assert.Equal(new object[] { 50.0, 30.0 }, new[] { "Zero.xlsx", "Zero_EX.xlsx" }.Select(name => Open(name).Cells["D2"].Value));

            // Full bags lighter than 50 lb still go to the main file.
            Assert.True(new TagExporter().ExportTags(1, 1, 40, "Light.xlsx"));
            // At 40 lb a bag, 130 lb gives three full bags and 10 lb left for the _EX file.
            Assert.Equal(new object[] { 40.0, 10.0 }, new[] { "Light.xlsx", "Light_EX.xlsx" }.Select(name => Open(name).Cells["D2"].Value));
        }

        private static object[] Row(ExcelWorksheet sheet, int row)
        {
            // Returns columns 1 to 8 of the given row, in order.
            return Enumerable.Range(1, 8).Select(column => sheet.Cells[row, column].Value).ToArray();
        }

        [Fact]
        public void PackageWithOneItemGetsTheIndividualTag()
        {
            SeedOrders();
            TagExporter exporter = new TagExporter();
            // The same exporter runs first on package 1, so the single-item tag below must carry
            // none of that package's values.
            Assert.True(exporter.ExportTags(1, 1, 50, "First.xlsx"));
            Assert.True(exporter.ExportTags(1, 2, 50, "Single.xlsx"));

            ExcelWorksheet tag = Open("Single.xlsx");
            // Package 2 holds only 20 lb of L1, so Net Weight is that weight rather than the 50 lb
            // bag, and purity 98 is not weighted.
            Assert.Equal(new object[] { "Kind", "Avena", "Variety", "Common", "Lot", "L1", "Net Weight", 20.0, "Pure Seed", 98.0, "Germination", 90.0 },
                new[] { "A1", "B1", "C1", "D1", "A2", "B2", "C2", "D2", "A3", "B3", "C3", "D3" }.Select(address => tag.Cells[address].Value));
            // The rest of L1's test follows: other crop, hard seed, weeds, total viable, inert,
            // test date, noxious and origin, then the company name.
            Assert.Equal(new object[] { 0.5, 2.0, 0.2, 93.0, 1.3, "1/2/2024", "None found", "MT", "Drava Seed" },
                new[] { "B4", "D4", "B5", "D5", "B6", "D6", "B7", "D7", "A8" }.Select(address => tag.Cells[address].Value));

            // A bag weight of zero does not change a single item's net weight, which stays 20.
            Assert.True(new TagExporter().ExportTags(1, 2, 0, "Zero2.xlsx"));
            Assert.Equal(20.0, Open("Zero2.xlsx").Cells["D2"].Value);
        }

        [Fact]
        public void T168SheetForEveryPackageOrOneWithTheTemplateLimit()
        {
            SeedOrders();
            // Package 0 means every package of the order. With the T168 flag no output name is
            // needed, and each sheet goes to T168_order_package.xlsx.
            Assert.True(new TagExporter().ExportTags(1, 0, 50, "", true));

            ExcelWorksheet sheet = Open("T168_1_1.xlsx");
            // B5 is the order's Area, 2, which divides the per-area columns below. D3 joins order
            // number 501 and package 1.
            Assert.Equal(new object[] { "North Mix", "North Mix-1", "501 - 1", 2.0 }, new[] { "B1", "D1", "D3", "B5" }.Select(address => sheet.Cells[address].Value));
            Assert.Equal("Drava Seed of 1 Mill Rd Suite 2 Fenton, MT 59000", sheet.Cells["D5"].Value);
            Assert.Equal(new object[] { "Avena Common", "L1", 80.0 }, Row(sheet, 7).Take(3));
            // PLS pounds for L1 are 80 × 0.88 = 70.4, and per area 70.4 / 2 = 35.2.
            Assert.Equal(new[] { 70.4, 35.2 }, new[] { "D7", "E7" }.Select(address => Math.Round((double)sheet.Cells[address].Value, 3)));
            // The totals are 80 + 50 = 130 bulk lb, 70.4 + 50 × 0.8 = 110.4 PLS lb, and 110.4 / 2
            // = 55.2 per area.
            Assert.Equal(new[] { 130, 110.4, 55.2 }, new[] { "C9", "D9", "E9" }.Select(address => Math.Round((double)sheet.Cells[address].Value, 3)));
            // B10 is bulk per area, 130 / 2 = 65, and D10 is the package's overall PLS, 110.4 /
            // 130 ≈ 0.849.
            Assert.Equal(65, (double)sheet.Cells["B10"].Value, 3);
            Assert.Equal(110.4 / 130, (double)sheet.Cells["D10"].Value, 3);
            Assert.Equal(new object[] { "North Mix-2", 20.0 }, new[] { "D1", "C7" }.Select(address => Open("T168_1_2.xlsx").Cells[address].Value));
            // Order 4 has packages 3 and 1 only, so no file is written for the missing number 2.
            Assert.True(new TagExporter().ExportTags(4, 0, 50, "", true));
            Assert.Equal(new[] { true, false, true }, new[] { 1, 2, 3 }.Select(package => File.Exists(Path.Combine(Desktop, "T168_4_" + package + ".xlsx"))));

            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
            {
                // Five items exceed the template's four rows. A warning is shown, the call still
                // returns true, and the sheet holds the first four items, Kind 1 to Kind 4 in rows
                // 7 to 10.
                Assert.True(new TagExporter().ExportTags(2, 1, 50, "", true));
                Assert.Equal(new[] { "There are too many OrderItems (5) for the limit on the current template (4)" }, dialogs.Seen);
            }
            Assert.Equal(new object[] { "Kind 1", "Kind 4" }, new[] { "A7", "A10" }.Select(address => Open("T168_2_1.xlsx").Cells[address].Value));
        }

        [Fact]
        public void OrderWithOnePackageNumberedTwoIsReadAsThatPackage()
        {
            SeedOrders();
            TagExporter exporter = new TagExporter();
            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
            {
                // Only order 2's five items go over the template limit; order 3 is counted afresh.
                Assert.True(exporter.ExportTags(2, 1, 50, "Five.xlsx"));
                // Order 3 has one package, numbered 2. Asking for package 1 still finds it and
                // writes its two items on a blended tag.
                Assert.True(exporter.ExportTags(3, 1, 50, "Hay.xlsx"));
                Assert.True(exporter.ExportTags(3, 0, 50, "", true));
                Assert.Single(dialogs.Seen);
            }
            ExcelWorksheet tag = Open("Hay.xlsx");
            // The L2 item's null description falls back to species and variety, Secale Elbon, and
            // Other Crop follows right after the two item rows.
            Assert.Equal(new object[] { "Secale Elbon", "Oat hay", "Other Crop" }, new[] { "A5", "A6", "A7" }.Select(address => tag.Cells[address].Value));
            Assert.Equal(new object[] { "Secale Elbon", "Oat hay" }, new[] { "A7", "A8" }.Select(address => Open("T168_3_2.xlsx").Cells[address].Value));
        }

        [Fact]
        public void NoOrderOrNoOutputNameWritesNothing()
        {
            SeedOrders();
            // Order 0 finds no order, and an empty output name without the T168 flag is refused.
            // Both calls return false and write nothing.
            Assert.False(new TagExporter().ExportTags(0, 1, 50, "None.xlsx"));
            Assert.False(new TagExporter().ExportTags(1, 1, 50, ""));
            Assert.False(File.Exists(Path.Combine(Desktop, "None.xlsx")));
        }
    }
}
