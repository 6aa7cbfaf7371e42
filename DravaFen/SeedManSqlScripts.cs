/*
 * Holds the two T-SQL scripts that the inventory export runs in order: the first drops
 * InventoryExportView if sysobjects lists it as a view, and the second creates it again.
 */
using System.Linq;

namespace DravaFen
{
    public class SeedManSqlScripts
    {
        public SeedManSqlScripts() { }

        public static string DeleteExistingInventoryView = @"if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[InventoryExportView]') and OBJECTPROPERTY(id, N'IsView') = 1)
		drop view [dbo].[InventoryExportView]";

        /// <summary>
        /// The inner joins leave out lots that lack a matching variety or test row, and the WHERE
        /// clause leaves out varieties with no name. Every output column name matches a header the
        /// importer handles, and with no InventoryID column such a file is matched by LotNumber
        /// alone.
        /// </summary>
        public static string CreateInventoryView = @"CREATE VIEW dbo.InventoryExportView
AS
SELECT     dbo.Inventory.LotNumber, dbo.Inventory.WarehouseLocation, dbo.Varieties.Name AS Variety, dbo.Inventory.QuantityOnHand, dbo.Inventory.Cost, dbo.Inventory.Notes, dbo.Inventory.Origin, dbo.Inventory.ReceivedDate,
                      dbo.Varieties.MarketPrice, dbo.Varieties.CompetitivePrice, dbo.Varieties.Species, dbo.Tests.TestDate, dbo.Tests.Purity, dbo.Tests.Inert, dbo.Tests.OtherCrop, dbo.Tests.Weeds, 
                      dbo.Tests.Germination, dbo.Tests.HardSeed, dbo.Tests.Tz, dbo.Tests.TotalViable, dbo.Tests.Noxious, dbo.Tests.Dormant, dbo.Tests.Restrictions, 
                      dbo.Tests.Notes AS TestNotes, dbo.Tests.PLS, dbo.Tests.OverridePLS
FROM         dbo.Inventory INNER JOIN
                      dbo.Varieties ON dbo.Inventory.VarietyID = dbo.Varieties.VarietyID INNER JOIN
                      dbo.Tests ON dbo.Inventory.TestID = dbo.Tests.TestID
WHERE     (NOT (dbo.Varieties.Name IS NULL))";
    }
}
