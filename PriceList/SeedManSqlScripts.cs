/*
 * Holds two T-SQL scripts that rebuild InventoryExportView; the drop script must run first,
 * because CREATE VIEW fails if the view already exists.
 */
namespace PriceList
{
    public class SeedManSqlScripts
    {
        /// <summary>
        /// Drops the view only when sysobjects lists it as a view, so it does nothing when there is
        /// no view.
        /// </summary>
        public static string DeleteExistingInventoryView =
            @"if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[InventoryExportView]') and OBJECTPROPERTY(id, N'IsView') = 1)
		drop view [dbo].[InventoryExportView]";

        /// <summary>
        /// The inner joins keep only inventory rows with both a matching variety and a matching
        /// test, and rows with a null variety name are left out.
        /// </summary>
        public static string CreateInventoryView =
            @"CREATE VIEW dbo.InventoryExportView
AS
SELECT     dbo.Inventory.LotNumber, dbo.Varieties.Name AS Variety, dbo.Inventory.QuantityOnHand, dbo.Inventory.Cost, dbo.Inventory.Notes, 
                      dbo.Varieties.MarketPrice, dbo.Varieties.CompetitivePrice, dbo.Varieties.Species, dbo.Tests.TestDate, dbo.Tests.Purity, dbo.Tests.Inert, dbo.Tests.OtherCrop, dbo.Tests.Weeds, 
                      dbo.Tests.Germination, dbo.Tests.HardSeed, dbo.Tests.Tz, dbo.Tests.TotalViable, dbo.Tests.Noxious, dbo.Tests.Dormant, dbo.Tests.Restrictions, 
                      dbo.Tests.Notes AS TestNotes, dbo.Tests.PLS, dbo.Tests.OverridePLS
FROM         dbo.Inventory INNER JOIN
                      dbo.Varieties ON dbo.Inventory.VarietyID = dbo.Varieties.VarietyID INNER JOIN
                      dbo.Tests ON dbo.Inventory.TestID = dbo.Tests.TestID
WHERE     (NOT (dbo.Varieties.Name IS NULL))";
    }
}
