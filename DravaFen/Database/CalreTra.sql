-- The CalreTra database: the tables of the entity classes in CalreTraDataClasses.designer.cs, with
-- the further columns that the SQL in Exporter.cs and SeedManSqlScripts.cs reads, and Species.
CREATE TABLE [dbo].[Species] (
    [SpeciesID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Common] nvarchar(100) NULL
);
CREATE TABLE [dbo].[Varieties] (
    [VarietyID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(100) NULL,
    [Variety] nvarchar(100) NULL,
    [Species] nvarchar(100) NULL,
    [SpeciesID] int NULL,
    [MarketPrice] decimal(18,2) NOT NULL,
    [NewCropPrice] decimal(18,2) NOT NULL,
    [CompetitivePrice] decimal(18,2) NOT NULL,
    [HomeOwnersPrice] decimal(18,2) NOT NULL,
    [PasturePrice] decimal(18,2) NOT NULL,
    [Notes] nvarchar(500) NULL
);
CREATE TABLE [dbo].[Tests] (
    [TestID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TestDate] datetime NULL,
    [Purity] decimal(18,2) NULL,
    [Inert] decimal(18,2) NULL,
    [OtherCrop] decimal(18,2) NULL,
    [Weeds] decimal(18,2) NULL,
    [Germination] decimal(18,2) NULL,
    [HardSeed] decimal(18,2) NULL,
    [Tz] decimal(18,2) NOT NULL,
    [TotalViable] decimal(18,2) NULL,
    [Noxious] nvarchar(100) NULL,
    [Dormant] decimal(18,2) NULL,
    [Restrictions] nvarchar(100) NULL,
    [Notes] nvarchar(500) NULL,
    [PLS] decimal(18,4) NOT NULL,
    [OverridePLS] bit NOT NULL
);
CREATE TABLE [dbo].[Inventory] (
    [InventoryID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LotNumber] nvarchar(50) NULL,
    [WarehouseLocation] nvarchar(50) NULL,
    [VarietyID] int NOT NULL,
    [TestID] int NOT NULL,
    [QuantityOnHand] decimal(18,2) NOT NULL,
    [Cost] decimal(18,2) NOT NULL,
    [Notes] nvarchar(500) NULL,
    [Origin] nvarchar(50) NULL,
    [ReceivedDate] datetime NOT NULL
);
CREATE TABLE [dbo].[Customers] (
    [CustomerID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Company] nvarchar(100) NULL
);
CREATE TABLE [dbo].[Companies] (
    [CompanyID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(100) NULL,
    [Address1] nvarchar(100) NULL,
    [Address2] nvarchar(100) NULL,
    [City] nvarchar(50) NULL,
    [State] nvarchar(50) NULL,
    [Zip] nvarchar(20) NULL,
    [Web] nvarchar(100) NULL,
    [Phone] nvarchar(50) NULL
);
CREATE TABLE [dbo].[Orders] (
    [OrderID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OrderNumber] int NOT NULL,
    [OrderDate] datetime NULL,
    [CustomerID] int NOT NULL,
    [ProjectName] nvarchar(100) NULL,
    [ProjectNumber] nvarchar(50) NULL,
    [Area] decimal(18,2) NOT NULL,
    [BagWeight] decimal(18,2) NOT NULL,
    [Processed] bit NOT NULL DEFAULT 0
);
CREATE TABLE [dbo].[OrderItems] (
    [OrderItemID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OrderID] int NOT NULL,
    [InventoryID] int NOT NULL,
    [TestID] int NOT NULL,
    [PackageNumber] int NOT NULL,
    [BulkPounds] decimal(18,2) NULL,
    [PLS] decimal(18,4) NOT NULL,
    [PLSPounds] decimal(18,2) NULL,
    [SubTotal] decimal(18,2) NULL,
    [Area] decimal(18,2) NOT NULL,
    [Description] nvarchar(100) NULL,
    [BlendName] nvarchar(100) NULL
);
CREATE TABLE [dbo].[QuoteAreaItems] (
    [QuoteAreaItemID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VarietyID] int NOT NULL
);
CREATE TABLE [dbo].[ShippingAddresses] (
    [ShippingAddressID] int IDENTITY(1,1) NOT NULL PRIMARY KEY
);
CREATE TABLE [dbo].[InventoryHistory] (
    [InventoryHistoryID] int IDENTITY(1,1) NOT NULL PRIMARY KEY
);
