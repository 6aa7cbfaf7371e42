using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DravaFen
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Orders")]
	public partial class Order
	{
		private int _OrderID;

		private int _OrderNumber;

		private string _ProjectName;

		private string _ProjectNumber;

		private decimal _Area;

		private decimal _BagWeight;

		private int _CustomerID;

		private EntityRef<Customer> _Customer;

		private EntitySet<OrderItem> _OrderItems;

		public Order()
		{
			this._OrderItems = new EntitySet<OrderItem>();
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int OrderID
		{
			get
			{
				return this._OrderID;
			}
			set
			{
				this._OrderID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderNumber", DbType="Int NOT NULL")]
		public int OrderNumber
		{
			get
			{
				return this._OrderNumber;
			}
			set
			{
				this._OrderNumber = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectName", DbType="NVarChar(100)")]
		public string ProjectName
		{
			get
			{
				return this._ProjectName;
			}
			set
			{
				this._ProjectName = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectNumber", DbType="NVarChar(50)")]
		public string ProjectNumber
		{
			get
			{
				return this._ProjectNumber;
			}
			set
			{
				this._ProjectNumber = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Area", DbType="Decimal(18,2) NOT NULL")]
		public decimal Area
		{
			get
			{
				return this._Area;
			}
			set
			{
				this._Area = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BagWeight", DbType="Decimal(18,2) NOT NULL")]
		public decimal BagWeight
		{
			get
			{
				return this._BagWeight;
			}
			set
			{
				this._BagWeight = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerID", DbType="Int NOT NULL")]
		public int CustomerID
		{
			get
			{
				return this._CustomerID;
			}
			set
			{
				this._CustomerID = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Customer_Order", Storage="_Customer", ThisKey="CustomerID", OtherKey="CustomerID", IsForeignKey=true)]
		public Customer Customer
		{
			get
			{
				return this._Customer.Entity;
			}
			set
			{
				this._Customer.Entity = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Order_OrderItem", Storage="_OrderItems", ThisKey="OrderID", OtherKey="OrderID")]
		public EntitySet<OrderItem> OrderItems
		{
			get
			{
				return this._OrderItems;
			}
			set
			{
				this._OrderItems.Assign(value);
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.OrderItems")]
	public partial class OrderItem
	{
		private int _OrderItemID;

		private int _OrderID;

		private int _InventoryID;

		private int _TestID;

		private int _PackageNumber;

		private System.Nullable<decimal> _BulkPounds;

		private decimal _PLS;

		private string _Description;

		private string _BlendName;

		private EntityRef<Inventory> _Inventory;

		private EntityRef<Test> _Test;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderItemID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int OrderItemID
		{
			get
			{
				return this._OrderItemID;
			}
			set
			{
				this._OrderItemID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderID", DbType="Int NOT NULL")]
		public int OrderID
		{
			get
			{
				return this._OrderID;
			}
			set
			{
				this._OrderID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InventoryID", DbType="Int NOT NULL")]
		public int InventoryID
		{
			get
			{
				return this._InventoryID;
			}
			set
			{
				this._InventoryID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TestID", DbType="Int NOT NULL")]
		public int TestID
		{
			get
			{
				return this._TestID;
			}
			set
			{
				this._TestID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PackageNumber", DbType="Int NOT NULL")]
		public int PackageNumber
		{
			get
			{
				return this._PackageNumber;
			}
			set
			{
				this._PackageNumber = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BulkPounds", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> BulkPounds
		{
			get
			{
				return this._BulkPounds;
			}
			set
			{
				this._BulkPounds = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PLS", DbType="Decimal(18,4) NOT NULL")]
		public decimal PLS
		{
			get
			{
				return this._PLS;
			}
			set
			{
				this._PLS = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(100)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				this._Description = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlendName", DbType="NVarChar(100)")]
		public string BlendName
		{
			get
			{
				return this._BlendName;
			}
			set
			{
				this._BlendName = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Inventory_OrderItem", Storage="_Inventory", ThisKey="InventoryID", OtherKey="InventoryID", IsForeignKey=true)]
		public Inventory Inventory
		{
			get
			{
				return this._Inventory.Entity;
			}
			set
			{
				this._Inventory.Entity = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Test_OrderItem", Storage="_Test", ThisKey="TestID", OtherKey="TestID", IsForeignKey=true)]
		public Test Test
		{
			get
			{
				return this._Test.Entity;
			}
			set
			{
				this._Test.Entity = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Inventory")]
	public partial class Inventory
	{
		private int _InventoryID;

		private string _LotNumber;

		private string _WarehouseLocation;

		private int _VarietyID;

		private int _TestID;

		private decimal _QuantityOnHand;

		private decimal _Cost;

		private string _Notes;

		private string _Origin;

		private System.DateTime _ReceivedDate;

		private EntityRef<Variety> _Variety;

		private EntityRef<Test> _Test;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InventoryID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int InventoryID
		{
			get
			{
				return this._InventoryID;
			}
			set
			{
				this._InventoryID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LotNumber", DbType="NVarChar(50)")]
		public string LotNumber
		{
			get
			{
				return this._LotNumber;
			}
			set
			{
				this._LotNumber = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WarehouseLocation", DbType="NVarChar(50)")]
		public string WarehouseLocation
		{
			get
			{
				return this._WarehouseLocation;
			}
			set
			{
				this._WarehouseLocation = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VarietyID", DbType="Int NOT NULL")]
		public int VarietyID
		{
			get
			{
				return this._VarietyID;
			}
			set
			{
				this._VarietyID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TestID", DbType="Int NOT NULL")]
		public int TestID
		{
			get
			{
				return this._TestID;
			}
			set
			{
				this._TestID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuantityOnHand", DbType="Decimal(18,2) NOT NULL")]
		public decimal QuantityOnHand
		{
			get
			{
				return this._QuantityOnHand;
			}
			set
			{
				this._QuantityOnHand = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Cost", DbType="Decimal(18,2) NOT NULL")]
		public decimal Cost
		{
			get
			{
				return this._Cost;
			}
			set
			{
				this._Cost = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="NVarChar(500)")]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				this._Notes = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Origin", DbType="NVarChar(50)")]
		public string Origin
		{
			get
			{
				return this._Origin;
			}
			set
			{
				this._Origin = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReceivedDate", DbType="DateTime NOT NULL")]
		public System.DateTime ReceivedDate
		{
			get
			{
				return this._ReceivedDate;
			}
			set
			{
				this._ReceivedDate = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Variety_Inventory", Storage="_Variety", ThisKey="VarietyID", OtherKey="VarietyID", IsForeignKey=true)]
		public Variety Variety
		{
			get
			{
				return this._Variety.Entity;
			}
			set
			{
				this._Variety.Entity = value;
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Test_Inventory", Storage="_Test", ThisKey="TestID", OtherKey="TestID", IsForeignKey=true)]
		public Test Test
		{
			get
			{
				return this._Test.Entity;
			}
			set
			{
				this._Test.Entity = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Varieties")]
	public partial class Variety
	{
		private int _VarietyID;

		private string _Name;

		private decimal _MarketPrice;

		private decimal _NewCropPrice;

		private decimal _CompetitivePrice;

		private decimal _HomeOwnersPrice;

		private decimal _PasturePrice;

		private string _Notes;

		private string _Species;

		private string _Variety1;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VarietyID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int VarietyID
		{
			get
			{
				return this._VarietyID;
			}
			set
			{
				this._VarietyID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MarketPrice", DbType="Decimal(18,2) NOT NULL")]
		public decimal MarketPrice
		{
			get
			{
				return this._MarketPrice;
			}
			set
			{
				this._MarketPrice = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NewCropPrice", DbType="Decimal(18,2) NOT NULL")]
		public decimal NewCropPrice
		{
			get
			{
				return this._NewCropPrice;
			}
			set
			{
				this._NewCropPrice = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompetitivePrice", DbType="Decimal(18,2) NOT NULL")]
		public decimal CompetitivePrice
		{
			get
			{
				return this._CompetitivePrice;
			}
			set
			{
				this._CompetitivePrice = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeOwnersPrice", DbType="Decimal(18,2) NOT NULL")]
		public decimal HomeOwnersPrice
		{
			get
			{
				return this._HomeOwnersPrice;
			}
			set
			{
				this._HomeOwnersPrice = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PasturePrice", DbType="Decimal(18,2) NOT NULL")]
		public decimal PasturePrice
		{
			get
			{
				return this._PasturePrice;
			}
			set
			{
				this._PasturePrice = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="NVarChar(500)")]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				this._Notes = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Species", DbType="NVarChar(100)")]
		public string Species
		{
			get
			{
				return this._Species;
			}
			set
			{
				this._Species = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Variety", Storage="_Variety1", DbType="NVarChar(100)")]
		public string Variety1
		{
			get
			{
				return this._Variety1;
			}
			set
			{
				this._Variety1 = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Customers")]
	public partial class Customer
	{
		private int _CustomerID;

		private string _Company;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int CustomerID
		{
			get
			{
				return this._CustomerID;
			}
			set
			{
				this._CustomerID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Company", DbType="NVarChar(100)")]
		public string Company
		{
			get
			{
				return this._Company;
			}
			set
			{
				this._Company = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Companies")]
	public partial class Company
	{
		private int _CompanyID;

		private string _Name;

		private string _Address1;

		private string _Address2;

		private string _City;

		private string _State;

		private string _Zip;

		private string _Web;

		private string _Phone;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int CompanyID
		{
			get
			{
				return this._CompanyID;
			}
			set
			{
				this._CompanyID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address1", DbType="NVarChar(100)")]
		public string Address1
		{
			get
			{
				return this._Address1;
			}
			set
			{
				this._Address1 = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address2", DbType="NVarChar(100)")]
		public string Address2
		{
			get
			{
				return this._Address2;
			}
			set
			{
				this._Address2 = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="NVarChar(50)")]
		public string City
		{
			get
			{
				return this._City;
			}
			set
			{
				this._City = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="NVarChar(50)")]
		public string State
		{
			get
			{
				return this._State;
			}
			set
			{
				this._State = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Zip", DbType="NVarChar(20)")]
		public string Zip
		{
			get
			{
				return this._Zip;
			}
			set
			{
				this._Zip = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Web", DbType="NVarChar(100)")]
		public string Web
		{
			get
			{
				return this._Web;
			}
			set
			{
				this._Web = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Phone", DbType="NVarChar(50)")]
		public string Phone
		{
			get
			{
				return this._Phone;
			}
			set
			{
				this._Phone = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Tests")]
	public partial class Test
	{
		private int _TestID;

		private System.Nullable<System.DateTime> _TestDate;

		private System.Nullable<decimal> _Purity;

		private System.Nullable<decimal> _Inert;

		private System.Nullable<decimal> _OtherCrop;

		private System.Nullable<decimal> _Weeds;

		private System.Nullable<decimal> _Germination;

		private System.Nullable<decimal> _HardSeed;

		private decimal _Tz;

		private System.Nullable<decimal> _TotalViable;

		private string _Noxious;

		private System.Nullable<decimal> _Dormant;

		private string _Restrictions;

		private string _Notes;

		private decimal _PLS;

		private bool _OverridePLS;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TestID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int TestID
		{
			get
			{
				return this._TestID;
			}
			set
			{
				this._TestID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TestDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> TestDate
		{
			get
			{
				return this._TestDate;
			}
			set
			{
				this._TestDate = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Purity", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> Purity
		{
			get
			{
				return this._Purity;
			}
			set
			{
				this._Purity = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Inert", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> Inert
		{
			get
			{
				return this._Inert;
			}
			set
			{
				this._Inert = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherCrop", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> OtherCrop
		{
			get
			{
				return this._OtherCrop;
			}
			set
			{
				this._OtherCrop = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weeds", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> Weeds
		{
			get
			{
				return this._Weeds;
			}
			set
			{
				this._Weeds = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Germination", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> Germination
		{
			get
			{
				return this._Germination;
			}
			set
			{
				this._Germination = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HardSeed", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> HardSeed
		{
			get
			{
				return this._HardSeed;
			}
			set
			{
				this._HardSeed = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tz", DbType="Decimal(18,2) NOT NULL")]
		public decimal Tz
		{
			get
			{
				return this._Tz;
			}
			set
			{
				this._Tz = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalViable", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> TotalViable
		{
			get
			{
				return this._TotalViable;
			}
			set
			{
				this._TotalViable = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Noxious", DbType="NVarChar(100)")]
		public string Noxious
		{
			get
			{
				return this._Noxious;
			}
			set
			{
				this._Noxious = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Dormant", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> Dormant
		{
			get
			{
				return this._Dormant;
			}
			set
			{
				this._Dormant = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Restrictions", DbType="NVarChar(100)")]
		public string Restrictions
		{
			get
			{
				return this._Restrictions;
			}
			set
			{
				this._Restrictions = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="NVarChar(500)")]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				this._Notes = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PLS", DbType="Decimal(18,4) NOT NULL")]
		public decimal PLS
		{
			get
			{
				return this._PLS;
			}
			set
			{
				this._PLS = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverridePLS", DbType="Bit NOT NULL")]
		public bool OverridePLS
		{
			get
			{
				return this._OverridePLS;
			}
			set
			{
				this._OverridePLS = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ShippingAddresses")]
	public partial class ShippingAddress
	{
		private int _ShippingAddressID;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShippingAddressID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ShippingAddressID
		{
			get
			{
				return this._ShippingAddressID;
			}
			set
			{
				this._ShippingAddressID = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.QuoteAreaItems")]
	public partial class QuoteAreaItem
	{
		private int _QuoteAreaItemID;

		private int _VarietyID;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuoteAreaItemID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int QuoteAreaItemID
		{
			get
			{
				return this._QuoteAreaItemID;
			}
			set
			{
				this._QuoteAreaItemID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VarietyID", DbType="Int NOT NULL")]
		public int VarietyID
		{
			get
			{
				return this._VarietyID;
			}
			set
			{
				this._VarietyID = value;
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.InventoryHistory")]
	public partial class InventoryHistory
	{
		private int _InventoryHistoryID;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InventoryHistoryID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int InventoryHistoryID
		{
			get
			{
				return this._InventoryHistoryID;
			}
			set
			{
				this._InventoryHistoryID = value;
			}
		}
	}
}
