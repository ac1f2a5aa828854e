/*
 * Builds the Entity Framework code-first model for the vending database: each DbSet exposes one
 * table, and OnModelCreating sets keys, key generation, required columns, length limits and
 * relationships through the fluent API. The constructor binds the context to the connection string
 * named EvtaVanDBConnectionV2 and registers a migrate-to-latest initializer, so the schema is
 * brought up to date from the Migrations Configuration when the context first reaches the
 * database. EF calls OnModelCreating while building the model for this context type. Schema
 * changes made here need a matching migration for the database to follow.
 */
using DBDataLayerV2.Migrations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace DBDataLayerV2
{
    public class EvtaVanDBContextV2 : DbContext
    {
        /// <summary>
        /// The "name=" form means the connection string must exist under that name in the
        /// application's configuration file; without it, EF fails when the context is first used
        /// instead of falling back to a convention-based database.
        /// </summary>
        public EvtaVanDBContextV2()
            : base("name=EvtaVanDBConnectionV2") {
            // Initializers are registered per context type, so this applies to every instance, not
            // just the one being built; pending migrations from Configuration are applied on first
            // database access.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<EvtaVanDBContextV2, Configuration>());
        }

        #region Tables
        /// <summary>
        /// Each DbSet property name is what callers query through; the table and column shapes come
        /// from the fluent configuration in OnModelCreating below.
        /// </summary>
        public DbSet<tblVirtualMachines_VirtualMachine> tblVirtualMachines { get; set; }
        public DbSet<tblTempertura_Temperatura> tblTemperatura { get; set; }

        public DbSet<tblProduct_Product> tblProducts { get; set; }
        public DbSet<tblProductBarcodes_ProductBarcode> tblProductBarcodes { get; set; }
        public DbSet<tblCategories_Category> tblCategories { get; set; }
        public DbSet<tblProductCategories_ProductCategories> tblProductCategories { get; set; }

        public DbSet<tblHardwareInfo_HardwareInfo> tblHardwareInfo { get; set; }
        public DbSet<tblManufacturer_Manufacturer> tblManufactures { get; set; }
        public DbSet<tblConnectionTypes_Connection> tblConnectionTypes { get; set; }
        public DbSet<tblHardwareTypes_Hardware> tblHardwareTypes { get; set; }

        public DbSet<tblServiceCredentials_ServiceCredential> tblServiceCredentials { get; set; }
        public DbSet<tblServiceNames_ServiceName> tblServiceNames { get; set; }
        public DbSet<tblLogs_Log> tblLogs { get; set; }

        public DbSet<tblOptions_Option> tblOptions { get; set; }
        public DbSet<tblSales_Sale> tblSales { get; set; }

        public DbSet<tblDexEvents_DexEvent> tblDexEvents { get; set; }
        #endregion
        /// <summary>
        /// Only properties listed here get explicit constraints; anything not mentioned falls back
        /// to EF conventions for nullability, length and key generation.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder mb)
        {
            base.OnModelCreating(mb);

            #region tblVirtualMachines
            // Machine IDs come from the database identity column, so new machines are inserted
            // without an ID. The relationships below make a machine the parent of its products and
            // of its single temperature row. Both cascade, so deleting a machine also deletes its
            // temperature row, its products and, through the product cascades, their barcodes and
            // category links.
            mb.Entity<tblVirtualMachines_VirtualMachine>().HasKey(x => x.VirtualMachineID)
                .Property(x => x.VirtualMachineID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // HasMaxLength both sizes the column and is checked by EF validation, so saving a
            // 251-character name fails at SaveChanges before reaching the database.
            mb.Entity<tblVirtualMachines_VirtualMachine>()
                .Property(x => x.Name).IsRequired().HasMaxLength(250);

            mb.Entity<tblVirtualMachines_VirtualMachine>()
                .Property(x => x.TelemeterID).IsRequired().HasMaxLength(100);

            // AssetID and TelemeterID are capped at 100 characters, while Name is capped at 250.
            mb.Entity<tblVirtualMachines_VirtualMachine>()
                .Property(x => x.AssetID).IsRequired().HasMaxLength(100);


            #region Relationships

            //One-To-Many Relationship between tblVirtualMachines and tblProducts
            mb.Entity<tblVirtualMachines_VirtualMachine>()
                .HasMany(x => x.Products)
                .WithOptional(x => x.VM)
                .HasForeignKey(x => x.VirtualMachineID)
                .WillCascadeOnDelete(true);

            //One-To-One Relationship between tblVirtualMachines and tblTemperatura
            mb.Entity<tblVirtualMachines_VirtualMachine>()
                .HasRequired(x => x.Temperature)
                .WithRequiredPrincipal(y => y.VM).WillCascadeOnDelete(true);
            #endregion

            #endregion

            #region tblTemperatura
            // The temperature row is the dependent side of the required one-to-one with its
            // machine, so its key is the machine's ID. Generation is therefore None: the value
            // must be copied from the owning machine, and one temperature row exists per machine
            // at most.
            mb.Entity<tblTempertura_Temperatura>().HasKey(x => x.VirtualMachineID)
                .Property(x => x.VirtualMachineID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // All temperature settings below are nullable, so a temperature row can exist for a
            // machine with no limits, sensor or enable flag set.
            mb.Entity<tblTempertura_Temperatura>()
                .Property(x => x.WarningDuration).IsOptional();

            mb.Entity<tblTempertura_Temperatura>()
                .Property(x => x.MaxTempWarning).IsOptional();

            mb.Entity<tblTempertura_Temperatura>()
                .Property(x => x.MaxTempShutdown).IsOptional();

            mb.Entity<tblTempertura_Temperatura>()
                .Property(x => x.MachineShutdown).IsOptional();

            mb.Entity<tblTempertura_Temperatura>()
                .Property(x => x.TemperatureControlEnabled).IsOptional();

            mb.Entity<tblTempertura_Temperatura>()
                .Property(x => x.TempSensorID).IsOptional();

            #endregion

            #region tblProduct
            // Product IDs are not generated; the caller must supply them, and inserting a product
            // with an ID already in the table fails with a key violation. The machine link is
            // optional, so a product may have no machine.
            mb.Entity<tblProduct_Product>().HasKey(x => x.ProductID)
                .Property(x => x.ProductID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            mb.Entity<tblProduct_Product>()
                .Property(x => x.Name).IsRequired().HasMaxLength(250);

            // Selection holds at most 50 characters, the same limit used for Sale.Selection, so a
            // product's selection always fits a sale record.
            mb.Entity<tblProduct_Product>()
                .Property(x => x.Selection).IsRequired().HasMaxLength(50);

            mb.Entity<tblProduct_Product>()
                .Property(x => x.Price).IsRequired();

            mb.Entity<tblProduct_Product>()
                .Property(x => x.Tax).IsRequired();

            // Price, Tax and PriceWithTax are stored as three independent required values; nothing
            // in this model derives PriceWithTax from the other two.
            mb.Entity<tblProduct_Product>()
                .Property(x => x.PriceWithTax).IsRequired();

            #region Relationships

            //One-To-Many Relationship between tblProducts and tblProductBarcodes
            mb.Entity<tblProduct_Product>()
                .HasMany(x => x.Barcodes)
                .WithOptional(x => x.Product)
                .HasForeignKey(x => x.ProductID)
                .WillCascadeOnDelete(true);

            //One-To-Many Relationship between tblProducts and tblProductCategories
            mb.Entity<tblProduct_Product>()
                .HasMany(x => x.Categories)
                .WithOptional(x => x.Product)
                .HasForeignKey(x => x.ProductID)
                .WillCascadeOnDelete(true);

            #endregion

            #endregion

            #region tblProductBarcodes
            // Barcode rows get identity keys, and their ProductID link is optional, so a barcode
            // can outlive its association; deleting the product cascades and removes its barcodes.
            mb.Entity<tblProductBarcodes_ProductBarcode>().HasKey(x => x.RecordID)
                .Property(x => x.RecordID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // No length limit is set, so the column takes the provider's default for the property
            // type.
            mb.Entity<tblProductBarcodes_ProductBarcode>()
                .Property(x => x.Barcode).IsRequired();

            #endregion

            #region tblProductCategories
            // Only the key is configured here; the tie to a product comes from the Categories
            // relationship on the product, which cascades on delete.
            mb.Entity<tblProductCategories_ProductCategories>().HasKey(x => x.RecordID)
                .Property(x => x.RecordID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            #endregion

            #region tblCategories
            // Category IDs are caller-supplied, as with products, so imported category numbers are
            // kept as given.
            mb.Entity<tblCategories_Category>().HasKey(x => x.CategoryID)
                .Property(x => x.CategoryID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            mb.Entity<tblCategories_Category>()
                .Property(x => x.Name).IsRequired().HasMaxLength(250);

            #endregion

            #region tblManufacturer
            // Manufacturer, connection-type and hardware-type tables all use identity keys and a
            // single required name column of up to 100 characters.
            mb.Entity<tblManufacturer_Manufacturer>().HasKey(x => x.MFGID)
                .Property(x => x.MFGID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            mb.Entity<tblManufacturer_Manufacturer>()
                .Property(x => x.Name).IsRequired().HasMaxLength(100);

            #endregion

            #region tblConnectionTypes
            mb.Entity<tblConnectionTypes_Connection>().HasKey(x => x.ConnectionID)
                .Property(x => x.ConnectionID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            mb.Entity<tblConnectionTypes_Connection>()
                .Property(x => x.ConnectionType).IsRequired().HasMaxLength(100);

            #endregion

            #region tblHardwareTypes
            mb.Entity<tblHardwareTypes_Hardware>().HasKey(x => x.HardwareID)
                .Property(x => x.HardwareID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            mb.Entity<tblHardwareTypes_Hardware>()
                .Property(x => x.HardwareType).IsRequired().HasMaxLength(100);

            #endregion

            #region tblHardwareInfo
            // HardwareInfo rows get identity keys.
            mb.Entity<tblHardwareInfo_HardwareInfo>().HasKey(x => x.RecordID)
                .Property(x => x.RecordID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            #region Relationships
            // Each of these three references is required, so its foreign key is non-nullable and a
            // hardware-info row cannot be saved without a manufacturer, connection type and
            // hardware type.
            mb.Entity<tblHardwareInfo_HardwareInfo>().HasRequired(x=> x.MFG);
            mb.Entity<tblHardwareInfo_HardwareInfo>().HasRequired(x=> x.Connection);
            mb.Entity<tblHardwareInfo_HardwareInfo>().HasRequired(x=> x.Hardware);
            #endregion

            // Model and SerialNumber may be null, but DeviceSearchString must always be present.
            mb.Entity<tblHardwareInfo_HardwareInfo>()
                .Property(x => x.Model).IsOptional().HasMaxLength(250);

            mb.Entity<tblHardwareInfo_HardwareInfo>()
                .Property(x => x.SerialNumber).IsOptional().HasMaxLength(250);

            mb.Entity<tblHardwareInfo_HardwareInfo>()
                .Property(x => x.DeviceSearchString).IsRequired().HasMaxLength(250);

            #endregion

            #region tblServiceNames
            mb.Entity<tblServiceNames_ServiceName>().HasKey(x => x.ServiceNameID)
                .Property(x => x.ServiceNameID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            mb.Entity<tblServiceNames_ServiceName>()
                .Property(x => x.Name).IsRequired().HasMaxLength(250);

            #endregion

            #region tblServiceCredentials
            // A credential row must reference a service name through the required relationship
            // below; URL and certificate are optional.
            mb.Entity<tblServiceCredentials_ServiceCredential>().HasKey(x => x.ServiceCredentialID)
                .Property(x => x.ServiceCredentialID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            mb.Entity<tblServiceCredentials_ServiceCredential>()
                .HasRequired(x => x.ServiceName);

            mb.Entity<tblServiceCredentials_ServiceCredential>()
                .Property(x => x.Username).IsRequired().HasMaxLength(250);

            mb.Entity<tblServiceCredentials_ServiceCredential>()
                .Property(x => x.Password).IsRequired().HasMaxLength(250);

            mb.Entity<tblServiceCredentials_ServiceCredential>()
                .Property(x => x.EndpointURL).IsOptional().HasMaxLength(250);

            // No length limit is given, so long certificate text is not truncated by validation.
            mb.Entity<tblServiceCredentials_ServiceCredential>()
                .Property(x => x.CertificateString).IsOptional();

            #endregion

            #region tblLogs
            // Unlike most other tables, the log key sets no generation option, so whether RecordID
            // is database-generated is left to EF conventions for its type.
            mb.Entity<tblLogs_Log>().HasKey(x => x.RecordID)
                .Property(x => x.RecordID).IsRequired();

            mb.Entity<tblLogs_Log>()
                .Property(x => x.LogLevel).IsRequired().HasMaxLength(50);

            mb.Entity<tblLogs_Log>()
                .Property(x => x.LogType).IsRequired().HasMaxLength(50);

            mb.Entity<tblLogs_Log>()
                .Property(x => x.EventLevel).IsRequired().HasMaxLength(50);

            mb.Entity<tblLogs_Log>()
                .Property(x => x.Timestamp).IsRequired();

            mb.Entity<tblLogs_Log>()
                .Property(x => x.Message).IsRequired();

            // Note is required like Message, so writers must pass a non-null value even when there
            // is nothing to add; an empty string satisfies this.
            mb.Entity<tblLogs_Log>()
                .Property(x => x.Note).IsRequired();

            mb.Entity<tblLogs_Log>()
                .Property(x => x.Metadata).IsOptional();

            mb.Entity<tblLogs_Log>()
                .Property(x => x.ExceptionData).IsOptional();

            #endregion
            #region tblOptions
            // Option IDs are caller-chosen, so code can look options up by fixed IDs; names allow
            // 250 characters but values only 100.
            mb.Entity<tblOptions_Option>().HasKey(x => x.OptionID)
                .Property(x => x.OptionID).IsRequired()
               .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            mb.Entity<tblOptions_Option>()
                .Property(x => x.OptionName).IsRequired().HasMaxLength(250);

            mb.Entity<tblOptions_Option>()
                .Property(x => x.OptionValue).IsRequired().HasMaxLength(100);


            #endregion
            #region tblSales
            mb.Entity<tblSales_Sale>().HasKey(x => x.RecordID)
                .Property(x => x.RecordID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // ProductID and VirtualMachineID are configured here only as required values, with no
            // relationship, so a sale row records the IDs as they were at the time of the sale.
            mb.Entity<tblSales_Sale>()
                .Property(x => x.ProductID).IsRequired();

            mb.Entity<tblSales_Sale>()
                .Property(x => x.VirtualMachineID).IsRequired();

            mb.Entity<tblSales_Sale>()
                .Property(x => x.Selection).IsRequired().HasMaxLength(50);

            mb.Entity<tblSales_Sale>()
                .Property(x => x.AmountPaid).IsRequired();

            mb.Entity<tblSales_Sale>()
                .Property(x => x.TaxApplied).IsRequired();

            mb.Entity<tblSales_Sale>()
                .Property(x => x.TimeOfSale).IsRequired();

            mb.Entity<tblSales_Sale>()
                .Property(x => x.SaleTypeID).IsRequired();

            // TransactionID is required along with SaleTypeID and TimeOfSale, so every sale must
            // carry all of them when inserted.
            mb.Entity<tblSales_Sale>()
                .Property(x => x.TransactionID).IsRequired();

            #endregion

            #region tblDexEvents
            // DEX events get identity keys.
            mb.Entity<tblDexEvents_DexEvent>().HasKey(x => x.DexEventID)
                .Property(x => x.DexEventID).IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // TelemeterID uses the same 100-character limit as the machine's TelemeterID, so any
            // machine's telemeter ID fits; the two are matched by value, as no relationship is
            // configured between them.
            mb.Entity<tblDexEvents_DexEvent>()
                .Property(x => x.TelemeterID).IsRequired().HasMaxLength(100);

            mb.Entity<tblDexEvents_DexEvent>()
                .Property(x => x.EventType).IsRequired().HasMaxLength(50);

            // Message is optional but limited to 250 characters when present.
            mb.Entity<tblDexEvents_DexEvent>()
                .Property(x => x.Message).IsOptional().HasMaxLength(250);

            mb.Entity<tblDexEvents_DexEvent>()
                .Property(x => x.TimeStamp).IsRequired();
            #endregion
        }
    }
}
