/*
 * Defines the database's first schema migration. Up builds sixteen tables with their keys, foreign
 * keys and indexes, and Down removes them. Down works in three passes: all foreign keys, then the
 * indexes on foreign key columns, then the tables. The other part of this partial class supplies
 * the migration Id, a null Source and a Target model read from resources, which Entity Framework
 * uses to track this migration.
 */
namespace DBDataLayerV2.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Initial : DbMigration
    {
        /// <summary>
        /// Creates the whole schema. Cascading deletes chain from tblVirtualMachines to tblProducts
        /// and tblTemperatura, and from tblProducts on to tblProductBarcodes and tblProductCategories.
        /// Deleting one machine therefore removes its products, their barcodes and category links
        /// and its temperature row.
        /// </summary>
        public override void Up()
        {
            // CategoryID is not an identity column, so the caller must supply every category key.
            // A category can be deleted only when no tblProductCategories row points at it, since
            // that link has no cascade.
            CreateTable(
                "dbo.tblCategories",
                c => new
                    {
                        CategoryID = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.CategoryID);
            
            // ConnectionID is an identity column, so SQL Server assigns it on insert. Callers
            // supply only the type name, which is required and at most 100 characters.
            CreateTable(
                "dbo.tblConnectionTypes",
                c => new
                    {
                        ConnectionID = c.Int(nullable: false, identity: true),
                        ConnectionType = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.ConnectionID);
            
            // tblDexEvents has no foreign keys. TelemeterID is stored as text up to 100 characters
            // with no constraint linking it to tblVirtualMachines. Events therefore remain after
            // their machine is deleted. Message is optional.
            CreateTable(
                "dbo.tblDexEvents",
                c => new
                    {
                        DexEventID = c.Int(nullable: false, identity: true),
                        TelemeterID = c.String(nullable: false, maxLength: 100),
                        EventType = c.String(nullable: false, maxLength: 50),
                        TimeStamp = c.DateTime(nullable: false),
                        Message = c.String(maxLength: 250),
                    })
                .PrimaryKey(t => t.DexEventID);
            
            // Each of the three foreign keys is required and cascades. Deleting a manufacturer, a
            // hardware type or a connection type also deletes every hardware row that refers to
            // it. Each key column gets its own index, and Down drops all three.
            CreateTable(
                "dbo.tblHardwareInfo",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        MFGID = c.Int(nullable: false),
                        ConnectionID = c.Int(nullable: false),
                        HardwareID = c.Int(nullable: false),
                        Model = c.String(maxLength: 250),
                        SerialNumber = c.String(maxLength: 250),
                        DeviceSearchString = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.RecordID)
                .ForeignKey("dbo.tblConnectionTypes", t => t.ConnectionID, cascadeDelete: true)
                .ForeignKey("dbo.tblHardwareTypes", t => t.HardwareID, cascadeDelete: true)
                .ForeignKey("dbo.tblManufactures", t => t.MFGID, cascadeDelete: true)
                .Index(t => t.MFGID)
                .Index(t => t.ConnectionID)
                .Index(t => t.HardwareID);
            
            // The database assigns HardwareID on insert, and tblHardwareInfo.HardwareID refers to
            // it.
            CreateTable(
                "dbo.tblHardwareTypes",
                c => new
                    {
                        HardwareID = c.Int(nullable: false, identity: true),
                        HardwareType = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.HardwareID);
            
            // MFGID is generated by the database, and tblHardwareInfo rows refer to it through a
            // cascading foreign key.
            CreateTable(
                "dbo.tblManufactures",
                c => new
                    {
                        MFGID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.MFGID);
            
            // The Guid key has no database default, so the caller must supply RecordID on every
            // insert. Message and Note are required and have no length limit.
            CreateTable(
                "dbo.tblLogs",
                c => new
                    {
                        RecordID = c.Guid(nullable: false),
                        LogLevel = c.String(nullable: false, maxLength: 50),
                        LogType = c.String(nullable: false, maxLength: 50),
                        EventLevel = c.String(nullable: false, maxLength: 50),
                        Timestamp = c.DateTime(nullable: false),
                        Message = c.String(nullable: false),
                        Note = c.String(nullable: false),
                        Metadata = c.String(),
                        ExceptionData = c.String(),
                    })
                .PrimaryKey(t => t.RecordID);
            
            // OptionID is supplied by the caller, not generated. Each option value is stored as
            // required text of at most 100 characters, whatever kind of value it holds.
            CreateTable(
                "dbo.tblOptions",
                c => new
                    {
                        OptionID = c.Int(nullable: false),
                        OptionName = c.String(nullable: false, maxLength: 250),
                        OptionValue = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.OptionID);
            
            // ProductID is nullable, so a barcode can exist without a product. Barcode has no
            // maxLength and becomes nvarchar(max).
            CreateTable(
                "dbo.tblProductBarcodes",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        ProductID = c.Int(),
                        Barcode = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.RecordID)
                .ForeignKey("dbo.tblProducts", t => t.ProductID, cascadeDelete: true)
                .Index(t => t.ProductID);
            
            // ProductID is supplied by the caller. VirtualMachineID is nullable, so a product can
            // exist without a machine. When it is set, deleting that machine cascades to the
            // product. Price, Tax and PriceWithTax are independent doubles, and nothing in the
            // schema checks that PriceWithTax matches the other two.
            CreateTable(
                "dbo.tblProducts",
                c => new
                    {
                        ProductID = c.Int(nullable: false),
                        VirtualMachineID = c.Int(),
                        Name = c.String(nullable: false, maxLength: 250),
                        Selection = c.String(nullable: false, maxLength: 50),
                        Price = c.Double(nullable: false),
                        Tax = c.Double(nullable: false),
                        PriceWithTax = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.ProductID)
                .ForeignKey("dbo.tblVirtualMachines", t => t.VirtualMachineID, cascadeDelete: true)
                .Index(t => t.VirtualMachineID);
            
            // Links products to categories, with both keys nullable. The ProductID link cascades,
            // so deleting a product removes its category links. The CategoryID link does not
            // cascade, so deleting a category that still has links fails.
            CreateTable(
                "dbo.tblProductCategories",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        CategoryID = c.Int(),
                        ProductID = c.Int(),
                    })
                .PrimaryKey(t => t.RecordID)
                .ForeignKey("dbo.tblCategories", t => t.CategoryID)
                .ForeignKey("dbo.tblProducts", t => t.ProductID, cascadeDelete: true)
                .Index(t => t.ProductID)
                .Index(t => t.CategoryID);
            
            // LastDEX is required, so every insert must supply a timestamp. TelemeterID and
            // AssetID are required text, each at most 100 characters.
            CreateTable(
                "dbo.tblVirtualMachines",
                c => new
                    {
                        VirtualMachineID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 250),
                        TelemeterID = c.String(nullable: false, maxLength: 100),
                        AssetID = c.String(nullable: false, maxLength: 100),
                        LastDEX = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.VirtualMachineID);
            
            // VirtualMachineID is both the primary key and the foreign key, so each machine has at
            // most one temperature row. Every setting column is nullable. A row can therefore
            // exist with no settings filled in.
            CreateTable(
                "dbo.tblTemperatura",
                c => new
                    {
                        VirtualMachineID = c.Int(nullable: false),
                        WarningDuration = c.Int(),
                        MaxTempWarning = c.Int(),
                        MaxTempShutdown = c.Int(),
                        MachineShutdown = c.Boolean(),
                        TemperatureControlEnabled = c.Boolean(),
                        TempSensorID = c.Int(),
                    })
                .PrimaryKey(t => t.VirtualMachineID)
                .ForeignKey("dbo.tblVirtualMachines", t => t.VirtualMachineID, cascadeDelete: true)
                .Index(t => t.VirtualMachineID);
            
            // tblSales has no foreign keys. ProductID and VirtualMachineID are unbounded strings
            // here, unlike the integer keys in tblProducts. Sales rows therefore survive deletion
            // of their product or machine. AmountPaid and TaxApplied are integers, while the
            // product prices are doubles.
            CreateTable(
                "dbo.tblSales",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        ProductID = c.String(nullable: false),
                        VirtualMachineID = c.String(nullable: false),
                        Selection = c.String(nullable: false, maxLength: 50),
                        AmountPaid = c.Int(nullable: false),
                        TaxApplied = c.Int(nullable: false),
                        TimeOfSale = c.DateTime(nullable: false),
                        SaleTypeID = c.Int(nullable: false),
                        TransactionID = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.RecordID);
            
            // Deleting a service name removes all of its credential rows. CertificateString has no
            // length limit, unlike the other text columns.
            CreateTable(
                "dbo.tblServiceCredentials",
                c => new
                    {
                        ServiceCredentialID = c.Int(nullable: false, identity: true),
                        ServiceNameID = c.Int(nullable: false),
                        Username = c.String(nullable: false, maxLength: 250),
                        Password = c.String(nullable: false, maxLength: 250),
                        EndpointURL = c.String(maxLength: 250),
                        CertificateString = c.String(),
                        IsTestServer = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ServiceCredentialID)
                .ForeignKey("dbo.tblServiceNames", t => t.ServiceNameID, cascadeDelete: true)
                .Index(t => t.ServiceNameID);
            
            // ServiceNameID is an identity column. tblServiceCredentials.ServiceNameID refers to
            // it.
            CreateTable(
                "dbo.tblServiceNames",
                c => new
                    {
                        ServiceNameID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.ServiceNameID);
            
        }
        
        /// <summary>
        /// Undoes Up. Dropping every foreign key first removes all links between tables. After
        /// that, the tables can be dropped in any order, which is not the reverse of their creation
        /// order.
        /// </summary>
        public override void Down()
        {
            // This must run before DropTable for tblServiceNames, because otherwise that drop
            // would be blocked by the credentials table still referencing it.
            DropForeignKey("dbo.tblServiceCredentials", "ServiceNameID", "dbo.tblServiceNames");
            // tblTemperatura and tblProducts both reference tblVirtualMachines. Both of their
            // foreign keys are removed here, before tblVirtualMachines is dropped.
            DropForeignKey("dbo.tblTemperatura", "VirtualMachineID", "dbo.tblVirtualMachines");
            DropForeignKey("dbo.tblProducts", "VirtualMachineID", "dbo.tblVirtualMachines");
            // tblProductCategories has two foreign keys, ProductID to tblProducts and CategoryID to
            // tblCategories. Both must be dropped before the table.
            DropForeignKey("dbo.tblProductCategories", "ProductID", "dbo.tblProducts");
            DropForeignKey("dbo.tblProductCategories", "CategoryID", "dbo.tblCategories");
            DropForeignKey("dbo.tblProductBarcodes", "ProductID", "dbo.tblProducts");
            // tblHardwareInfo has three foreign keys. All of them must be gone before its three
            // parent tables can be dropped.
            DropForeignKey("dbo.tblHardwareInfo", "MFGID", "dbo.tblManufactures");
            DropForeignKey("dbo.tblHardwareInfo", "HardwareID", "dbo.tblHardwareTypes");
            DropForeignKey("dbo.tblHardwareInfo", "ConnectionID", "dbo.tblConnectionTypes");
            // These indexes are the ones created by the Index calls in Up. They are removed
            // explicitly before the tables.
            DropIndex("dbo.tblServiceCredentials", new[] { "ServiceNameID" });
            DropIndex("dbo.tblTemperatura", new[] { "VirtualMachineID" });
            DropIndex("dbo.tblProductCategories", new[] { "CategoryID" });
            DropIndex("dbo.tblProductCategories", new[] { "ProductID" });
            DropIndex("dbo.tblProducts", new[] { "VirtualMachineID" });
            DropIndex("dbo.tblProductBarcodes", new[] { "ProductID" });
            DropIndex("dbo.tblHardwareInfo", new[] { "HardwareID" });
            DropIndex("dbo.tblHardwareInfo", new[] { "ConnectionID" });
            DropIndex("dbo.tblHardwareInfo", new[] { "MFGID" });
            // tblServiceNames is dropped before tblServiceCredentials, which referenced it. This
            // works only because their foreign key was dropped above.
            DropTable("dbo.tblServiceNames");
            DropTable("dbo.tblServiceCredentials");
            DropTable("dbo.tblSales");
            DropTable("dbo.tblTemperatura");
            // tblVirtualMachines is dropped while tblProductCategories, tblProducts and other
            // tables still exist. This relies on the earlier foreign key drops.
            DropTable("dbo.tblVirtualMachines");
            DropTable("dbo.tblProductCategories");
            DropTable("dbo.tblProducts");
            DropTable("dbo.tblProductBarcodes");
            DropTable("dbo.tblOptions");
            DropTable("dbo.tblLogs");
            // tblManufactures and tblHardwareTypes are dropped before tblHardwareInfo, which
            // referenced them. No constraint blocks this because their links were dropped earlier.
            DropTable("dbo.tblManufactures");
            DropTable("dbo.tblHardwareTypes");
            DropTable("dbo.tblHardwareInfo");
            DropTable("dbo.tblDexEvents");
            DropTable("dbo.tblConnectionTypes");
            // tblCategories is dropped last, after tblProductCategories, whose non-cascading link
            // to it was removed in the first pass.
            DropTable("dbo.tblCategories");
        }
    }
}
