/*
 * Fills Excel seed-tag templates for one package of an order and saves each filled copy as a new
 * workbook. GetOrderInformation loads the order through the LINQ data context and stores package
 * totals, blended test values and the seller's return address in fields. The exporters read those
 * fields, so it must run before any of them fill a sheet. Placeholder cells of the form "<<Name>>"
 * are then swapped for values, and leftover placeholders are blanked. OutputTagFile saves the
 * result and opens it in Excel or reports where it was saved. ExportTags chooses the tag type: one
 * T168 sheet per package, a blended bag tag when a package holds several items, or an individual
 * tag otherwise. A second "_EX" tag is added for a partial last bag.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DravaFen
{
    internal class TagExporter
    {
        private int OrderId;
        private double BagWeight;
        private int ItemCount;
        /// <summary>
        /// DBOrderID and DBSelectedPackage form the cache key GetOrderInformation checks. Both are
        /// zeroed before a reload, so a failed or thrown load never leaves a stale key behind.
        /// </summary>
        private int DBOrderID;
        private int DBSelectedPackage;
        /// <summary>
        /// Sum of positive BulkPounds: over the whole order when it has one package, over the
        /// selected package otherwise.
        /// </summary>
        private double TotalBulkPounds;
        /// <summary>
        /// Weight of the partial last bag (total bulk modulo bag weight). It is zero when the bulk
        /// divides evenly or is under one bag.
        /// </summary>
        private double ExtraBagWeight;
        private double OtherCrop;
        private double WeedSeed;
        private double InertMatter;
        private int NoxiousCount;
        /// <summary>
        /// Not a distinct-package count. It grows only when a new minimum or maximum package number
        /// appears, so only its 0, 1 and more-than-1 cases mean anything.
        /// </summary>
        private int PackageCount;
        private int MaxPackage;
        private int MinPackage;
        /// <summary>
        /// ItemsInPackage counts the selected package's items. ItemCount counts every item when the
        /// order has one package and the package's items otherwise; ExportOrderItemBagTag lowers it
        /// to the template's slot count.
        /// </summary>
        private int ItemsInPackage;
        private int SelectedPackage;

        string TemplatePath = "";
        string TemplateFileName = "";
        string OutputFileName = "";
        /// <summary>
        /// Read from Settings once, when the exporter is constructed.
        /// </summary>
        bool LaunchExcel = Settings.LaunchExcel;
        private string ExtraTagFileName = "";
        private string BlendName = "";
        private string Noxious = "";
        private string Origin = "";
        private string ItemNoxious = "";
        CalreTraDataClassesDataContext dataContext;
        Order order;
        private string databaseConnectionString = "";
        int SellerCompanyID = 1;
        Company seller;
        /// <summary>
        /// One-line form of the seller address, used only by the T168
        /// &lt;&lt;FullReturnAddress&gt;&gt; field. The separate parts below feed
        /// InsertReturnAddress.
        /// </summary>
        private string ReturnAddress = "";
        private string SellerName = "";
        private string ReturnAddress1 = "";
        private string ReturnAddress2 = "";
        private string ReturnAddressCity = "";
        private string SellerWebSite = "";
        private string SellerPhone = "";

        public TagExporter()
        {
        }

        /// <summary>
        /// Entry point. A bag weight of zero or less falls back to 50 lb. That bag weight, not the
        /// BagWeight field adjusted below, is what goes on to the per-tag exporters.
        /// </summary>
        public bool ExportTags(int orderID, int packageNumber, double bagWeight = 50, string outputFileName = "", bool T168 = false)
        {
            ExtraBagWeight = 0;
            // The parameter itself is reassigned on fallback, so a non-positive request is passed
            // on as 50.
            if (bagWeight > 0)
                BagWeight = bagWeight;
            else
                BagWeight = bagWeight = 50;

            if (!GetOrderInformation(orderID, packageNumber))
            {
                return false;
            }
            // Non-T168 tags need an explicit file name. T168 builds its own name per package.
            if (outputFileName.Length > 0)
                OutputFileName = outputFileName;
            else if (!T168)
            {
                return false;
            }

            if (Settings.CurrentOutputFolder.Length == 0)
                Settings.CurrentOutputFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            // Package number 0 means every package. Each package number in the order gets its own
            // sheet, and the first failure stops the loop.
            if (T168)
            {
                if (packageNumber == 0)
                {
                    foreach (int i in order.OrderItems.Select(item => item.PackageNumber).Distinct())
                    {
                        if (!ExportT168(orderID, i, ""))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                    return ExportT168(orderID, packageNumber, "");
            }


            // Example: 120 lb total with 50 lb bags leaves 120 % 50 = 20, so a second 20 lb tag is
            // written to "<name>_EX.xlsx". 30 lb total instead lowers BagWeight to 30 and needs no
            // extra tag.
            if (TotalBulkPounds > 0)
            {
                if (TotalBulkPounds < BagWeight)
                    BagWeight = TotalBulkPounds;
                else if (TotalBulkPounds % BagWeight > 0)
                {
                    ExtraBagWeight = TotalBulkPounds % BagWeight;
                    ExtraTagFileName = OutputFileName;

                    // Only a ".xlsx" name gains the "_EX" suffix. With any other extension the
                    // extra tag keeps the main file name.
                    ExtraTagFileName = ExtraTagFileName.Replace(".xlsx", "_EX.xlsx");
                }
            }
            // Packages with more than one item get the blended tag. A single item gets the
            // individual tag with its own test values.
            if (ItemsInPackage > 1)
            {
                if (!ExportOrderItemBagTag(orderID, packageNumber, bagWeight, outputFileName))
                    return false;
                if (ExtraBagWeight > 0 && !ExportOrderItemBagTag(orderID, packageNumber, ExtraBagWeight, ExtraTagFileName))
                    return false;
            }
            else
            {
                if (!ExportIndividualOrderItemTag(OrderId, packageNumber, bagWeight, outputFileName))
                    return false;
                if (ExtraBagWeight > 0 && !ExportIndividualOrderItemTag(OrderId, packageNumber, ExtraBagWeight, ExtraTagFileName))
                    return false;
            }

            return true;
        }

        public bool ExportT168(int orderID, int packageNumber, string outputFileName)
        {
            OrderId = orderID;
            SelectedPackage = packageNumber;

            // Package 0 is read as package 1 when items are picked. The default file name still
            // uses the number as passed.
            if (SelectedPackage == 0)
                SelectedPackage = 1;

            TemplatePath = Settings.TemplateFolder;

            // Passing packageNumber, not the adjusted SelectedPackage, means a 0 request misses
            // the cache and is reloaded as package 1.
            if (!GetOrderInformation(orderID, packageNumber))
            {
                return false;
            }
            if (outputFileName.Length > 0)
                OutputFileName = outputFileName;
            else
                OutputFileName = Settings.CurrentOutputFolder + "\\T168_" + orderID.ToString() + "_" + packageNumber.ToString() + ".xlsx";

            TemplateFileName = Settings.GetTemplateFileName("T168");

            using (ExcelPackage package = new ExcelPackage(new FileInfo(TemplateFileName)))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];

                float bulkPounds = 0;
                float pls = 0;
                float bulkPLS = 0;
                float pla = 0;
                float totalBulk = 0;
                float totalPla = 0;
                float totalPls = 0;
                float totalArea = 0;
                int Row = 0;

                int maxFieldCount;
                // When the loaded package had no items, every order item counts toward the
                // template limit and the row trimming below.
                if (ItemsInPackage == 0)
                    ItemsInPackage = order.OrderItems.Count;

                // Counts every cell containing "<<Species", so each numbered species slot on the
                // template counts once. That count is the template's capacity.
                maxFieldCount = GetFieldCount("<<Species", sheet);
                // -1 when the template has no <<Species1>> cell. The Row > 0 check below then
                // skips row deletion.
                Row = GetFirstRowContaining("<<Species1>>", sheet);
                if (ItemsInPackage > maxFieldCount)
                {
                    MessageBox.Show("There are too many OrderItems (" + ItemsInPackage.ToString() + ") for the limit on the current template (" + maxFieldCount.ToString() + ")", "Template Limit", MessageBoxButtons.OK);
                    ItemsInPackage = maxFieldCount;
                }
                int counter = 0;
                BlendName = "";

                ReplaceFieldWithString("<<MixName>>", order.ProjectName, sheet);
                ReplaceFieldWithString("<<LotNumber>>", order.ProjectNumber, sheet);
                ReplaceFieldWithString("<<PackagedFor>>", order.Customer.Company, sheet);
                // Acreage is floored at 0.1, which keeps the per-acre division below from dividing
                // by zero.
                totalArea = (float)order.Area;
                if (totalArea < .1)
                    totalArea = 0.1f;
                ReplaceFieldWithDouble("<<Acres>>", totalArea, sheet);
                ReplaceFieldWithString("<<FullReturnAddress>>", ReturnAddress, sheet);
                int itemCounter = 0;
                foreach (OrderItem item in order.OrderItems)
                {
                    // Items are limited by ItemCount, not by the clamped ItemsInPackage, and only
                    // the selected package's items fill slots.
                    if (itemCounter < ItemCount && SelectedPackage == item.PackageNumber)
                    {
                        bulkPounds = (float)item.BulkPounds;
                        pls = (float)item.PLS;
                        if (pls > 0)
                        {
                            // Pure live seed per acre. Example: 10 lb bulk at PLS 0.8 over 2 acres
                            // gives bulkPLS 8 and PLA 4.
                            pla = bulkPounds * pls / totalArea;
                        }
                        else
                        {
                            pla = 0;
                        }
                        bulkPLS = bulkPounds * pls;
                        string lotNr = item.Inventory.LotNumber;
                        totalBulk = totalBulk + bulkPounds;
                        totalPls = totalPls + bulkPLS;
                        totalPla = totalPla + pla;
                        counter++;
                        itemCounter++;
                        string species = item.Description;
                        // Descriptions of three or more characters are used as is, and so are
                        // those of one or two. Only a null or empty one falls back to "Species
                        // Variety". When both parts are empty that is a single space, so the
                        // variety name is tried next, then "Variety <id>".
                        if (species == null || species.Length < 3)
                        {
                            if (species == null || species.Length < 1)
                            {
                                species = item.Inventory.Variety.Species + " " + item.Inventory.Variety.Variety1;
                                if (species.Length < 2)
                                {
                                    species = item.Inventory.Variety.Name;
                                    if (species.Length < 2)
                                    {
                                        species = "Variety " + item.Inventory.VarietyID.ToString();
                                    }
                                }
                            }
                        }

                        // Slot numbers run 1, 2, 3… in the order items are met, matching the
                        // numbered placeholders on the template.
                        ReplaceFieldWithString("<<Species" + counter.ToString() + ">>", species, sheet);
                        ReplaceFieldWithDouble("<<BulkLbs" + counter.ToString() + ">>", bulkPounds, sheet);
                        ReplaceFieldWithDouble("<<PLSLbs" + counter.ToString() + ">>", bulkPLS, sheet);
                        ReplaceFieldWithDouble("<<PLA" + counter.ToString() + ">>", pla, sheet);
                        ReplaceFieldWithString("<<LotNr" + counter.ToString() + ">>", lotNr, sheet);
                    }
                    // Within the selected package, an item's own blend name wins, and the last one
                    // seen overrides earlier ones. Otherwise the package's first item supplies
                    // "<project>-<package>", and the project name is the last resort.
                    if (SelectedPackage == item.PackageNumber && item.BlendName != null && item.BlendName.Length > 0)
                        BlendName = item.BlendName;
                    else if (BlendName.Length == 0 && SelectedPackage == item.PackageNumber && item.PackageNumber > 0)
                        BlendName = order.ProjectName + "-" + item.PackageNumber.ToString();
                }
                if (BlendName.Length == 0 && order.ProjectName != null && order.ProjectName.Length > 0)
                    BlendName = order.ProjectName;

                ReplaceFieldWithString("<<MixName>>", BlendName, sheet);
                ReplaceFieldWithString("<<BlendName>>", BlendName, sheet);
                ReplaceFieldWithString("<<ProjectNumber>>", order.ProjectNumber, sheet);
                ReplaceFieldWithString("<<ProjectName>>", order.ProjectName, sheet);
                ReplaceFieldWithString("<<BlendName>>", order.ProjectName, sheet);
                ReplaceFieldWithString("<<OrderNumber>>", order.OrderNumber.ToString() + " - " + packageNumber.ToString(), sheet);
                ReplaceFieldWithString("<<ProjectLocation>>", order.ProjectName, sheet);

                // Calculate the totals
                totalBulk = (float)Math.Round(totalBulk, 2);
                totalPls = (float)Math.Round(totalPls, 2);
                totalPla = (float)Math.Round(totalPla, 2);

                ReplaceFieldWithDouble("<<TotPLSLbs>>", totalPls, sheet);
                ReplaceFieldWithDouble("<<BulkRate>>", totalArea > 0 ? totalBulk / totalArea : totalBulk, sheet);
                ReplaceFieldWithDouble("<<OrderQty>>", totalBulk, sheet);
                ReplaceFieldWithDouble("<<TotalPLA>>", totalPla, sheet);
                // Mix PLS is the ratio of total PLS pounds to total bulk pounds.
                ReplaceFieldWithDouble("<<PLSofMix>>", totalPls / totalBulk, sheet);
                // Delete Extra Rows
                if (maxFieldCount > ItemsInPackage && Row > 0)
                {
                    sheet.DeleteRow(Row + ItemsInPackage, maxFieldCount - ItemsInPackage
                        , true);
                }
            // Any cell still holding "<<" is blanked, so unused or unmatched placeholders print
            // empty.
            ReplaceFieldContaining("<<", "", sheet);
                OutputTagFile(OutputFileName, LaunchExcel, package);
            }

            return true;
        }

        /// <summary>
        /// Builds the blended bag tag for one package. A weight equal to the ExtraBagWeight that
        /// ExportTags works out marks the partial bag, which is labelled with that weight and saved
        /// under ExtraTagFileName.
        /// </summary>
        public bool ExportOrderItemBagTag(int orderID, int packageNumber, double bagWeight = 50, string outputFileName = "")
        {
            OrderId = orderID;
            SelectedPackage = packageNumber;
            BagWeight = bagWeight;

            TemplatePath = Settings.TemplateFolder;

            // An explicit file name is required. It also becomes the extra-tag name when
            // ExportTags has not set one.
            if (outputFileName.Length > 0)
            {
                OutputFileName = outputFileName;

                if (ExtraTagFileName.Length == 0)
                    ExtraTagFileName = outputFileName;
            }
            else
            {
                return false;
            }

            // Usually a cache hit after ExportTags. The cached totals and test values feed the
            // fields below.
            if (!GetOrderInformation(orderID, packageNumber))
            {
                return false;
            }

            if (TotalBulkPounds > 0)
            {
                // A package lighter than one bag is printed at its real total weight.
                if (TotalBulkPounds < BagWeight)
                    BagWeight = TotalBulkPounds;
            }

            // An empty name selects the default blended-bag template.
            TemplateFileName = Settings.GetTemplateFileName("");

            using (ExcelPackage package = new ExcelPackage(new FileInfo(TemplateFileName)))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                int maxFieldCount = GetFieldCount("<<Species", sheet);
                if (ItemCount > maxFieldCount)
                {
                    MessageBox.Show("There are too many OrderItems (" + ItemCount.ToString() + ") for the limit on the current template (" + maxFieldCount.ToString() + ")", "Template Limit", MessageBoxButtons.OK);
                    ItemCount = maxFieldCount;
                }
                // Surplus species rows are trimmed before filling, using the same one-row-per-slot
                // layout as the T168 sheet.
                if (maxFieldCount > ItemCount)
                {
                    int row = GetFirstRowContaining("<<Species1>>", sheet);
                    sheet.DeleteRow(row + ItemCount, maxFieldCount - ItemCount
                        , true);
                }

                int counter = 0;
                BlendName = "";

                ReplaceFieldWithString("<<MixName>>", order.ProjectName, sheet);
                ReplaceFieldWithString("<<LotNumber>>", order.ProjectNumber, sheet);
                ReplaceFieldWithString("<<PackagedFor>>", order.Customer.Company, sheet);
                InsertReturnAddress(sheet);

                int itemCounter = 0;
                foreach (OrderItem item in order.OrderItems)
                {
                    if (itemCounter < ItemCount && SelectedPackage == item.PackageNumber)
                    {
                        // Each test value read below must be present; .Value on an empty nullable
                        // throws InvalidOperationException.
                        Test test = item.Inventory.Test;
                        counter++;
                        itemCounter++;

                        string species = item.Description;
                        if (species == null || species.Length < 3)
                        {
                            if (species == null || species.Length < 1)
                            {
                                species = item.Inventory.Variety.Species + " " + item.Inventory.Variety.Variety1;
                                if (species.Length < 2)
                                {
                                    species = item.Inventory.Variety.Name;
                                    if (species.Length < 2)
                                    {
                                        species = "Variety " + item.Inventory.VarietyID.ToString();
                                    }
                                }
                            }
                        }

                        ReplaceFieldWithString("<<Species" + counter.ToString() + ">>", species, sheet);

                        ReplaceFieldWithString("<<TestDate" + counter.ToString() + ">>", test.TestDate.Value.ToString("d"), sheet);
                        // Purity is weighted by the item's share of the package bulk. Example: 90%
                        // purity on 30 of 120 lb prints 22.5.
                        double percentOfLot = (double)test.Purity.Value * ((double)item.BulkPounds / TotalBulkPounds);

                        ReplaceFieldWithDouble("<<Purity" + counter.ToString() + ">>", percentOfLot, sheet);
                        ReplaceFieldWithDouble("<<Germination" + counter.ToString() + ">>", (double)test.Germination.Value, sheet);
                        ReplaceFieldWithDouble("<<Hard" + counter.ToString() + ">>", (double)test.HardSeed.Value, sheet);
                        ReplaceFieldWithDouble("<<Dormant" + counter.ToString() + ">>", (double)test.Dormant.Value, sheet);
                        ReplaceFieldWithDouble("<<Total" + counter.ToString() + ">>", (double)test.TotalViable.Value, sheet);
                        ReplaceFieldWithString("<<Origin" + counter.ToString() + ">>", item.Inventory.Origin, sheet);
                    }

                    // Any item with a blend name sets BlendName, whatever its package, and the
                    // last one wins. Otherwise the first item with a positive package number
                    // supplies "<project>-<package>".
                    if (item.BlendName != null && item.BlendName.Length > 0)
                        BlendName = item.BlendName;
                    else if (BlendName.Length == 0 && item.PackageNumber > 0)
                        BlendName = order.ProjectName + "-" + item.PackageNumber.ToString();
                }
                if (BlendName.Length == 0 && order.ProjectName != null && order.ProjectName.Length > 0)
                    BlendName = order.ProjectName;

                ReplaceFieldWithString("<<MixName>>", BlendName, sheet);
                // These values come from the weighted sums GetOrderInformation computed, not from
                // one item's test.
                ReplaceFieldWithString("<<Noxious>>", Noxious, sheet);
                ReplaceFieldWithString("<<Origin>>", Origin, sheet);
                ReplaceFieldWithDouble("<<OtherCrop>>", OtherCrop, sheet);
                ReplaceFieldWithDouble("<<Weed>>", WeedSeed, sheet);
                ReplaceFieldWithDouble("<<Inert>>", InertMatter, sheet);

                // The partial-bag weight is printed as given. Otherwise the package weight, capped
                // at the total bulk, is printed.
                if (bagWeight > 0 && bagWeight == ExtraBagWeight)
                {
                    ReplaceFieldWithDouble("<<Weight>>", bagWeight, sheet);
                }
                else
                    ReplaceFieldWithDouble("<<Weight>>", BagWeight, sheet);

                ReplaceFieldContaining("<<", "", sheet);

                if (bagWeight > 0 && bagWeight == ExtraBagWeight)
                {
                    OutputTagFile(ExtraTagFileName, LaunchExcel, package);
                }
                else
                    OutputTagFile(OutputFileName, LaunchExcel, package);
            }
            return true;
        }

        bool ExportIndividualOrderItemTag(int orderId = 0, int selectedPackage = 1, double BagWeight = 50, string outputFileName="")
        {
            if (outputFileName.Length == 0)
                return false;

            // Works from a new data context and the order's stored BagWeight, not from the cached
            // fields. Items are matched against the SelectedPackage field set by an earlier
            // GetOrderInformation call.
            string Template = Settings.GetTemplateFileName("Individual");
            FileInfo TemplateFile = new FileInfo(Template);
            if (!TemplateFile.Exists)
            {
                MessageBox.Show("Template file not found: " + Template);
                return false;
            }

            CalreTraDataClassesDataContext dcCalreTra = new CalreTraDataClassesDataContext(Settings.ConnectionString);
            double bagWeight = 50;
            double bulkPounds = 0;
            double lastWeight = 0;
            int itemCount = 0;
            Inventory specificInventory = null;
            Test specificTest = null;

            if (orderId > 0)
            {
                // First throws when no order has this ID.
                Order curOrder = dcCalreTra.Orders.Where(o => o.OrderID == orderId).First();
                bagWeight = (double)curOrder.BagWeight;
                foreach (OrderItem orderItem in curOrder.OrderItems)
                {
                    if (SelectedPackage == orderItem.PackageNumber)
                    {
                        bulkPounds = (double)orderItem.BulkPounds;

                        // Per item: bulk under one bag prints the bulk itself. Otherwise the
                        // remainder is kept. Example: stored bag 50, item 120 lb gives lastWeight
                        // 20. A call with BagWeight 20 then prints 20, and a call with 50 prints
                        // 50.
                        if (bulkPounds > 0)
                        {
                            if (bulkPounds < bagWeight)
                                bagWeight = bulkPounds;
                            else if (bulkPounds % bagWeight > 0)
                                lastWeight = bulkPounds % bagWeight;
                        }
                        // The remainder is printed only when the requested weight equals the
                        // remainder worked out here from the order's stored bag weight.
                        if (BagWeight == lastWeight)
                            bagWeight = lastWeight;
                        itemCount++;
                        // With several matching items the last one's inventory and test supply the
                        // tag.
                        specificInventory = orderItem.Inventory;
                        specificTest = orderItem.Test;
                    }
                }
            }
            else
            {
                return false;
            }

            // No matching item, or an item without a test, produces no tag.
            if(specificInventory == null || specificTest == null)
            {
                return false;
            }

            using (ExcelPackage package = new ExcelPackage(TemplateFile))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                ReplaceFieldWithDouble("<<Weight>>", bagWeight, sheet);
                ReplaceFieldWithString("<<LotNumber>>", specificInventory.LotNumber, sheet);
                ReplaceFieldWithString("<<Species>>", specificInventory.Variety.Species, sheet);
                ReplaceFieldWithString("<<Variety>>", specificInventory.Variety.Variety1, sheet);
                if (specificTest != null)
                {
                    ReplaceFieldWithDouble("<<PureSeed>>", (double)specificTest.Purity.Value, sheet);
                    ReplaceFieldWithString("<<TestDate>>", specificTest.TestDate.Value.ToString("d"), sheet);
                    ReplaceFieldWithDouble("<<OtherCrop>>", (double)specificTest.OtherCrop.Value, sheet);
                    ReplaceFieldWithDouble("<<Germination>>", (double)specificTest.Germination.Value, sheet);
                    ReplaceFieldWithDouble("<<Weed>>", (double)specificTest.Weeds.Value, sheet);
                    ReplaceFieldWithDouble("<<HardSeed>>", (double)specificTest.HardSeed.Value, sheet);
                    ReplaceFieldWithDouble("<<Inert>>", (double)specificTest.Inert.Value, sheet);
                    ReplaceFieldWithDouble("<<TotalViable>>", (double)specificTest.TotalViable.Value, sheet);
                    ReplaceFieldWithString("<<Noxious>>", specificTest.Noxious, sheet);
                    ReplaceFieldWithString("<<Origin>>", specificInventory.Origin, sheet);
                }

                InsertReturnAddress(sheet);
                ReplaceFieldContaining("<<", "", sheet);
                // The save result is returned, so a locked output file or a failed Excel launch
                // reports false.
                return OutputTagFile(outputFileName, Settings.LaunchExcel, package);
            }
        }
        /// <summary>
        /// Fills the six address placeholders from the seller fields GetReturnAddress stored. They
        /// stay empty strings until it has run.
        /// </summary>
        bool InsertReturnAddress(ExcelWorksheet sheet = null)
        {
            if (sheet == null)
                return false;
            ReplaceFieldWithString("<<ReturnAddressName>>", SellerName, sheet);
            ReplaceFieldWithString("<<ReturnAddress1>>", ReturnAddress1, sheet);
            ReplaceFieldWithString("<<ReturnAddress2>>", ReturnAddress2, sheet);
            ReplaceFieldWithString("<<ReturnAddressCity>>", ReturnAddressCity, sheet);
            ReplaceFieldWithString("<<Phone>>", SellerPhone, sheet);
            ReplaceFieldWithString("<<Website>>", SellerWebSite, sheet);
            return true;
        }
        bool OutputTagFile(string FileName, bool LaunchExcel, ExcelPackage package)
        {
            string OutputPath = FileName;
            // A bare file name such as "tag.xlsx" has an empty directory part and is placed in the
            // current output folder, which defaults to the desktop.
            if (Path.GetDirectoryName(OutputPath).Length == 0)
            {
                if (Settings.CurrentOutputFolder.Length == 0)
                    Settings.CurrentOutputFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                OutputPath = Settings.CurrentOutputFolder + "\\" + OutputPath;
            }
            FileInfo OutputFile = new FileInfo(OutputPath);
            // The existing file is deleted first so SaveAs writes a fresh one. If deletion fails,
            // as when the file is open in Excel, nothing is saved and false is returned.
            if (OutputFile.Exists)
            {
                try
                {
                    OutputFile.Delete();
                }
                catch (Exception)
                {
                    MessageBox.Show("Error replacing file. Please ensure the file is not open in Excel");
                    return false;
                }
            }

            package.SaveAs(OutputFile);

            if (LaunchExcel)
            {
                // The path is quoted so a folder name with spaces reaches Excel as one argument.
                string strFileName = "\"" + OutputFile.FullName + "\"";
                Process Launcher = new Process();
                Launcher.StartInfo = new ProcessStartInfo("excel.exe", strFileName);
                try
                {
                    Launcher.Start();
                }
                catch
                {
                    // The file is already saved at this point. Only opening it failed.
                    MessageBox.Show("Error opening file: " + OutputFile.FullName);
                    return false;
                }
            }
            else
            {
                MessageBox.Show("Saved File " + OutputFile.FullName);
            }
            return true;
        }

        /// <summary>
        /// Loads the order and computes the package totals and blended test values into fields.
        /// Order 0 is rejected. A repeat call with the same order and the same requested package,
        /// which SelectedPackage still names, returns the cached values without querying again.
        /// </summary>
        public bool GetOrderInformation(int _OrderID = 0, int _SelectedPackage = 0)
        {
            // Order 0 is rejected before any field changes.
            if (_OrderID == 0)
                return false;

            OrderId = _OrderID;
            // The cache hits only when the stored package equals both the requested package and
            // the current SelectedPackage.
            if (DBOrderID == _OrderID && DBSelectedPackage == _SelectedPackage && DBSelectedPackage == SelectedPackage)
                return true;

            // All derived fields are reset first, so values from an earlier order never mix into
            // this one.
            DBOrderID = 0;
            DBSelectedPackage = 0;
            ItemsInPackage = 0;
            ItemCount = 0;
            MinPackage = 0;
            MaxPackage = 0;
            PackageCount = 0;
            TotalBulkPounds = 0;
            NoxiousCount = 0;
            InertMatter = 0;
            BlendName = "";
            Noxious = "";
            OtherCrop = 0;
            WeedSeed = 0;
            Origin = "";
            ItemNoxious = "";
            if (_SelectedPackage > 0)
                SelectedPackage = _SelectedPackage;
            else
                SelectedPackage = 1;

            databaseConnectionString = Settings.ConnectionString;
            // A new data context is created on each reload, and the loaded order stays attached to
            // it for the exporters' lazy reads.
            dataContext = new CalreTraDataClassesDataContext(databaseConnectionString);

            // First throws when no order has this ID.
            order = dataContext.Orders.Where(o => o.OrderID == OrderId).First();
            ItemsInPackage = 0;
            int currentPackage = 0;

            foreach (OrderItem Item in order.OrderItems)
            {
                currentPackage = Item.PackageNumber;
                if (Item.PackageNumber == SelectedPackage)
                {
                    ItemsInPackage++;
                }

                // Example: package numbers 2, 1, 3 give PackageCount 3, while 1, 3, 2 give 2,
                // because 2 is neither a new minimum nor a new maximum.
                if (PackageCount == 0)
                {
                    MinPackage = currentPackage;
                    MaxPackage = currentPackage;
                    PackageCount = 1;
                }
                else if (currentPackage < MinPackage)
                {
                    MinPackage = currentPackage;
                    PackageCount++;

                }
                else if (currentPackage > MaxPackage)
                {
                    MaxPackage = currentPackage;
                    PackageCount++;
                }

                if (Item.BulkPounds > 0)
                    TotalBulkPounds = TotalBulkPounds + (double)Item.BulkPounds;
                ItemCount++;
            }
            // A single-package order is always read as its one package, whatever number was
            // requested. Its totals then cover the whole order.
            if (PackageCount == 1 && SelectedPackage != MinPackage)
            {
                SelectedPackage = MinPackage;
                ItemsInPackage = ItemCount;
            }
            // Reached only when the order has no items.
            if (PackageCount < 1)
            {
                return false;
            }
            // With several packages, the whole-order totals from the first pass are discarded and
            // recounted for the selected package alone.
            if (PackageCount > 1)
            {
                ItemCount = 0;
                TotalBulkPounds = 0;
                ItemsInPackage = 0;
                foreach (OrderItem Item in order.OrderItems)
                {
                    if (SelectedPackage == Item.PackageNumber)
                    {
                        if (Item.BulkPounds > 0)
                            TotalBulkPounds = TotalBulkPounds + (double)Item.BulkPounds;
                        ItemCount++;
                        ItemsInPackage++;
                    }
                }
            }

            foreach (OrderItem Item in order.OrderItems)
            {
                if (SelectedPackage == Item.PackageNumber)
                {
                    // Each item must have a Test row. Noxious keeps the last entry that differs,
                    // ignoring case, from the one before and is not "none found". Example:
                    // "Thistle", "thistle", "Dock" give "Dock" with NoxiousCount 2.
                    if (Item.Test.Noxious != null && Item.Test.Noxious.Length > 0)
                    {
                        ItemNoxious = Item.Test.Noxious.ToLower();
                        if (ItemNoxious.Equals("none found") == false && ItemNoxious.Equals(Noxious.ToLower()) == false)
                        {
                            Noxious = Item.Test.Noxious;
                            NoxiousCount++;
                        }
                    }
                    // Bulk-weighted average. Example: 30 lb at 2% and 90 lb at 1% in a 120 lb
                    // package give 0.5 + 0.75 = 1.25.
                    if (Item.Test.OtherCrop > 0 && Item.BulkPounds > 0 && TotalBulkPounds > 0)
                        OtherCrop = OtherCrop + (double)Item.Test.OtherCrop.Value * ((double)Item.BulkPounds / TotalBulkPounds);
                    if (Item.Test.Weeds > 0 && Item.BulkPounds > 0 && TotalBulkPounds > 0)
                        WeedSeed = WeedSeed + (double)Item.Test.Weeds.Value * ((double)Item.BulkPounds / TotalBulkPounds);
                    if (Item.Test.Inert > 0 && Item.BulkPounds > 0 && TotalBulkPounds > 0)
                        InertMatter = InertMatter + (double)Item.Test.Inert.Value * ((double)Item.BulkPounds / TotalBulkPounds);
                }
            }

            // Empty text fields become "None Found" so the tag never shows a blank there.
            if (Noxious.Length == 0)
                Noxious = "None Found";
            if (Origin.Length == 0)
                Origin = "None Found";

            DBOrderID = _OrderID;
            // The stored package is the one actually used, after the package-0 and single-package
            // remapping.
            DBSelectedPackage = SelectedPackage;
            // Shares the item count through the global Settings.
            Settings.ItemsInPackage = ItemsInPackage;
            GetReturnAddress(_OrderID, _SelectedPackage);
            return true;
        }

        public bool GetReturnAddress(int _OrderID = 0, int _SelectedPackage = 0)
        {
            databaseConnectionString = Settings.ConnectionString;
            dataContext = new CalreTraDataClassesDataContext(databaseConnectionString);
            // The first Company row supplies the return address, whichever order was requested.
            // First throws when the table is empty.
            seller = dataContext.Companies.First();
            if (seller != null)
            {
                ReturnAddress = seller.Name + " of " + seller.Address1 + " " + seller.Address2 + " " + seller.City + ", " + seller.State + " " + seller.Zip;

                SellerName = seller.Name;
                ReturnAddress1 = seller.Address1;
                ReturnAddress2 = seller.Address2;
                ReturnAddressCity = seller.City + ", " + seller.State + " " + seller.Zip;
                // When Web is null, the web site from an earlier call stays in place.
                if (seller.Web != null)
                    SellerWebSite = seller.Web;
                SellerPhone = seller.Phone;
            }
            return true;
        }

        bool ReplaceFieldWithDouble(string fieldName, double fieldValue, ExcelWorksheet sheet)
        {
            // Only cells whose whole text equals the placeholder are replaced, with a
            // case-sensitive match, in columns A to ZZ. The value is written as a number, not
            // text.
            foreach (var cell in sheet.Cells["A:ZZ"].Where((ExcelRangeBase cell) => cell.Value is string && (string)cell.Value == fieldName))
            {
                cell.Value = fieldValue;
            }
            return true;
        }
        
        bool ReplaceFieldContaining(string fieldName, string fieldValue, ExcelWorksheet sheet)
        {
            // Replaces every cell in A to ZZ whose text merely contains the fragment, including
            // cells that hold other text around it.
            foreach (var cell in sheet.Cells["A:ZZ"].Where((ExcelRangeBase cell) => cell.Value is string && ((string)cell.Value).Contains(fieldName)))
            {
                cell.Value = fieldValue;
            }
            return true;
        }
        
        bool ReplaceFieldWithString(string fieldName, string fieldValue, ExcelWorksheet sheet)
        {
            foreach (var cell in sheet.Cells["A:ZZ"].Where((ExcelRangeBase cell) => cell.Value is string && (string)cell.Value == fieldName))
            {
                cell.Value = fieldValue;
            }
            return true;
        }

        string GetFieldContaining(string fieldName, ExcelWorksheet sheet)
        {
            // Returns the matching cell addresses separated by spaces, then a count. Example: "B4
            // B5 count=2". It returns an empty string when nothing matches.
            IEnumerable<ExcelRangeBase> matchingCells = from cell in sheet.Cells["A:ZZ"]
                                                        where cell.Value is string && ((string)cell.Value).Contains(fieldName)
                                                        select cell;
            string retval = "";
            int retCount = 0;
            foreach (var cell in matchingCells)
            {
                retval += cell.Address + " ";
                retCount++;
            }
            if (retCount > 0)
                retval += "count=" + retCount.ToString();
            return retval;
        }

        int GetFieldCount(string fieldName, ExcelWorksheet sheet)
        {
            // Substring match, so "<<Species" counts "<<Species1>>" through "<<Species12>>", each
            // cell once.
            IEnumerable<ExcelRangeBase> matchingCells = from cell in sheet.Cells["A:ZZ"]
                                                        where cell.Value is string && ((string)cell.Value).Contains(fieldName)
                                                        select cell;
            int retCount = 0;
            foreach (var cell in matchingCells)
            {

                retCount++;
            }

            return retCount;
        }

        int GetFirstRowContaining(string fieldName, ExcelWorksheet sheet)
        {
            // Returns the row of the first match the range enumeration yields, or -1 when none.
            var firstCell = sheet.Cells["A:ZZ"].Where(cell => cell.Value is string && ((string)cell.Value).Contains(fieldName)).FirstOrDefault();

            return firstCell == null ? -1 : firstCell.Start.Row;
        }
    }
}
