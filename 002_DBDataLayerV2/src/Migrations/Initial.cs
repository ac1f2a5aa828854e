namespace DBDataLayerV2.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Initial : DbMigration
    {
        /// <summary>
        /// Creates the whole schema. Cascading deletes chain from tblVirtualMachines to tblProducts
        /// and tblTemperatura, and from tblProducts on to tblProductBarcodes. Deleting one machine
        /// therefore removes its products, their barcodes and its temperature row.
        /// </summary>
        public override void Up()
        {
            CreateTable(
                "dbo.tblCategories",
                c => new
                    {
                        CategoryID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.CategoryID);
            
            CreateTable(
                "dbo.tblConnectionTypes",
                c => new
                    {
                        ConnectionID = c.Int(nullable: false, identity: true),
                        Description = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.ConnectionID);
            
            // This table is not linked to any other, so its rows are unaffected by deletes
            // elsewhere.
            CreateTable(
                "dbo.tblDexEvents",
                c => new
                    {
                        DexEventID = c.Int(nullable: false, identity: true),
                        Description = c.String(nullable: false, maxLength: 100),
                        Method = c.String(nullable: false, maxLength: 50),
                        TimeStamp = c.DateTime(nullable: false),
                        WsResults = c.String(maxLength: 250),
                    })
                .PrimaryKey(t => t.DexEventID);
            
            // Deleting a manufacturer, hardware type or connection type removes every hardware row
            // that refers to it. Each foreign key column gets its own index.
            CreateTable(
                "dbo.tblHardwareInfo",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        MFGID = c.Int(nullable: false),
                        ConnectionID = c.Int(nullable: false),
                        HardwareID = c.Int(nullable: false),
                        DexMin = c.String(maxLength: 250),
                        DexTim = c.String(maxLength: 250),
                        WsURI = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.RecordID)
                .ForeignKey("dbo.tblConnectionTypes", t => t.ConnectionID, cascadeDelete: true)
                .ForeignKey("dbo.tblHardwareTypes", t => t.HardwareID, cascadeDelete: true)
                .ForeignKey("dbo.tblManufactures", t => t.MFGID, cascadeDelete: true)
                .Index(t => t.MFGID)
                .Index(t => t.ConnectionID)
                .Index(t => t.HardwareID);
            
            CreateTable(
                "dbo.tblHardwareTypes",
                c => new
                    {
                        HardwareID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.HardwareID);
            
            CreateTable(
                "dbo.tblManufactures",
                c => new
                    {
                        MFGID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.MFGID);
            
            // The Guid key has no database default, so the caller must supply RecordID on every
            // insert. Message and Detail are required and have no length limit.
            CreateTable(
                "dbo.tblLogs",
                c => new
                    {
                        RecordID = c.Guid(nullable: false),
                        SeverityLevel = c.String(nullable: false, maxLength: 50),
                        Product = c.String(nullable: false, maxLength: 50),
                        Release = c.String(nullable: false, maxLength: 50),
                        TimeStamp = c.DateTime(nullable: false),
                        Message = c.String(nullable: false),
                        Detail = c.String(nullable: false),
                        ExtendedInfo = c.String(),
                        Source = c.String(),
                    })
                .PrimaryKey(t => t.RecordID);
            
            // OptionID is not an identity column. Option rows are keyed by ids chosen by the
            // caller.
            CreateTable(
                "dbo.tblOptions",
                c => new
                    {
                        OptionID = c.Int(nullable: false),
                        OptionValue = c.String(nullable: false, maxLength: 250),
                        OptionDescription = c.String(nullable: false, maxLength: 100),
                    })
                .PrimaryKey(t => t.OptionID);
            
            // ProductID is nullable, so a barcode can exist without a product. Code has no
            // maxLength and becomes nvarchar(max).
            CreateTable(
                "dbo.tblProductBarcodes",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        ProductID = c.Int(),
                        Code = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.RecordID)
                .ForeignKey("dbo.tblProducts", t => t.ProductID, cascadeDelete: true)
                .Index(t => t.ProductID);
            
            // ProductID is not an identity column, so every insert must supply it.
            // VirtualMachineID may be null. The cascade only reaches products that have a machine
            // set.
            CreateTable(
                "dbo.tblProducts",
                c => new
                    {
                        ProductID = c.Int(nullable: false),
                        VirtualMachineID = c.Int(),
                        Description = c.String(nullable: false, maxLength: 250),
                        UnitType = c.String(nullable: false, maxLength: 50),
                        Price1 = c.Double(nullable: false),
                        Price2 = c.Double(nullable: false),
                        Price3 = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.ProductID)
                .ForeignKey("dbo.tblVirtualMachines", t => t.VirtualMachineID, cascadeDelete: true)
                .Index(t => t.VirtualMachineID);
            
            // The link to tblCategories has no cascade. Deleting a category fails while a row here
            // still refers to it.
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
                .ForeignKey("dbo.tblProducts", t => t.CategoryID, cascadeDelete: true)
                .Index(t => t.CategoryID);
            
            // tblProducts and tblTemperatura depend on the key of this table.
            CreateTable(
                "dbo.tblVirtualMachines",
                c => new
                    {
                        VirtualMachineID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 250),
                        OwnerName = c.String(nullable: false, maxLength: 100),
                        OperatorName = c.String(nullable: false, maxLength: 100),
                        LastSync = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.VirtualMachineID);
            
            // The primary key is also the foreign key to tblVirtualMachines, so a machine has at
            // most one row here. That row is deleted with the machine.
            CreateTable(
                "dbo.tblTemperatura",
                c => new
                    {
                        VirtualMachineID = c.Int(nullable: false),
                        Value1 = c.Int(),
                        Value2 = c.Int(),
                        Value3 = c.Int(),
                        Value4 = c.Boolean(),
                        Value5 = c.Boolean(),
                        Value6 = c.Int(),
                    })
                .PrimaryKey(t => t.VirtualMachineID)
                .ForeignKey("dbo.tblVirtualMachines", t => t.VirtualMachineID, cascadeDelete: true)
                .Index(t => t.VirtualMachineID);
            
            // No foreign keys here. A sale row keeps its product reference as plain text, and
            // deleting a product never touches past sales.
            CreateTable(
                "dbo.tblSales",
                c => new
                    {
                        RecordID = c.Int(nullable: false, identity: true),
                        ProductId = c.String(nullable: false),
                        UnitType = c.String(nullable: false),
                        Description = c.String(nullable: false, maxLength: 50),
                        Total = c.Int(nullable: false),
                        Qty = c.Int(nullable: false),
                        TimeStamp = c.DateTime(nullable: false),
                        InvoiceID = c.Int(nullable: false),
                        AmtCash = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.RecordID);
            
            // Deleting a service name removes all of its credential rows. ClientSecret has no
            // length limit, unlike the other text columns.
            CreateTable(
                "dbo.tblServiceCredentials",
                c => new
                    {
                        ServiceCredentialID = c.Int(nullable: false, identity: true),
                        ServiceNameID = c.Int(nullable: false),
                        Username = c.String(nullable: false, maxLength: 250),
                        Password = c.String(nullable: false, maxLength: 250),
                        ClientKey = c.String(maxLength: 250),
                        ClientSecret = c.String(),
                        IsRegNeeded = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ServiceCredentialID)
                .ForeignKey("dbo.tblServiceNames", t => t.ServiceNameID, cascadeDelete: true)
                .Index(t => t.ServiceNameID);
            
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
        /// Every foreign key is dropped before any index or table. Only then can tables go in this
        /// order, where tblServiceNames and tblVirtualMachines are dropped ahead of the tables that
        /// referenced them. SQL Server rejects dropping a table that a foreign key still points at.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.tblServiceCredentials", "ServiceNameID", "dbo.tblServiceNames");
            DropForeignKey("dbo.tblTemperatura", "VirtualMachineID", "dbo.tblVirtualMachines");
            DropForeignKey("dbo.tblProducts", "VirtualMachineID", "dbo.tblVirtualMachines");
            // tblProductCategories has two foreign keys on CategoryID. Each drop is identified by
            // its principal table, so this one and the next must both stay for the column to be
            // free.
            DropForeignKey("dbo.tblProductCategories", "CategoryID", "dbo.tblProducts");
            DropForeignKey("dbo.tblProductCategories", "CategoryID", "dbo.tblCategories");
            DropForeignKey("dbo.tblProductBarcodes", "ProductID", "dbo.tblProducts");
            DropForeignKey("dbo.tblHardwareInfo", "MFGID", "dbo.tblManufactures");
            DropForeignKey("dbo.tblHardwareInfo", "HardwareID", "dbo.tblHardwareTypes");
            DropForeignKey("dbo.tblHardwareInfo", "ConnectionID", "dbo.tblConnectionTypes");
            // Removes the indexes that Up created on the foreign key columns. They go after the
            // constraints and before their tables.
            DropIndex("dbo.tblServiceCredentials", new[] { "ServiceNameID" });
            DropIndex("dbo.tblTemperatura", new[] { "VirtualMachineID" });
            DropIndex("dbo.tblProductCategories", new[] { "CategoryID" });
            DropIndex("dbo.tblProducts", new[] { "VirtualMachineID" });
            DropIndex("dbo.tblProductBarcodes", new[] { "ProductID" });
            DropIndex("dbo.tblHardwareInfo", new[] { "HardwareID" });
            DropIndex("dbo.tblHardwareInfo", new[] { "ConnectionID" });
            DropIndex("dbo.tblHardwareInfo", new[] { "MFGID" });
            DropTable("dbo.tblServiceNames");
            DropTable("dbo.tblServiceCredentials");
            DropTable("dbo.tblSales");
            DropTable("dbo.tblTemperatura");
            DropTable("dbo.tblVirtualMachines");
            DropTable("dbo.tblProductCategories");
            DropTable("dbo.tblProducts");
            DropTable("dbo.tblProductBarcodes");
            DropTable("dbo.tblOptions");
            DropTable("dbo.tblLogs");
            DropTable("dbo.tblManufactures");
            DropTable("dbo.tblHardwareTypes");
            DropTable("dbo.tblHardwareInfo");
            DropTable("dbo.tblDexEvents");
            DropTable("dbo.tblConnectionTypes");
            DropTable("dbo.tblCategories");
        }
    }
}
