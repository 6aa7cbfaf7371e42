/*
 * Gives LINQ to SQL access to the CalreTra database. Each Table property returns the mapped table
 * for one entity class through GetTable. The constructors hand a connection string or an open
 * IDbConnection to the base DataContext, together with a mapping source. Callers create a
 * short-lived instance, query the tables or queue inserts, updates and deletes on them. Nothing
 * reaches the database until SubmitChanges, except commands run directly, such as ExecuteCommand.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows.Forms;
using DravaFen.Properties;

namespace DravaFen
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="CalreTra")]
	public class CalreTraDataClassesDataContext : System.Data.Linq.DataContext
	{
		/// <summary>
		/// One static AttributeMappingSource is shared by every instance built with the shorter
		/// constructors, so the mapping read from the entity class attributes can be reused instead
		/// of being rebuilt for each context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Uses the CalreTraConnectionString application setting. The rest of the code passes
		/// Settings.ConnectionString explicitly instead.
		/// </summary>
		public CalreTraDataClassesDataContext() : 
				base(global::DravaFen.Properties.Settings.Default.CalreTraConnectionString, mappingSource)
		{
		}
		
		public CalreTraDataClassesDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public CalreTraDataClassesDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// These two overloads let a caller supply its own mapping source, which replaces the
		/// shared attribute-based one for that instance.
		/// </summary>
		public CalreTraDataClassesDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public CalreTraDataClassesDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Order> Orders
		{
			get
			{
				return this.GetTable<Order>();
			}
		}
		
		public System.Data.Linq.Table<OrderItem> OrderItems
		{
			get
			{
				return this.GetTable<OrderItem>();
			}
		}

		public System.Data.Linq.Table<Inventory> Inventories
		{
			get
			{
				return this.GetTable<Inventory>();
			}
		}
		
		public System.Data.Linq.Table<Variety> Varieties
		{
			get
			{
				return this.GetTable<Variety>();
			}
		}
		
		public System.Data.Linq.Table<Customer> Customers
		{
			get
			{
				return this.GetTable<Customer>();
			}
		}
		
		public System.Data.Linq.Table<Company> Companies
		{
			get
			{
				return this.GetTable<Company>();
			}
		}
		
		public System.Data.Linq.Table<Test> Tests
		{
			get
			{
				return this.GetTable<Test>();
			}
		}
		
		public System.Data.Linq.Table<ShippingAddress> ShippingAddresses
		{
			get
			{
				return this.GetTable<ShippingAddress>();
			}
		}

		public System.Data.Linq.Table<QuoteAreaItem> QuoteAreaItems
		{
			get
			{
				return this.GetTable<QuoteAreaItem>();
			}
		}

		public System.Data.Linq.Table<InventoryHistory> InventoryHistories
		{
			get
			{
				return this.GetTable<InventoryHistory>();
			}
		}
	}
}
