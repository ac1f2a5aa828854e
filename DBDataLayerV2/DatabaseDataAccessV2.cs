/*
 * Reads and writes the kiosk's machines, products, lookup tables, hardware settings, service
 * credentials, logs, options, sales and DEX events through Entity Framework. It turns entity rows
 * into the model types callers use, and model values back into rows. Methods do not share a
 * context or any entity. Each one looks rows up, changes tracked entities and commits them with
 * SaveChanges, so calls may come in any order; the only state they share is the error handler and
 * the dispose flag. Write methods mostly look a row up by key first and quietly save nothing when
 * it or a row it refers to is absent. Read methods copy each row field by field into new model
 * objects and fill child arrays only when there are children.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace DBDataLayerV2
{
    /// <summary>
    /// Data access facade for the kiosk database. Each public method opens its own short-lived
    /// EvtaVanDBContextV2, so no entity is shared between calls and every call sees committed data
    /// only. Most failures are passed to the ErrorHandler instead of thrown, and callers get a
    /// default value back: an empty array, an empty object, -1 or 0. A few methods swallow
    /// exceptions entirely or let them propagate; this is noted where it happens.
    /// </summary>
    public class DatabaseDataAccessV2 : IDisposable
    {
        /// <summary>
        /// One handler instance serves every method of this object. Each catch that reports a
        /// failure passes the exception object itself to it, and the method then returns its
        /// default value. The catches that swallow failures or build placeholder results do not use
        /// it.
        /// </summary>
        ErrorHandler eh = new ErrorHandler();


        #region General Operations
        /// <summary>
        /// Set by the first Dispose(bool) call, so later calls return at once and the handle is
        /// released only once.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// The only resource this object releases on Dispose. It wraps a zero handle and owns it
        /// (the second argument is true). No database context is held here, because every method
        /// disposes its own in a using block.
        /// </summary>
        private System.Runtime.InteropServices.SafeHandle handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(IntPtr.Zero, true);

        /// <summary>
        /// Public entry of the dispose pattern. It releases the handle through Dispose(true), then
        /// tells the runtime not to run a finalizer for this object, since its cleanup is already
        /// done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true when called from Dispose(). When it is false, only the flag is set and
        /// the handle is left to its own finalization. A derived class that overrides this needs to
        /// call the base version, or the handle and the flag are never handled.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                handle.Dispose();
            }

            disposed = true;
        }
        #endregion

        #region Virtual Machines

        /// <summary>
        /// Inserts a machine together with its temperature row, and both go out in the single
        /// SaveChanges at the end. The temperature row points at the machine through VM, and the
        /// machine points back through Temperature, so the two are linked before the save. If the
        /// save fails, neither row is written by this call and the handler gets the exception.
        /// </summary>
        public void AddVirtualmachine(string name, string telemeterID, string assetID, DateTime lastDex, Temperature temp = null)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = new tblVirtualMachines_VirtualMachine();
                    rec.Name = name;
                    rec.TelemeterID = telemeterID;
                    rec.AssetID = assetID;
                    rec.LastDEX = lastDex;
                    if (temp != null)
                    {
                        var tmp = new tblTempertura_Temperatura();
                        tmp.VM = rec;
                        tmp.MachineShutdown = temp.MachineShutdown;
                        tmp.MaxTempShutdown = temp.MaxTempShutdown;
                        tmp.MaxTempWarning = temp.MaxTempWarning;
                        tmp.TemperatureControlEnabled = temp.TemperatureControlEnabled;
                        tmp.TempSensorID = temp.TempSensorID;
                        tmp.WarningDuration = temp.WarningDuration;
                        rec.Temperature = tmp;
                        db.tblTemperatura.Add(tmp);
                    }
                    else
                    {
                        // Default row used when no settings are passed: control off, no shutdown
                        // and every number 0. Because of it, every machine added here has a
                        // temperature row, and GetVirtualMachine and GetTemperature find one for
                        // it.
                        var tmp = new tblTempertura_Temperatura();
                        tmp.VM = rec;
                        tmp.MachineShutdown = false;
                        tmp.MaxTempShutdown = 0;
                        tmp.MaxTempWarning = 0;
                        tmp.TemperatureControlEnabled = false;
                        tmp.TempSensorID = 0;
                        tmp.WarningDuration = 0;
                        rec.Temperature = tmp;
                        db.tblTemperatura.Add(tmp);
                    }

                    db.tblVirtualMachines.Add(rec);

                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Links existing products to a machine and creates no product rows. Each array entry is
        /// matched by ProductID alone, and no other field of the Product is read; IDs with no row
        /// are skipped. An unknown machine ID makes the call do nothing. With a known machine, a
        /// null array throws inside the try and reaches the handler before anything is saved.
        /// </summary>
        public void AddVirtualMachineProducts(int virtualMachineID, Product[] products)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblVirtualMachines.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();

                    if (rec != null)
                    {
                        
                        foreach (var product in products)
                        {
                            var temp = db.tblProducts.Where(x => x.ProductID == product.ProductID).FirstOrDefault();

                            if (temp != null)
                            {
                                // A product has a single VM, so assigning it here moves a product
                                // that belonged to another machine onto this one.
                                temp.VM = rec;
                                // Both sides of the link are set so the tracked graph agrees
                                // before the one SaveChanges after the loop writes every change
                                // together.
                                rec.Products.Add(temp);
                            }
                        }

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Changes a machine's name and telemeter ID and, when temp is given, its temperature
        /// settings. AssetID and LastDEX keep their stored values. With temp null, the temperature
        /// row is left as it is. With temp given, the existing row is overwritten, or a new one is
        /// created if the machine has none. An unknown machine ID saves nothing.
        /// </summary>
        public void UpdateVirtualMachine(int virtualMachineID, string name, string telemeterID, Temperature temp = null)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblVirtualMachines.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();
                    // Runs before the machine check, so it also runs for an unknown ID. Its result
                    // is only used when rec is found.
                    var tmp = db.tblTemperatura.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.Name = name;
                        rec.TelemeterID = telemeterID;
                        if (tmp != null)
                        {
                            if (temp != null)
                            {
                                tmp.MachineShutdown = temp.MachineShutdown;
                                tmp.MaxTempShutdown = temp.MaxTempShutdown;
                                tmp.MaxTempWarning = temp.MaxTempWarning;
                                tmp.TemperatureControlEnabled = temp.TemperatureControlEnabled;
                                tmp.TempSensorID = temp.TempSensorID;
                                tmp.WarningDuration = temp.WarningDuration;
                            }
                        }
                        else if (temp != null)
                        {
                            var newTmp = new tblTempertura_Temperatura();
                            newTmp.VM = rec;
                            newTmp.MachineShutdown = temp.MachineShutdown;
                            newTmp.MaxTempShutdown = temp.MaxTempShutdown;
                            newTmp.MaxTempWarning = temp.MaxTempWarning;
                            newTmp.TemperatureControlEnabled = temp.TemperatureControlEnabled;
                            newTmp.TempSensorID = temp.TempSensorID;
                            newTmp.WarningDuration = temp.WarningDuration;
                            rec.Temperature = newTmp;
                            db.tblTemperatura.Add(newTmp);
                        }

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Replaces a machine's product links with the products named in the array. Clear runs
        /// first and the matches are then added back. A product in both the old and the new set
        /// ends up linked, a product only in the old set is unlinked, and IDs with no row are
        /// dropped. For example, a machine linked to {1,2}, given {2,3} where 3 has no row, ends
        /// with {2}. The Clear and the re-adds go out in one SaveChanges.
        /// </summary>
        public void UpdateVirtualMachineProducts(int virtualMachineID, Product[] products)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblVirtualMachines.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();

                    if (rec != null)
                    {
                        rec.Products.Clear();

                        foreach (var product in products)
                        {
                            var temp = db.tblProducts.Where(x => x.ProductID == product.ProductID).FirstOrDefault();

                            if (temp != null)
                            {
                                temp.VM = rec;
                                rec.Products.Add(temp);
                            }
                        }

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Builds a VirtualMachine with its temperature and products. An unknown ID returns the
        /// fresh object with default fields, not null. Temp is always set, to an empty Temperature
        /// when the machine has no temperature row. Products, and each product's barcode and
        /// category arrays, are only assigned when at least one item exists, so callers have to
        /// handle their default value.
        /// </summary>
        public VirtualMachine GetVirtualMachine(int VirtualMachineID)
        {
            VirtualMachine vm = new VirtualMachine();
            List<Product> products = new List<Product>();
            List<ProductBarcode> barcodeList = new List<ProductBarcode>();
            List<ProductCategory> categoryList = new List<ProductCategory>();
            try
            {
                using (var db = new EvtaVanDBContextV2())
                {
                    // Looked up by the numeric key. AddProducts finds machines by AssetID instead.
                    var rec = db.tblVirtualMachines.Where(x => x.VirtualMachineID == VirtualMachineID).FirstOrDefault();
                    if (rec != null)
                    {
                        var temp = db.tblTemperatura.Where(x => x.VirtualMachineID == rec.VirtualMachineID).FirstOrDefault();
                        vm.VirtualMachineID = rec.VirtualMachineID;
                        vm.Name = rec.Name;
                        vm.LastDex = rec.LastDEX;
                        vm.TelemeterID = rec.TelemeterID;
                        vm.AssetID = rec.AssetID;
                        Temperature tmp = new Temperature();
                        if (temp != null)
                        {
                            tmp.MachineShutdown = temp.MachineShutdown;
                            tmp.MaxTempShutdown = temp.MaxTempShutdown;
                            tmp.MaxTempWarning = temp.MaxTempWarning;
                            tmp.TemperatureControlEnabled = temp.TemperatureControlEnabled;
                            tmp.TempSensorID = temp.TempSensorID;
                            tmp.WarningDuration = temp.WarningDuration;
                        }
                        vm.Temp = tmp;

                        // Each product is paired with queries for its barcodes and categories.
                        // Nothing runs against the database until the foreach below enumerates
                        // all, while the context is still open.
                        var all = from p in db.tblProducts.Where(x => x.VirtualMachineID == vm.VirtualMachineID)
                                  select new
                                  {
                                      pr = p,
                                      bc = db.tblProductBarcodes.Where(b => b.ProductID == p.ProductID),
                                      pc = db.tblProductCategories.Where(c => c.ProductID == p.ProductID)
                                  };

                        foreach (var product in all)
                        {
                            // The two lists are reused for every product. Clearing them at the top
                            // works only because ToArray below copies each list into a new array
                            // before the next product clears it. Assigning the lists themselves
                            // would leave every product holding the last product's items.
                            barcodeList.Clear();
                            categoryList.Clear();

                            Product newProduct = new Product();
                            newProduct.ProductID = product.pr.ProductID;
                            newProduct.Name = product.pr.Name;
                            newProduct.Selection = product.pr.Selection;
                            newProduct.Price = product.pr.Price;
                            newProduct.Tax = product.pr.Tax;
                            newProduct.PriceWithTax = product.pr.PriceWithTax;
                            newProduct.VirtualMachineID = vm.VirtualMachineID;

                            foreach (var barcode in product.bc)
                            {
                                var newBarcode = new ProductBarcode(barcode.RecordID, barcode.Product.ProductID, barcode.Barcode);
                                barcodeList.Add(newBarcode);
                            }

                            foreach (var category in product.pc)
                            {
                                // The category's ID and name are copied into a new Category, so
                                // the result holds plain values and no entity objects once the
                                // context is disposed.
                                var newCat = new ProductCategory(category.RecordID, category.Product.ProductID, new Category(category.Category.CategoryID, category.Category.Name));
                                categoryList.Add(newCat);
                            }

                            if (barcodeList.Count > 0)
                            {
                                newProduct.ProductBarcodes = barcodeList.ToArray();
                            }

                            if (categoryList.Count > 0)
                            {
                                newProduct.ProductCategories = categoryList.ToArray();
                            }

                            products.Add(newProduct);
                        }

                        if (products.Count > 0)
                        {
                            vm.Products = products.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return vm;
        }

        /// <summary>
        /// Returns every machine, built the way GetVirtualMachine builds one, with one difference:
        /// Temp stays at its default when a machine has no temperature row, instead of being an
        /// empty Temperature. New lists are made for each machine. If a failure comes partway, the
        /// handler gets it and the machines finished before it are returned.
        /// </summary>
        public VirtualMachine[] GetAllVirtualMachines()
        {
            var virtualMachines = new List<VirtualMachine>();
            try
            {
                using (var db = new EvtaVanDBContextV2())
                {
                    // The machines are read first; each machine's temperature row, and its
                    // products with their barcodes and categories, are then read by a query each,
                    // since SQLite cannot join the whole tree in one (it has no APPLY join).
                    var all = from vm in db.tblVirtualMachines.ToList()
                              select new
                              {
                                  vm,
                                  tmp = db.tblTemperatura.Where(t => t.VirtualMachineID == vm.VirtualMachineID).FirstOrDefault(),
                                  pr = from p in db.tblProducts.Where(x => vm.VirtualMachineID == x.VM.VirtualMachineID)
                                       select new
                                       {
                                           pr = p,
                                           bc = db.tblProductBarcodes.Where(b => b.ProductID == p.ProductID),
                                           pc = db.tblProductCategories.Where(c => c.ProductID == p.ProductID)
                                       }
                              };

                    foreach (var r in all)
                    {
                        VirtualMachine vm = new VirtualMachine();
                        var products = new List<Product>();
                        var barcodeList = new List<ProductBarcode>();
                        var categoryList = new List<ProductCategory>();
                        var tmp = new Temperature();

                        vm.VirtualMachineID = r.vm.VirtualMachineID;
                        vm.Name = r.vm.Name;
                        vm.LastDex = r.vm.LastDEX;
                        vm.TelemeterID = r.vm.TelemeterID;
                        vm.AssetID = r.vm.AssetID;
                        // Only this branch assigns vm.Temp, which gives the difference from
                        // GetVirtualMachine noted above.
                        if(r.tmp != null)
                        {
                            tmp.MachineShutdown = r.tmp.MachineShutdown;
                            tmp.MaxTempShutdown = r.tmp.MaxTempShutdown;
                            tmp.MaxTempWarning = r.tmp.MaxTempWarning;
                            tmp.TemperatureControlEnabled = r.tmp.TemperatureControlEnabled;
                            tmp.TempSensorID = r.tmp.TempSensorID;
                            tmp.WarningDuration = r.tmp.WarningDuration;
                            vm.Temp = tmp;
                        }
                        
                        foreach (var pro in r.pr)
                        {
                            // Cleared per product and copied by ToArray below, as in
                            // GetVirtualMachine. The lists themselves are fresh for each machine.
                            barcodeList.Clear();
                            categoryList.Clear();

                            var newProduct = new Product();
                            newProduct.ProductID = pro.pr.ProductID;
                            newProduct.Name = pro.pr.Name;
                            newProduct.Selection = pro.pr.Selection;
                            newProduct.Price = pro.pr.Price;
                            newProduct.Tax = pro.pr.Tax;
                            newProduct.PriceWithTax = pro.pr.PriceWithTax;
                            newProduct.VirtualMachineID = vm.VirtualMachineID;

                            foreach (var bcd in pro.bc)
                            {
                                var barcode = new ProductBarcode(bcd.RecordID, bcd.Product.ProductID, bcd.Barcode);
                                barcodeList.Add(barcode);
                            }

                            foreach (var cat in pro.pc)
                            {
                                var category = new ProductCategory(cat.RecordID, cat.Product.ProductID, new Category(cat.Category.CategoryID, cat.Category.Name));
                                categoryList.Add(category);
                            }

                            if (barcodeList.Count > 0)
                            {
                                newProduct.ProductBarcodes = barcodeList.ToArray();
                            }

                            if (categoryList.Count > 0)
                            {
                                newProduct.ProductCategories = categoryList.ToArray();
                            }

                            products.Add(newProduct);
                        }

                        if (products.Count > 0)
                        {
                            vm.Products = products.ToArray();
                        }

                        virtualMachines.Add(vm);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return virtualMachines.ToArray();
        }

        /// <summary>
        /// Removes the machine row found by ID; an unknown ID saves nothing. Only the machine
        /// entity is marked deleted here. No temperature, product or sale row is removed by this
        /// method itself.
        /// </summary>
        public void DeleteVirtualMachine(int VirtualMachineID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblVirtualMachines.Where(x => x.VirtualMachineID == VirtualMachineID).FirstOrDefault();
                    if (rec != null)
                    {
                        db.tblVirtualMachines.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Unlinks one product from a machine without deleting the product row. The product is
        /// found by ID alone, so the link is removed only when that product is in recVM.Products;
        /// otherwise Remove finds nothing and the save writes no change. If either ID is unknown,
        /// nothing is saved.
        /// </summary>
        public void DeleteVirtualMachineProduct(int virtualMachineID, int productID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var recVM = db.tblVirtualMachines.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();

                    if (recVM != null)
                    {
                        var recPr = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                        if (recPr != null)
                        {
                            recVM.Products.Remove(recPr);
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// RemoveRange enumerates the whole set, so every machine row is loaded into the context
        /// and marked deleted before one SaveChanges sends the deletes. The cost grows with the
        /// size of the table.
        /// </summary>
        public void DeleteAllVirtualMachines()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblVirtualMachines.RemoveRange(db.tblVirtualMachines);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        #endregion

        #region Temperature

        /// <summary>
        /// Overwrites the six settings of an existing temperature row, found by machine ID. It
        /// never creates a row, so a machine without one stays without one, and the row keeps its
        /// VirtualMachineID. When a row is found and temp is null, the first assignment throws and
        /// the handler gets the exception.
        /// </summary>
        public void UpdateTemperature(int virtualMachineID, Temperature temp)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblTemperatura.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.MachineShutdown = temp.MachineShutdown;
                        rec.MaxTempShutdown = temp.MaxTempShutdown;
                        rec.MaxTempWarning = temp.MaxTempWarning;
                        rec.TemperatureControlEnabled = temp.TemperatureControlEnabled;
                        rec.TempSensorID = temp.TempSensorID;
                        rec.WarningDuration = temp.WarningDuration;

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Reads the settings through the machine's Temperature link rather than by querying
        /// tblTemperatura, as UpdateTemperature does. An unknown machine returns an empty
        /// Temperature. When rec.Temperature is null, the first read through it throws, the handler
        /// gets the exception and the empty object is still returned. VirtualMachineID is not
        /// filled in here; GetAllTemperatures sets it.
        /// </summary>
        public Temperature GetTemperature(int virtualMachineID)
        {
            Temperature temperature = new Temperature();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblVirtualMachines.Where(x => x.VirtualMachineID == virtualMachineID).FirstOrDefault();
                    if (rec != null)
                    {
                        temperature.MachineShutdown = rec.Temperature.MachineShutdown;
                        temperature.MaxTempShutdown = rec.Temperature.MaxTempShutdown;
                        temperature.MaxTempWarning = rec.Temperature.MaxTempWarning;
                        temperature.TemperatureControlEnabled = rec.Temperature.TemperatureControlEnabled;
                        temperature.TempSensorID = rec.Temperature.TempSensorID;
                        temperature.WarningDuration = rec.Temperature.WarningDuration;
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return temperature;
        }

        /// <summary>
        /// Returns one Temperature per row of tblTemperatura, each tagged with its VirtualMachineID
        /// so callers can tell the machines apart. Rows come in whatever order the database
        /// returns.
        /// </summary>
        public Temperature[] GetAllTemperatures()
        {
            var temperatures = new List<Temperature>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblTemperatura.Select(x => x))
                    {
                        Temperature temperature = new Temperature();
                        temperature.MachineShutdown = rec.MachineShutdown;
                        temperature.MaxTempShutdown = rec.MaxTempShutdown;
                        temperature.MaxTempWarning = rec.MaxTempWarning;
                        temperature.TemperatureControlEnabled = rec.TemperatureControlEnabled;
                        temperature.TempSensorID = rec.TempSensorID;
                        temperature.WarningDuration = rec.WarningDuration;
                        temperature.VirtualMachineID = rec.VirtualMachineID;
                        temperatures.Add(temperature);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return temperatures.ToArray();
        }
        #endregion

        #region Category

        /// <summary>
        /// The caller chooses the category ID rather than the database. AddProducts, UpdateProduct
        /// and AddProductCategory later find the category by that ID. If the save fails, the
        /// handler gets the exception and nothing is added.
        /// </summary>
        public void AddCategory(int categoryID, string name)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = new tblCategories_Category();
                    rec.CategoryID = categoryID;
                    rec.Name = name;

                    db.tblCategories.Add(rec);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Only the name changes. The category is found by its ID, which is not altered, and an
        /// unknown ID saves nothing.
        /// </summary>
        public void UpdateCategory(Category category)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblCategories.Where(x => x.CategoryID == category.CategoryID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.Name = category.Name;
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Each row is copied into a new Category, in the order the database returns them.
        /// </summary>
        public Category[] GetAllCategories()
        {
            var categories = new List<Category>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblCategories.Select(x => x))
                    {
                        Category category = new Category(rec.CategoryID, rec.Name);
                        categories.Add(category);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return categories.ToArray();
        }

        /// <summary>
        /// Deletes one category by ID. Only the category entity is marked here; product-category
        /// rows that point at it are not removed by this method.
        /// </summary>
        public void DeleteCategory(int categoryID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblCategories.Where(x => x.CategoryID == categoryID).FirstOrDefault();
                    if (rec != null)
                    {
                        db.tblCategories.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads and marks every category before one SaveChanges, like the other DeleteAll methods
        /// built on RemoveRange.
        /// </summary>
        public void DeleteAllCategories()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblCategories.RemoveRange(db.tblCategories);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        #endregion

        #region Products

        /// <summary>
        /// Inserts new products under the machine whose AssetID equals the string argument; it is
        /// compared with AssetID, not with the numeric machine key. For each product it creates the
        /// product row, new barcode rows from the given texts, and product-category rows for
        /// categories that already exist, then saves. An unknown AssetID adds nothing.
        /// </summary>
        public void AddProducts(string VirtualMachineID, Product[] products)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var vm = db.tblVirtualMachines.Where(x => x.AssetID == VirtualMachineID).FirstOrDefault();
                    if (vm != null)
                    {
                        foreach (var product in products)
                        {
                            var prod = new tblProduct_Product();
                            // add foreign key
                            prod.VM = vm;
                            // ProductID comes from the caller. GetProduct, UpdateProduct and
                            // DeleteProduct later match on it together with the machine ID, and
                            // the barcode and category methods match on it alone.
                            prod.ProductID = product.ProductID;
                            prod.Name = product.Name;
                            prod.Selection = product.Selection;
                            prod.Price = product.Price;
                            prod.Tax = product.Tax;
                            prod.PriceWithTax = product.PriceWithTax;
                            // Only the Add call is inside this inner try. A failure there is
                            // dropped, and the loop still goes on to attach barcodes and
                            // categories to prod.
                            try
                            {
                                db.tblProducts.Add(prod);
                            }
                            catch
                            {

                            }
                            if (product.ProductBarcodes != null)
                            {
                                // Only the Barcode text of each input entry is read; its RecordID
                                // and ProductID are not used. Each entry becomes a new row linked
                                // to prod through both Product and prod.Barcodes.
                                foreach (var barcode in product.ProductBarcodes)
                                {
                                    var barc = new tblProductBarcodes_ProductBarcode();
                                    barc.Product = prod;
                                    barc.Barcode = barcode.Barcode;

                                    db.tblProductBarcodes.Add(barc);
                                    prod.Barcodes.Add(barc);
                                }
                            }

                            if (product.ProductCategories != null)
                            {
                                // Only category.Category.CategoryID is read. The category has to
                                // exist in tblCategories, otherwise the entry is skipped, and no
                                // category row is created here.
                                foreach (var category in product.ProductCategories)
                                {
                                    var cat = db.tblCategories.Where(x => x.CategoryID == category.Category.CategoryID).FirstOrDefault();

                                    if (cat != null)
                                    {
                                        var prodCat = new tblProductCategories_ProductCategories();

                                        prodCat.Product = prod;
                                        prodCat.Category = cat;
                                        db.tblProductCategories.Add(prodCat);
                                        prod.Categories.Add(prodCat);
                                    }

                                }
                            }

                            // Saving inside the loop commits this product, its barcodes and its
                            // category links together before the next product is built. When a
                            // later product fails, the catch ends the loop and the products saved
                            // before it stay.
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Updates a product that belongs to the given machine and rebuilds its barcode and
        /// category lists from the argument. It links only rows that already exist. Barcodes are
        /// matched by RecordID and get the new text. Category links are matched by their RecordID
        /// and also need the named category to exist. Entries that match no row are dropped, so a
        /// barcode that is new here does not appear; AddProductBarcode adds new ones.
        /// </summary>
        public void UpdateProduct(int VirtualMachineID, Product product)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.VirtualMachineID == VirtualMachineID && x.ProductID == product.ProductID).FirstOrDefault();
                    if (prod != null)
                    {
                        // Clearing before the re-adds means the product ends with exactly the rows
                        // matched from the argument. For example, stored barcodes 7 and 8 with
                        // argument barcodes 8 and 9, where 9 has no row, leave only 8, now holding
                        // the argument's text.
                        prod.Barcodes.Clear();
                        prod.Categories.Clear();

                        // Same value as the one matched in the lookup above, so the product keeps
                        // its key.
                        prod.ProductID = product.ProductID;
                        prod.Name = product.Name;
                        prod.Selection = product.Selection;
                        prod.Price = product.Price;
                        prod.Tax = product.Tax;
                        prod.PriceWithTax = product.PriceWithTax;
                        if (product.ProductBarcodes != null)
                        {
                            foreach (var barcode in product.ProductBarcodes)
                            {
                                var bc = db.tblProductBarcodes.Where(x => x.RecordID == barcode.RecordID).FirstOrDefault();

                                if (bc != null)
                                {
                                    bc.Product = prod;
                                    bc.Barcode = barcode.Barcode;

                                    prod.Barcodes.Add(bc);
                                }

                            }
                        }

                        if (product.ProductCategories != null)
                        {
                            foreach (var category in product.ProductCategories)
                            {
                                var cat = db.tblCategories.Where(x => x.CategoryID == category.Category.CategoryID).FirstOrDefault();

                                if (cat != null)
                                {
                                    // The product-category row is found by its own RecordID, and
                                    // both its product and its category are then reset. This lets
                                    // a link move to a different category, or be taken over from
                                    // another product.
                                    var prodCat = db.tblProductCategories.Where(x => x.RecordID == category.RecordID).FirstOrDefault();

                                    if (prodCat != null)
                                    {
                                        prodCat.Product = prod;
                                        prodCat.Category = cat;

                                        prod.Categories.Add(prodCat);
                                    }
                                }
                            }
                        }


                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns one product of one machine with its barcodes and categories; an unknown pair
        /// returns an empty Product. VirtualMachineID is read through the VM link. The barcode and
        /// category arrays stay unset when there are none, as in GetVirtualMachine.
        /// </summary>
        public Product GetProduct(int VirtualMachineID, int productID)
        {
            Product product = new Product();
            List<ProductBarcode> barcodeList = new List<ProductBarcode>();
            List<ProductCategory> categoryList = new List<ProductCategory>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.VirtualMachineID == VirtualMachineID && x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        // These are queries, not lists. They run when the foreach loops below
                        // enumerate them, while the context is still open.
                        var barcodes = db.tblProductBarcodes.Where(x => x.ProductID == prod.ProductID);
                        var categories = db.tblProductCategories.Where(x => x.ProductID == prod.ProductID);

                        product.ProductID = prod.ProductID;
                        product.Name = prod.Name;
                        product.Selection = prod.Selection;
                        product.Price = prod.Price;
                        product.Tax = prod.Tax;
                        product.PriceWithTax = prod.PriceWithTax;
                        product.VirtualMachineID = prod.VM.VirtualMachineID;

                        if (barcodes != null)
                        {
                            foreach (var barcode in barcodes)
                            {
                                ProductBarcode pBarcode = new ProductBarcode(barcode.RecordID, barcode.ProductID.GetValueOrDefault(), barcode.Barcode);
                                barcodeList.Add(pBarcode);
                            }
                        }

                        if (categories != null)
                        {
                            foreach (var category in categories)
                            {
                                var prodCategory = new ProductCategory(category.RecordID, category.Product.ProductID, new Category(category.Category.CategoryID, category.Category.Name));
                                categoryList.Add(prodCategory);
                            }
                        }

                        if (barcodeList.Count > 0)
                        {
                            product.ProductBarcodes = barcodeList.ToArray();
                        }

                        if (categoryList.Count > 0)
                        {
                            product.ProductCategories = categoryList.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return product;
        }

        /// <summary>
        /// Returns the products of one machine; an unknown ID gives an empty array. Each product's
        /// barcodes and categories come from the paired queries below, and the shared lists are
        /// cleared and copied per product as in GetVirtualMachine.
        /// </summary>
        public Product[] GetAllProducts(int VirtualMachineID)
        {
            var products = new List<Product>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var vm = db.tblVirtualMachines.Where(x => x.VirtualMachineID == VirtualMachineID).FirstOrDefault();
                    if (vm != null)
                    {
                        List<ProductBarcode> barcodeList = new List<ProductBarcode>();
                        List<ProductCategory> categoryList = new List<ProductCategory>();
                        var all = from pr in db.tblProducts.Where(x => x.VirtualMachineID == vm.VirtualMachineID)
                                  select new
                                  {
                                      pr,
                                      bList = db.tblProductBarcodes.Where(b => b.ProductID == pr.ProductID),
                                      cList = db.tblProductCategories.Where(c => c.ProductID == pr.ProductID)
                                  };

                        foreach (var p in all)
                        {
                            barcodeList.Clear();
                            categoryList.Clear();

                            Product product = new Product();
                            product.ProductID = p.pr.ProductID;
                            product.Name = p.pr.Name;
                            product.Selection = p.pr.Selection;
                            product.Price = p.pr.Price;
                            product.Tax = p.pr.Tax;
                            product.PriceWithTax = p.pr.PriceWithTax;
                            // .Value does not throw here. The query only returns products whose
                            // VirtualMachineID equals vm.VirtualMachineID, so the nullable column
                            // is set on every row it yields.
                            product.VirtualMachineID = p.pr.VirtualMachineID.Value;
                            foreach (var b in p.bList)
                            {
                                ProductBarcode barcode = new ProductBarcode(b.RecordID, b.ProductID.GetValueOrDefault(), b.Barcode);
                                barcodeList.Add(barcode);
                            }

                            foreach (var c in p.cList)
                            {
                                var prodCategory = new ProductCategory(c.RecordID, c.Product.ProductID, new Category(c.Category.CategoryID, c.Category.Name));
                                categoryList.Add(prodCategory);
                            }

                            if (barcodeList.Count > 0)
                            {
                                product.ProductBarcodes = barcodeList.ToArray();
                            }

                            if (categoryList.Count > 0)
                            {
                                product.ProductCategories = categoryList.ToArray();
                            }

                            products.Add(product);
                        }

                    }


                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return products.ToArray();
        }

        /// <summary>
        /// Returns every product of every machine, each tagged with its machine ID, built the same
        /// way as the per-machine overload.
        /// </summary>
        public Product[] GetAllProducts()
        {
            var products = new List<Product>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    List<ProductBarcode> barcodeList = new List<ProductBarcode>();
                    List<ProductCategory> categoryList = new List<ProductCategory>();
                    var all = from pr in db.tblProducts
                              select new
                              {
                                  pr,
                                  bList = db.tblProductBarcodes.Where(b => b.ProductID == pr.ProductID),
                                  cList = db.tblProductCategories.Where(c => c.ProductID == pr.ProductID)
                              };

                    foreach (var p in all)
                    {
                        barcodeList.Clear();
                        categoryList.Clear();

                        Product product = new Product();
                        product.ProductID = p.pr.ProductID;
                        product.Name = p.pr.Name;
                        product.Selection = p.pr.Selection;
                        product.Price = p.pr.Price;
                        product.Tax = p.pr.Tax;
                        product.PriceWithTax = p.pr.PriceWithTax;
                        // A product with no machine comes back with VirtualMachineID 0, since
                        // GetValueOrDefault turns a null into the int default.
                        product.VirtualMachineID = p.pr.VirtualMachineID.GetValueOrDefault();
                        foreach (var b in p.bList)
                        {
                            ProductBarcode barcode = new ProductBarcode(b.RecordID, b.ProductID.GetValueOrDefault(), b.Barcode);
                            barcodeList.Add(barcode);
                        }

                        foreach (var c in p.cList)
                        {
                            var prodCategory = new ProductCategory(c.RecordID, c.Product.ProductID, new Category(c.Category.CategoryID, c.Category.Name));
                            categoryList.Add(prodCategory);
                        }

                        if (barcodeList.Count > 0)
                        {
                            product.ProductBarcodes = barcodeList.ToArray();
                        }

                        if (categoryList.Count > 0)
                        {
                            product.ProductCategories = categoryList.ToArray();
                        }

                        products.Add(product);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return products.ToArray();
        }

        /// <summary>
        /// Deletes every product across all machines. Unlike most delete methods, its catch is
        /// empty: a failure does not reach the handler, and the caller cannot see that nothing was
        /// deleted.
        /// </summary>
        public void DeleteAllProducts()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblProducts.RemoveRange(db.tblProducts);
                    db.SaveChanges();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matches on both the machine and the product ID, so a product with this ID under another
        /// machine is not deleted.
        /// </summary>
        public void DeleteProduct(int VirtualMachineID, int productID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.VirtualMachineID == VirtualMachineID && x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        db.tblProducts.Remove(prod);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Marks each product of the machine deleted while the query is enumerated, then commits
        /// all the deletes in one SaveChanges. An unknown machine, or one with no products, has
        /// nothing to change.
        /// </summary>
        public void DeleteAllProducts(int VirtualMachineID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prods = db.tblProducts.Where(x => x.VirtualMachineID == VirtualMachineID);
                    foreach (var prod in prods)
                    {
                        db.tblProducts.Remove(prod);
                    }
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region ProductBarcodes

        /// <summary>
        /// Adds one new barcode row to a product found by ID alone, whatever machine it is on.
        /// Setting both pBarcode.Product and prod.Barcodes keeps the tracked graph linked on both
        /// sides before the save. An unknown product ID adds nothing. Nothing checks for existing
        /// text, so the same barcode added twice becomes two rows.
        /// </summary>
        public void AddProductBarcode(int productID, string barcode)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        var pBarcode = new tblProductBarcodes_ProductBarcode();
                        pBarcode.Product = prod;
                        pBarcode.Barcode = barcode;

                        db.tblProductBarcodes.Add(pBarcode);
                        prod.Barcodes.Add(pBarcode);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Changes only the text of the row with barcode.RecordID. Its product link stays as
        /// stored, even if barcode.ProductID names another product.
        /// </summary>
        public void UpdateProductBarcode(ProductBarcode barcode)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var currentBarcode = db.tblProductBarcodes.Where(x => x.RecordID == barcode.RecordID).FirstOrDefault();

                    if (currentBarcode != null)
                    {
                        currentBarcode.Barcode = barcode.Barcode;

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns an empty array both for an unknown product and for a product with no barcodes,
        /// so callers cannot tell these cases apart from the result.
        /// </summary>
        public ProductBarcode[] GetAllProductBarcodes(int productID)
        {
            var barcodes = new List<ProductBarcode>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        var all = db.tblProductBarcodes.Where(x => x.ProductID == prod.ProductID);
                        foreach (var b in all)
                        {
                            var barcode = new ProductBarcode(b.RecordID, b.Product.ProductID, b.Barcode);
                            barcodes.Add(barcode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }

            return barcodes.ToArray();
        }

        /// <summary>
        /// barcodeID is the barcode row's RecordID, not a product ID.
        /// </summary>
        public void DeleteProductBarcode(int barcodeID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var barcode = db.tblProductBarcodes.Where(x => x.RecordID == barcodeID).FirstOrDefault();

                    if (barcode != null)
                    {
                        db.tblProductBarcodes.Remove(barcode);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes the barcode rows themselves, not just their links. ToList copies prod.Barcodes
        /// first, so the loop does not walk a collection that the removals can change. An unknown
        /// product deletes nothing.
        /// </summary>
        public void DeleteAllProductBarcodes(int productID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        foreach (var barcode in prod.Barcodes.ToList())
                        {
                            db.tblProductBarcodes.Remove(barcode);
                        }
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region ProductCategories

        /// <summary>
        /// Creates one product-category link when both the product and the category exist; if
        /// either is missing, nothing is saved. Nothing checks for an existing link, so adding the
        /// same pair twice gives two rows, and GetAllProductCategories then returns that category
        /// twice.
        /// </summary>
        public void AddProductCategory(int productID, int categoryID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        var category = db.tblCategories.Where(x => x.CategoryID == categoryID).FirstOrDefault();
                        if (category != null)
                        {
                            var prodCategory = new tblProductCategories_ProductCategories();
                            prodCategory.Category = category;
                            prodCategory.Product = prod;

                            db.tblProductCategories.Add(prodCategory);
                            prod.Categories.Add(prodCategory);
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Points a product's category link at the category named in category.Category. The link
        /// row is found by product ID, so for a product with several categories the first row
        /// returned is the one changed, and category.RecordID plays no part. If the product, a link
        /// row or the new category is missing, nothing is saved.
        /// </summary>
        public void UpdateProductCategory(ProductCategory category)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == category.ProductID).FirstOrDefault();

                    if (prod != null)
                    {
                        var prodCategory = db.tblProductCategories.Where(x => x.ProductID == category.ProductID).FirstOrDefault();

                        if (prodCategory != null)
                        {
                            var newCategory = db.tblCategories.Where(x => x.CategoryID == category.Category.CategoryID).FirstOrDefault();

                            if (newCategory != null)
                            {
                                prodCategory.Category = newCategory;
                                db.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Each entry copies its category's ID and name through the link row's Category. An unknown
        /// product and a product with no categories both give an empty array.
        /// </summary>
        public ProductCategory[] GetAllProductCategories(int productID)
        {
            var categories = new List<ProductCategory>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        var all = db.tblProductCategories.Where(x => x.ProductID == prod.ProductID);
                        foreach (var c in all)
                        {
                            var category = new ProductCategory(c.RecordID, c.Product.ProductID, new Category(c.Category.CategoryID, c.Category.Name));
                            categories.Add(category);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return categories.ToArray();
        }

        /// <summary>
        /// Removes one link row by its RecordID. The category itself stays.
        /// </summary>
        public void DeleteProductCategory(int productCategoryID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var category = db.tblProductCategories.Where(x => x.RecordID == productCategoryID).FirstOrDefault();

                    if (category != null)
                    {
                        db.tblProductCategories.Remove(category);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes every link row of the product, while the category rows stay. The ToList copy is
        /// taken for the same reason as in DeleteAllProductBarcodes.
        /// </summary>
        public void DeleteAllProductCategories(int productID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var prod = db.tblProducts.Where(x => x.ProductID == productID).FirstOrDefault();

                    if (prod != null)
                    {
                        foreach (var cat in prod.Categories.ToList())
                        {
                            db.tblProductCategories.Remove(cat);
                        }
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region Manufacturers

        /// <summary>
        /// Only the name is set, not an ID. Nothing stops two rows with the same name, and
        /// UpdateOrAddHardwareInfo then uses the first one that matches by name.
        /// </summary>
        public void AddManufacturer(string MFGName)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = new tblManufacturer_Manufacturer();
                    rec.Name = MFGName;
                    db.tblManufactures.Add(rec);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// MFG.RecordID is matched against MFGID, and only the name changes.
        /// </summary>
        public void UpdateManufacturer(Manufacturer MFG)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblManufactures.Where(x => x.MFGID == MFG.RecordID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.Name = MFG.MFGName;
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Each row becomes a Manufacturer made from its MFGID and name.
        /// </summary>
        public Manufacturer[] GetAllManufacturers()
        {
            var manufacturers = new List<Manufacturer>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblManufactures.Select(x => x))
                    {
                        var mfg = new Manufacturer(rec.MFGID, rec.Name);
                        manufacturers.Add(mfg);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return manufacturers.ToArray();
        }

        /// <summary>
        /// Only the manufacturer entity is marked deleted; hardware information rows that point at
        /// it are not removed by this method.
        /// </summary>
        public void DeleteManufacturer(int MFGID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblManufactures.Where(x => x.MFGID == MFGID).FirstOrDefault();

                    if (rec != null)
                    {
                        db.tblManufactures.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every manufacturer and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllManufacturers()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblManufactures.RemoveRange(db.tblManufactures);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region Connection Types

        /// <summary>
        /// Only the name is stored. GetConnectionType and UpdateOrAddHardwareInfo later find the
        /// type by this text.
        /// </summary>
        public void AddConnectionType(string ConnectionTypeName)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var type = new tblConnectionTypes_Connection();
                    type.ConnectionType = ConnectionTypeName;
                    db.tblConnectionTypes.Add(type);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// connType.RecordID is matched against ConnectionID. Renaming a type changes what later
        /// lookups by name find.
        /// </summary>
        public void UpdateConnectionType(ConnectionType connType)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var type = db.tblConnectionTypes.Where(x => x.ConnectionID == connType.RecordID).FirstOrDefault();
                    if (type != null)
                    {
                        type.ConnectionType = connType.TypeName;
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every connection type through GetAllConnectionTypes and takes the first whose name
        /// is equal. The comparison is made in memory with C# string equality, so case and spaces
        /// have to match exactly. Returns null when none matches, including when the read failed
        /// and the array came back empty.
        /// </summary>
        public ConnectionType GetConnectionType(string type)
        {
            return GetAllConnectionTypes().Where(x => x.TypeName == type).FirstOrDefault();
        }

        /// <summary>
        /// Each row becomes a ConnectionType made from its ConnectionID and name.
        /// </summary>
        public ConnectionType[] GetAllConnectionTypes()
        {
            var types = new List<ConnectionType>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblConnectionTypes.Select(x => x))
                    {
                        var type = new ConnectionType(rec.ConnectionID, rec.ConnectionType);
                        types.Add(type);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return types.ToArray();
        }

        /// <summary>
        /// Deletes one connection type by ConnectionID; an unknown ID saves nothing.
        /// </summary>
        public void DeleteConnectionType(int connTypeID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var type = db.tblConnectionTypes.Where(x => x.ConnectionID == connTypeID).FirstOrDefault();

                    if (type != null)
                    {
                        db.tblConnectionTypes.Remove(type);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every connection type and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllConnectionTypes()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblConnectionTypes.RemoveRange(db.tblConnectionTypes);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        #endregion

        #region Hardware Types

        /// <summary>
        /// Hardware types are named by text. GetHardwareInfo(string) and UpdateOrAddHardwareInfo
        /// find them by this name.
        /// </summary>
        public void AddHardwareType(string HardwareTypeName)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var type = new tblHardwareTypes_Hardware();
                    type.HardwareType = HardwareTypeName;
                    db.tblHardwareTypes.Add(type);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// hwType.RecordID is matched against HardwareID, and only the name changes.
        /// </summary>
        public void UpdateHardwareType(HardwareType hwType)
        {

            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var type = db.tblHardwareTypes.Where(x => x.HardwareID == hwType.RecordID).FirstOrDefault();
                    if (type != null)
                    {
                        type.HardwareType = hwType.TypeName;
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Each row becomes a HardwareType made from its HardwareID and name.
        /// </summary>
        public HardwareType[] GetAllHardwareTypes()
        {
            var types = new List<HardwareType>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblHardwareTypes.Select(x => x))
                    {
                        var type = new HardwareType(rec.HardwareID, rec.HardwareType);
                        types.Add(type);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return types.ToArray();
        }

        /// <summary>
        /// Deletes one hardware type by HardwareID; an unknown ID saves nothing.
        /// </summary>
        public void DeleteHardwareType(int hardwareTypeID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var type = db.tblHardwareTypes.Where(x => x.HardwareID == hardwareTypeID).FirstOrDefault();

                    if (type != null)
                    {
                        db.tblHardwareTypes.Remove(type);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every hardware type and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllHardwareTypes()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblHardwareTypes.RemoveRange(db.tblHardwareTypes);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region Hardware Information

        /// <summary>
        /// Adds one hardware information record linked to an existing manufacturer, connection type
        /// and hardware type. All three lookups have to find a row; if any does not, nothing is
        /// saved and no error is reported.
        /// </summary>
        public void AddHardwareInfo(int mfgID, int connectionTypeID, int hardwareTypeID, string deviceSearchString = null, string model = null, string serialNumber = null)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var newHardware = new tblHardwareInfo_HardwareInfo();
                    var mfg = db.tblManufactures.Where(x => x.MFGID == mfgID).FirstOrDefault();
                    var cTypes = db.tblConnectionTypes.Where(x => x.ConnectionID == connectionTypeID).FirstOrDefault();
                    var hType = db.tblHardwareTypes.Where(x => x.HardwareID == hardwareTypeID).FirstOrDefault();

                    if (mfg != null
                        && cTypes != null
                        && hType != null)
                    {
                        newHardware.MFG = mfg;
                        newHardware.Connection = cTypes;
                        newHardware.Hardware = hType;
                        // Null optional texts are stored as empty strings, so rows added here give
                        // readers an empty string rather than null in these fields.
                        newHardware.DeviceSearchString = deviceSearchString == null ? "" : deviceSearchString;
                        newHardware.Model = model == null ? "" : model;
                        newHardware.SerialNumber = serialNumber == null ? "" : serialNumber;

                        db.tblHardwareInfo.Add(newHardware);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Saves the settings for one hardware type, named by text. It first creates the
        /// manufacturer, hardware type and connection type rows by name when they do not exist yet.
        /// Each created row is saved at once so that its generated ID is there for the steps after
        /// it. If a later step fails, those saved rows remain.
        /// </summary>
        public void UpdateOrAddHardwareInfo(string hwtype, string Manufacturer, string connectionType, string serial, string model, string search, string subsearch, string exclusion)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // Manufacturer, hardware type and connection are matched by name in the
                    // database query, and the first row found is used when names repeat.
                    var mfg = db.tblManufactures.Where(x => x.Name == Manufacturer).FirstOrDefault();
                    /// if no manufacturer exists with manufacturer name, create a new one
                    if (mfg == null)
                    {
                        // DbSet.Add returns the entity it was given, so mfg now refers to the
                        // tracked new row, which has its key after the SaveChanges.
                        mfg = db.tblManufactures.Add(new tblManufacturer_Manufacturer() { Name = Manufacturer });
                        db.SaveChanges();
                    }

                    var type = db.tblHardwareTypes.Where(x => x.HardwareType == hwtype).FirstOrDefault();
                    /// if no hardware type exists with hwtype name, create a new one
                    if (type == null)
                    {
                        type = db.tblHardwareTypes.Add(new tblHardwareTypes_Hardware() { HardwareType = hwtype });
                        db.SaveChanges();
                    }

                    var conn = db.tblConnectionTypes.Where(x => x.ConnectionType == connectionType).FirstOrDefault();
                    /// if no connection type exists with connection type name, create a new one
                    if (conn == null)
                    {
                        conn = db.tblConnectionTypes.Add(new tblConnectionTypes_Connection() { ConnectionType = connectionType });
                        db.SaveChanges();
                    }

                    // There is at most one hardware information row per hardware type, because the
                    // lookup uses the type alone.
                    var hwinfo = db.tblHardwareInfo.Where(x => x.HardwareID == type.HardwareID).FirstOrDefault();
                    /// if no hardware information exists for this hardwaretype id
                    if (hwinfo == null)
                    {
                        // A new record starts with only its hardware type and manufacturer. The
                        // assignments after the if fill in every field, for new and found records
                        // alike.
                        hwinfo = db.tblHardwareInfo.Add(new tblHardwareInfo_HardwareInfo() { HardwareID = type.HardwareID, MFG = mfg });
                    }
                    /// update hardware information values regardless if created or found in the database
                    hwinfo.MFG = mfg;
                    // The connection is linked by its key value rather than through the navigation
                    // property. This works because conn was saved above, or read from the table,
                    // and so has its ConnectionID.
                    hwinfo.ConnectionID = conn.ConnectionID;
                    // Serial and model are stored as given, null included, unlike AddHardwareInfo,
                    // which turns null into an empty string.
                    hwinfo.SerialNumber = serial;
                    hwinfo.Model = model;
                    // The three search texts are joined with newline characters. For example,
                    // search A, subsearch B and exclusion C give A\nB\nC. A null part becomes an
                    // empty string in the interpolation, so the stored text always holds two
                    // newlines.
                    hwinfo.DeviceSearchString = $"{search}\n{subsearch}\n{exclusion}";

                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = "";
                if (ex.GetType() == typeof(System.Data.Entity.Validation.DbEntityValidationException))
                {
                    var details = ((System.Data.Entity.Validation.DbEntityValidationException)ex).EntityValidationErrors;
                    foreach (var entity in details)
                    {
                        foreach (var validationError in entity.ValidationErrors)
                        {
                            exceptionMessage += (string.Format($"Property: {validationError.PropertyName}, Error: {validationError.ErrorMessage} | "));
                        }
                    }

                }
                else
                    exceptionMessage = ex.Message;
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Updates the text fields of one hardware information record. The lookups below follow
        /// rec's stored links, not the IDs in hwInfo, so its manufacturer, connection and hardware
        /// type stay the same. Only DeviceSearchString, Model and SerialNumber take the argument's
        /// values. An unknown RecordID saves nothing.
        /// </summary>
        public void UpdateHardwareInfo(HardwareInfo hwInfo)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblHardwareInfo.Where(x => x.RecordID == hwInfo.RecordID).FirstOrDefault();
                    if (rec != null)
                    {
                        var mfg = db.tblManufactures.Where(x => x.MFGID == rec.MFG.MFGID).FirstOrDefault();
                        var cTypes = db.tblConnectionTypes.Where(x => x.ConnectionID == rec.Connection.ConnectionID).FirstOrDefault();
                        var hType = db.tblHardwareTypes.Where(x => x.HardwareID == rec.Hardware.HardwareID).FirstOrDefault();

                        if (mfg != null
                            && cTypes != null
                            && hType != null)
                        {
                            rec.MFG = mfg;
                            rec.Connection = cTypes;
                            rec.Hardware = hType;
                            rec.DeviceSearchString = hwInfo.DeviceSearchString;
                            rec.Model = hwInfo.Model;
                            rec.SerialNumber = hwInfo.SerialNumber;

                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns one record by its RecordID; an unknown ID returns a fresh HardwareInfo with
        /// default fields.
        /// </summary>
        public HardwareInfo GetHardwareInfo(int hardwareInfoID)
        {
            HardwareInfo info = new HardwareInfo();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblHardwareInfo.Where(x => x.RecordID == hardwareInfoID).FirstOrDefault();
                    if (rec != null)
                    {
                        // The lookups go by rec's foreign key columns. When one finds no row, the
                        // three links are left unset, but the text fields below are still copied.
                        var mfg = db.tblManufactures.Where(x => x.MFGID == rec.MFGID).FirstOrDefault();
                        var cTypes = db.tblConnectionTypes.Where(x => x.ConnectionID == rec.ConnectionID).FirstOrDefault();
                        var hType = db.tblHardwareTypes.Where(x => x.HardwareID == rec.HardwareID).FirstOrDefault();

                        if (mfg != null
                            && cTypes != null
                            && hType != null)
                        {
                            // The lookups above only check that the linked rows exist. The values
                            // themselves are read back through rec's own links.
                            info.MFG = new Manufacturer(rec.MFG.MFGID, rec.MFG.Name);
                            info.ConnType = new ConnectionType(rec.Connection.ConnectionID, rec.Connection.ConnectionType);
                            info.HWType = new HardwareType(rec.Hardware.HardwareID, rec.Hardware.HardwareType);
                        }
                        info.RecordID = rec.RecordID;
                        info.DeviceSearchString = rec.DeviceSearchString;
                        info.Model = rec.Model;
                        info.SerialNumber = rec.SerialNumber;

                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return info;
        }

        /// <summary>
        /// Returns the hardware information stored for a hardware type, or null when none is stored.
        /// </summary>
        public HardwareInfo GetHardwareInfo(string hardwareType)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblHardwareInfo.Where(x => x.Hardware.HardwareType == hardwareType).FirstOrDefault();
                    if (rec != null)
                    {
                        // Builds the result with the ID-based overload, which opens a second
                        // context while this one is still open and handles its own errors. A
                        // failure there therefore returns that overload's object, not null.
                        return GetHardwareInfo(rec.RecordID);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns every hardware information record with its manufacturer, connection type and
        /// hardware type.
        /// </summary>
        public HardwareInfo[] GetAllHardwareInfo()
        {
            var infos = new List<HardwareInfo>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // The rows are read first and their lookups by a query each, since SQLite
                    // cannot join them in one (it has no APPLY join).
                    var newInfo = from hwi in db.tblHardwareInfo.ToList()
                                  select new
                                  {
                                      hwi,
                                      mfg = db.tblManufactures.Where(m => m.MFGID == hwi.MFGID).FirstOrDefault(),
                                      cType = db.tblConnectionTypes.Where(ct => ct.ConnectionID == hwi.ConnectionID).FirstOrDefault(),
                                      hwType = db.tblHardwareTypes.Where(ht => ht.HardwareID == hwi.HardwareID).FirstOrDefault()
                                  };

                    foreach (var rec in newInfo)
                    {
                        HardwareInfo info = new HardwareInfo();

                        // If any of the three lookups found no row, this dereference throws. The
                        // catch then ends the loop, and the records built before it are returned.
                        info.MFG = new Manufacturer(rec.mfg.MFGID, rec.mfg.Name);
                        info.ConnType = new ConnectionType(rec.cType.ConnectionID, rec.cType.ConnectionType);
                        info.HWType = new HardwareType(rec.hwType.HardwareID, rec.hwType.HardwareType);
                        info.RecordID = rec.hwi.RecordID;
                        info.DeviceSearchString = rec.hwi.DeviceSearchString;
                        info.Model = rec.hwi.Model;
                        info.SerialNumber = rec.hwi.SerialNumber;

                        infos.Add(info);
                    }

                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return infos.ToArray();
        }

        /// <summary>
        /// Deletes one record by RecordID; an unknown ID saves nothing.
        /// </summary>
        public void DeleteHardwareInfo(int hardwareInfoID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblHardwareInfo.Where(x => x.RecordID == hardwareInfoID).FirstOrDefault();
                    if (rec != null)
                    {
                        db.tblHardwareInfo.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every record and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllHardwareInfo()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblHardwareInfo.RemoveRange(db.tblHardwareInfo);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region Services

        /// <summary>
        /// Returns the new row's ServiceNameID, which SaveChanges fills in from the database, or -1
        /// when the insert fails. Duplicate names are not checked. InsertOrUpdateServiceCredential
        /// and GetServiceCredential(string) use the first row with a given name.
        /// </summary>
        public int AddServiceName(string name)
        {
            int newID = -1;
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var sNames = new tblServiceNames_ServiceName();
                    sNames.Name = name;

                    db.tblServiceNames.Add(sNames);
                    db.SaveChanges();

                    newID = sNames.ServiceNameID;
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return newID;
        }

        /// <summary>
        /// serviceName.RecordID is matched against ServiceNameID, and only the name changes.
        /// Credentials are linked by that ID, so they follow the new name.
        /// </summary>
        public void UpdateServiceName(ServiceName serviceName)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var recName = db.tblServiceNames.Where(x => x.ServiceNameID == serviceName.RecordID).FirstOrDefault();
                    if (recName != null)
                    {
                        recName.Name = serviceName.Name;
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Searches the credentials, not the service names, and returns the matching credential's
        /// RecordID, which is a ServiceCredentialID. A name with no credential, or no row at all,
        /// gives -1. The name comparison is exact and made in memory.
        /// </summary>
        public int GetServiceID(string name)
        {
            var cred = GetAllServiceCredentials().Where(x => x.NameOfService.Name == name).FirstOrDefault();
            if (cred == null)
                return -1;
            return cred.RecordID;
        }

        /// <summary>
        /// Each row becomes a ServiceName made from its ServiceNameID and name.
        /// </summary>
        public ServiceName[] GetAllServiceNames()
        {
            var names = new List<ServiceName>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblServiceNames.Select(x => x))
                    {
                        var name = new ServiceName(rec.ServiceNameID, rec.Name);
                        names.Add(name);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Only the name row is marked deleted. Credentials that point at it are not removed by
        /// this method.
        /// </summary>
        public void DeleteServiceName(int serviceNameID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblServiceNames.Where(x => x.ServiceNameID == serviceNameID).FirstOrDefault();

                    if (rec != null)
                    {
                        db.tblServiceNames.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every service name and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllServiceNames()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblServiceNames.RemoveRange(db.tblServiceNames);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        #region Service Credentials

        /// <summary>
        /// Inserts or updates the credential of a service named by text. It creates the service
        /// name if needed, then updates the first credential linked to that name or adds a new one.
        /// Every field, IsTestServer included, is overwritten, so null for endpoint or cert stores
        /// null. Calling it twice for one service updates the same row instead of adding a second.
        /// </summary>
        public void InsertOrUpdateServiceCredential(string service, string username, string password, string endpoint, string cert, bool isTest)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var sn = db.tblServiceNames.Where(x => x.Name == service).FirstOrDefault();
                    if (sn == null)
                    {
                        sn = new tblServiceNames_ServiceName();
                        sn.Name = service;
                        db.tblServiceNames.Add(sn);
                        // The name row is saved first so its generated ServiceNameID is there for
                        // the credential lookup and the foreign key below.
                        db.SaveChanges();
                    }

                    var cred = db.tblServiceCredentials.Where(x => x.ServiceNameID == sn.ServiceNameID).FirstOrDefault();

                    if (cred == null)
                    {
                        cred = new tblServiceCredentials_ServiceCredential();
                        // The new credential is added to the set before its fields are filled. All
                        // of them are assigned below, before the single SaveChanges, so the row is
                        // inserted complete.
                        db.tblServiceCredentials.Add(cred);


                    }
                    cred.ServiceNameID = sn.ServiceNameID;
                    cred.Username = username;
                    cred.Password = password;
                    cred.EndpointURL = endpoint;
                    cred.CertificateString = cert;
                    cred.IsTestServer = isTest;

                    db.SaveChanges();
                }

            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Adds a credential for an existing service name, given by ID; with an unknown ID nothing
        /// is saved. Unlike InsertOrUpdateServiceCredential, it does not look for an existing
        /// credential, so one service can end up with several. It also leaves IsTestServer at its
        /// default. A null certificate or endpoint is stored as an empty string.
        /// </summary>
        public void AddServiceCredential(string username, string password, int serviceNameID, string certificate = null, string endpointURL = null)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var newSCredential = new tblServiceCredentials_ServiceCredential();
                    var sName = db.tblServiceNames.Where(x => x.ServiceNameID == serviceNameID).FirstOrDefault();

                    if (sName != null)
                    {
                        newSCredential.ServiceName = sName;
                        newSCredential.CertificateString = certificate == null ? "" : certificate;
                        newSCredential.EndpointURL = endpointURL == null ? "" : endpointURL;
                        newSCredential.Password = password;
                        newSCredential.Username = username;

                        db.tblServiceCredentials.Add(newSCredential);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Overwrites the credential's service link, username, password, certificate and endpoint;
        /// IsTestServer is not changed here. Both the credential ID and
        /// sCredential.NameOfService.RecordID have to match rows, otherwise nothing is saved.
        /// </summary>
        public void UpdateServiceCredential(ServiceCredential sCredential)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblServiceCredentials.Where(x => x.ServiceCredentialID == sCredential.RecordID).FirstOrDefault();
                    if (rec != null)
                    {
                        var sName = db.tblServiceNames.Where(x => x.ServiceNameID == sCredential.NameOfService.RecordID).FirstOrDefault();
                        if (sName != null)
                        {
                            rec.ServiceName = sName;
                            rec.Username = sCredential.Username;
                            rec.Password = sCredential.Password;
                            rec.CertificateString = sCredential.CertificateString;
                            rec.EndpointURL = sCredential.EndpointURL;

                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// An unknown ID, or a credential whose service name row cannot be found, returns a fresh
        /// ServiceCredential with default fields, NameOfService included.
        /// </summary>
        public ServiceCredential GetServiceCredential(int serviceCredentialID)
        {
            ServiceCredential sCredential = new ServiceCredential();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblServiceCredentials.Where(x => x.ServiceCredentialID == serviceCredentialID).FirstOrDefault();
                    // The name lookup is skipped when rec is null, so an unknown ID does not
                    // dereference rec.
                    var sName = rec == null ? null : db.tblServiceNames.Where(x => x.ServiceNameID == rec.ServiceName.ServiceNameID).FirstOrDefault();

                    if (rec != null && sName != null)
                    {
                        sCredential.RecordID = rec.ServiceCredentialID;
                        sCredential.NameOfService = new ServiceName(sName.ServiceNameID, sName.Name);
                        sCredential.Username = rec.Username;
                        sCredential.Password = rec.Password;
                        sCredential.CertificateString = rec.CertificateString;
                        sCredential.EndpointURL = rec.EndpointURL;
                        sCredential.IsTest = rec.IsTestServer;
                    }


                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return sCredential;
        }

        /// <summary>
        /// Does not pass failures to the handler and does not return null. A missing name, a name
        /// without a credential and any exception all return an object whose NameOfService is
        /// ServiceName(0, empty). When several credentials share the name's ID, the first one found
        /// is used.
        /// </summary>
        public ServiceCredential GetServiceCredential(string serviceName)
        {
            ServiceCredential sCredential = new ServiceCredential();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var sn = db.tblServiceNames.Where(x => x.Name == serviceName).FirstOrDefault();
                    if (sn == null)
                    {
                        sCredential.NameOfService = new ServiceName(0, string.Empty);
                        return sCredential;
                    }
                    var cred = db.tblServiceCredentials.Where(x => x.ServiceNameID == sn.ServiceNameID).FirstOrDefault();
                    if (cred == null)
                    {

                        sCredential.NameOfService = new ServiceName(0, string.Empty);
                        return sCredential;
                    }


                    sCredential.NameOfService = new ServiceName(cred.ServiceNameID, cred.ServiceName.Name);
                    sCredential.Username = cred.Username;
                    sCredential.Password = cred.Password;
                    sCredential.EndpointURL = cred.EndpointURL;
                    sCredential.CertificateString = cred.CertificateString;
                    sCredential.IsTest = cred.IsTestServer;
                    return sCredential;
                }
            }
            catch (Exception)
            {
                sCredential.NameOfService = new ServiceName(0, String.Empty);
                return sCredential;
            }
        }

        /// <summary>
        /// Returns every credential with its service name. GetServiceID and GetServiceCredentials
        /// filter this array in memory.
        /// </summary>
        public ServiceCredential[] GetAllServiceCredentials()
        {
            var sCredentials = new List<ServiceCredential>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // The two from clauses with the where form an inner join on ServiceNameID. A
                    // credential whose name row is missing is left out, and a name with no
                    // credential adds nothing.
                    var all = from x in db.tblServiceCredentials
                              from y in db.tblServiceNames
                              where x.ServiceNameID == y.ServiceNameID
                              select new { sc = x, sn = y };

                    foreach (var serv in all)
                    {
                        ServiceCredential credential = new ServiceCredential();
                        credential.RecordID = serv.sc.ServiceCredentialID;
                        credential.NameOfService = new ServiceName(serv.sn.ServiceNameID, serv.sn.Name);
                        credential.Username = serv.sc.Username;
                        credential.Password = serv.sc.Password;
                        credential.CertificateString = serv.sc.CertificateString;
                        credential.EndpointURL = serv.sc.EndpointURL;
                        credential.IsTest = serv.sc.IsTestServer;
                        sCredentials.Add(credential);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return sCredentials.ToArray();
        }

        /// <summary>
        /// Returns null when no credential has the name, unlike GetServiceCredential(string), which
        /// returns a placeholder. The name comparison is exact and made in memory over all
        /// credentials.
        /// </summary>
        public ServiceCredential GetServiceCredentials(string serviceName)
        {
            return GetAllServiceCredentials().Where(x => x.NameOfService.Name == serviceName).FirstOrDefault();
        }

        /// <summary>
        /// Deletes one credential by ServiceCredentialID; the service name row stays.
        /// </summary>
        public void DeleteServiceCredential(int serviceCredentialID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblServiceCredentials.Where(x => x.ServiceCredentialID == serviceCredentialID).FirstOrDefault();

                    if (rec != null)
                    {
                        db.tblServiceCredentials.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every credential and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllServiceCredentials()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblServiceCredentials.RemoveRange(db.tblServiceCredentials);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        #endregion
        #endregion

        #region Logs

        /// <summary>
        /// The RecordID is a new random Guid made here, so two identical calls give two rows.
        /// metadata and exceptionData default to null and are stored as empty strings; the other
        /// texts are stored as given.
        /// </summary>
        public void AddLog(string logLevel, string logType, string eventLevel, DateTime timestamp, string message, string note, string metadata = null, string exceptionData = null)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var log = new tblLogs_Log();
                    log.RecordID = Guid.NewGuid();
                    log.LogLevel = logLevel;
                    log.LogType = logType;
                    log.EventLevel = eventLevel;
                    log.Timestamp = timestamp;
                    log.Message = message;
                    log.Note = note;
                    log.Metadata = metadata == null ? "" : metadata;
                    log.ExceptionData = exceptionData == null ? "" : exceptionData;

                    db.tblLogs.Add(log);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Finds the row by its Guid and overwrites every field except ExceptionData, which keeps
        /// the value written by AddLog.
        /// </summary>
        public void UpdateLog(Log log)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblLogs.Where(x => x.RecordID == log.RecordID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.EventLevel = log.EventLevel;
                        rec.LogLevel = log.LogLevel;
                        rec.LogType = log.LogType;
                        rec.Message = log.Message;
                        rec.Metadata = log.Metadata;
                        rec.Note = log.Note;
                        rec.Timestamp = log.Timestamp;

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Counts rows whose EventLevel is CRITICAL or EXCEPTION, compared as stored strings in the
        /// database. There is no try here, so a database failure reaches the caller as an exception
        /// rather than as 0.
        /// </summary>
        public int GetCriticalLogCount()
        {
            int count = 0;
            using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
            {
                count = db.tblLogs.Where(x => x.EventLevel == "CRITICAL" || x.EventLevel == "EXCEPTION").Count();
            }
            return count;
        }

        /// <summary>
        /// Counts rows whose EventLevel is WARNING. As with GetCriticalLogCount, there is no try,
        /// so failures reach the caller.
        /// </summary>
        public int GetWarningLogCount()
        {
            int count = 0;
            using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
            {
                count = db.tblLogs.Where(x => x.EventLevel == "WARNING").Count();
            }
            return count;
        }

        /// <summary>
        /// Returns the log with this Guid, or an empty Log when there is none. The try sits inside
        /// the using block, so only failures after the context is created are turned into the
        /// placeholder below; a failure creating the context reaches the caller.
        /// </summary>
        public Log GetLog(Guid LogID)
        {
            Log log;
            using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
            {
                try
                {
                    var rec = db.tblLogs.Where(x => x.RecordID == LogID).FirstOrDefault();
                    if (rec != null)
                    {
                        log = new Log(rec.RecordID, rec.LogLevel, rec.LogType, rec.EventLevel, rec.Timestamp, rec.Message, rec.Note, rec.Metadata, rec.ExceptionData);
                    }
                    else
                    {
                        log = new Log();
                    }

                    return log;
                }
                catch (Exception ex)
                {
                    // The error result has a new random Guid rather than LogID, and NOT FOUND! in
                    // its level and type fields. The exception message goes in Message and the
                    // stack trace in Note.
                    log = new Log(Guid.NewGuid(), "NOT FOUND!", "NOT FOUND!", "NOT FOUND!", DateTime.Now, ex.Message, ex.StackTrace, "", "");

                    return log;
                }
            }

        }

        /// <summary>
        /// Loads every row of tblLogs into memory. There is no OrderBy, so the order is whatever
        /// the database returns.
        /// </summary>
        public Log[] GetAllLogs()
        {
            var logs = new List<Log>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblLogs.Select(x => x))
                    {
                        Log log = new Log(rec.RecordID, rec.LogLevel, rec.LogType, rec.EventLevel, rec.Timestamp, rec.Message, rec.Note, rec.Metadata, rec.ExceptionData);
                        logs.Add(log);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return logs.ToArray();
        }

        /// <summary>
        /// Returns one page of logs plus the total row count. start is how many rows to skip and
        /// pageSize how many rows the page holds. For example, (20, 10) returns rows 21 to 30. The
        /// page always holds at least one Log; when no rows match, it holds a single empty
        /// placeholder.
        /// </summary>
        public LogList GetAllLogs
        (int start, int pageSize, bool logLevel, bool logType, bool eventLevel, bool timestamp, bool Ascending = false)
        {
            var logs = new List<Log>();
            int totalLogs = 0;
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // Logs are in time order unless a flag below sorts them otherwise, since a
                    // page can only be skipped to on sorted input.
                    var allLogs = db.tblLogs.OrderBy(x => x.Timestamp).Select(x => x);

                    // Counted before Skip and Take and with no filter, so totalLogs is the size of
                    // the whole table, not of the page.
                    totalLogs = allLogs.Count();
                    // Each OrderBy below starts a new ordering and discards the one before it.
                    // When several flags are true, only the last one checked counts, in the order
                    // logLevel, logType, eventLevel, timestamp. For example, logLevel and
                    // eventLevel both true with Ascending sort by EventLevel, then Timestamp. With
                    // no flag set, the ascending time order from above is kept, even when
                    // Ascending is false.
                    if (Ascending)
                    {
                        if (logLevel)
                        {
                            allLogs = allLogs.OrderBy(x => x.LogLevel).ThenBy(y => y.Timestamp);
                        }
                        if (logType)
                        {
                            allLogs = allLogs.OrderBy(x => x.LogType).ThenBy(y => y.Timestamp);
                        }
                        if (eventLevel)
                        {
                            allLogs = allLogs.OrderBy(x => x.EventLevel).ThenBy(y => y.Timestamp);
                        }
                        if (timestamp)
                        {
                            allLogs = allLogs.OrderBy(x => x.Timestamp);
                        }
                    }
                    else
                    {
                        if (logLevel)
                        {
                            allLogs = allLogs.OrderByDescending(x => x.LogLevel).ThenByDescending(y => y.Timestamp);
                        }
                        if (logType)
                        {
                            allLogs = allLogs.OrderByDescending(x => x.LogType).ThenByDescending(y => y.Timestamp);
                        }
                        if (eventLevel)
                        {
                            allLogs = allLogs.OrderByDescending(x => x.EventLevel).ThenByDescending(y => y.Timestamp);
                        }
                        if (timestamp)
                        {
                            allLogs = allLogs.OrderByDescending(x => x.Timestamp);
                        }
                    }

                    ///<summary>
                    ///These lines cap the list from start to start + pageSize.
                    ///To use the caps, request lists in chunks. For example, (0,10) gets the first 10 logs
                    ///then (10,10) gets the second 10, then (20.10) gets the third 10...
                    ///<summary> 
                    allLogs = allLogs.Skip(start).Take(pageSize);
                    // The query runs here. For example, with 57 logs, start 50 and pageSize 10
                    // return the last 7 rows, while start 60 returns none, which the check below
                    // turns into the placeholder.
                    foreach (var rec in allLogs)
                    {
                        Log log = new Log(rec.RecordID, rec.LogLevel, rec.LogType, rec.EventLevel, rec.Timestamp, rec.Message, rec.Note, rec.Metadata, rec.ExceptionData);
                        logs.Add(log);
                    }

                    if (logs.Count() < 1)
                    {
                        logs.Add(new Log());
                    }
                }
            }
            catch (Exception)
            {
                // Any failure gives the same single placeholder, while totalLogs keeps whatever
                // count was read before the failure, so a caller may see a count with no real
                // rows.
                logs.Clear();
                logs.Add(new Log());
            }
            return new LogList(logs.ToArray(), totalLogs);
        }

        /// <summary>
        /// Deletes one log by its Guid; an unknown ID saves nothing.
        /// </summary>
        public void DeleteLog(Guid logID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblLogs.Where(x => x.RecordID == logID).FirstOrDefault();

                    if (rec != null)
                    {
                        db.tblLogs.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes logs strictly older than date, so a log stamped exactly at date stays. The
        /// command goes straight to the database and bypasses the change tracker, so no SaveChanges
        /// is needed. {0} is sent as a parameter holding date rather than being pasted into the SQL
        /// text.
        /// </summary>
        public void DeleteLogsFromDate(DateTime date)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)db).ObjectContext.ExecuteStoreCommand("DELETE FROM tblLogs WHERE Timestamp < {0}", date);
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Sends a raw command for tblLogs straight to the database, like DeleteLogsFromDate,
        /// rather than loading and removing each row as the other DeleteAll methods do.
        /// </summary>
        public void DeleteAllLogs()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)db).ObjectContext.ExecuteStoreCommand("TRUNCATE TABLE[tblLogs]");
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region Options
        /// <summary>
        /// The caller supplies the option ID. GetOption(int), UpdateOption, UpdateOrAddOption and
        /// DeleteOption find the option by it.
        /// </summary>
        public void AddOption(int ID, string name, string value)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = new tblOptions_Option();
                    rec.OptionID = ID;
                    rec.OptionName = name;
                    rec.OptionValue = value;

                    db.tblOptions.Add(rec);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Matches on option.OptionID and overwrites the name and value. An unknown ID saves
        /// nothing; UpdateOrAddOption creates the row in that case.
        /// </summary>
        public void UpdateOption(Option option)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblOptions.Where(x => x.OptionID == option.OptionID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.OptionName = option.OptionName;
                        rec.OptionValue = option.OptionValue;

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Writes the name and value under optionID, and creates the row when no option has that
        /// ID. The parameter order is name, value, ID, unlike AddOption's ID, name, value. Failures
        /// are dropped without reaching the handler.
        /// </summary>
        public void UpdateOrAddOption(string option, string value, int optionID)
        {
            bool newOption = false;
            try
            {
                using (var db = new DBDataLayerV2.EvtaVanDBContextV2())
                {
                    var temp = db.tblOptions.Where(x => x.OptionID == optionID).FirstOrDefault();
                    if (temp == null)
                    {
                        temp = new tblOptions_Option();
                        newOption = true;
                    }
                    temp.OptionName = option;
                    temp.OptionValue = value;
                    temp.OptionID = optionID;
                    // Only a new entity is added to the set. A found one is already tracked, so
                    // SaveChanges saves its changed fields on its own.
                    if (newOption)
                        db.tblOptions.Add(temp);
                    db.SaveChanges();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each row becomes an Option made from its ID, name and value, in the database's order.
        /// </summary>
        public Option[] GetAllOptions()
        {
            var options = new List<Option>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    foreach (var rec in db.tblOptions.Select(x => x))
                    {
                        Option option = new Option(rec.OptionID, rec.OptionName, rec.OptionValue);
                        options.Add(option);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return options.ToArray();
        }

        /// <summary>
        /// Returns the option only when exactly one row has that name; the two Count() tests
        /// together mean a count of 1. With no row, or with two rows of the same name, it returns
        /// an empty Option, not null, and errors are dropped. The set is queried three times: two
        /// counts and the FirstOrDefault.
        /// </summary>
        public Option GetOption(string optionName)
        {
            Option retVal = new Option();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var all = db.tblOptions.Where(x => x.OptionName == optionName);

                    if (all.Count() >= 1 && all.Count() <= 1)
                    {
                        var rec = all.FirstOrDefault();
                        retVal.OptionID = rec.OptionID;
                        retVal.OptionName = rec.OptionName;
                        retVal.OptionValue = rec.OptionValue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Follows the same exactly-one rule as the name overload, keyed by ID. A miss, a duplicate
        /// or an error returns null rather than an empty Option, so callers have to check for null.
        /// </summary>
        public Option GetOption(int optionID)
        {
            Option retVal = null;
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var all = db.tblOptions.Where(x => x.OptionID == optionID);

                    if (all.Count() >= 1 && all.Count() <= 1)
                    {
                        retVal = new Option();
                        var rec = all.FirstOrDefault();
                        retVal.OptionID = rec.OptionID;
                        retVal.OptionName = rec.OptionName;
                        retVal.OptionValue = rec.OptionValue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Deletes one option by ID; an unknown ID saves nothing.
        /// </summary>
        public void DeleteOption(int optionID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblOptions.Where(x => x.OptionID == optionID).FirstOrDefault();
                    if (rec != null)
                    {
                        db.tblOptions.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads every option and marks it deleted before the single SaveChanges.
        /// </summary>
        public void DeleteAllOptions()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    db.tblOptions.RemoveRange(db.tblOptions);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region Sales

        /// <summary>
        /// Adds a sale into the sales table
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="VMID"></param>
        /// <param name="selection"></param>
        /// <param name="amtPaid"></param>
        /// <param name="taxApplied"></param>
        /// <param name="timeOfSale"></param>
        public void AddSale(int productID, string VMID, string selection, int amtPaid, int taxApplied, DateTime timeOfSale, int saleTypeID, long transactionID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = new tblSales_Sale();
                    // productID is stored as its decimal text; for example, 42 becomes "42". VMID
                    // is stored as given, and later matched as text by the sales queries.
                    rec.ProductID = Convert.ToString(productID);
                    rec.VirtualMachineID = VMID;
                    rec.AmountPaid = amtPaid;
                    rec.TaxApplied = taxApplied;
                    rec.TimeOfSale = timeOfSale;
                    rec.SaleTypeID = saleTypeID;
                    rec.TransactionID = transactionID;
                    rec.Selection = selection;

                    db.tblSales.Add(rec);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Updates an existing sale in the sales table, identified by saleID
        /// </summary>
        /// <param name="sale"></param>
        public void UpdateSale(Sale sale)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblSales.Where(x => x.RecordID == sale.RecordID).FirstOrDefault();
                    if (rec != null)
                    {
                        rec.ProductID = sale.ProductID;
                        rec.VirtualMachineID = sale.VirtualMachineID;
                        rec.AmountPaid = sale.AmountPaid;
                        rec.TaxApplied = sale.TaxApplied;
                        rec.TimeOfSale = sale.TimeOfSale;
                        // sale.SaleType goes into SaleTypeID, the column that getSalesByType and
                        // getSalesValueByType compare with the ESalesType number.
                        rec.SaleTypeID = sale.SaleType;
                        rec.TransactionID = sale.TransactionID;
                        rec.Selection = sale.Selection;

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns a list of all sales in the sales table
        /// </summary>
        /// <returns></returns>
        public Sale[] GetAllSales()
        {
            var sales = new List<Sale>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // All sales are loaded into memory in the database's order.
                    foreach (var rec in db.tblSales.Select(x => x))
                    {
                        Sale sale = new Sale(rec.RecordID, rec.ProductID, rec.VirtualMachineID, rec.Selection, rec.AmountPaid, rec.TaxApplied, rec.TimeOfSale, rec.SaleTypeID, rec.TransactionID);
                        sales.Add(sale);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return sales.ToArray();
        }

        /// <summary>
        /// Counts a machine's sales of one type made strictly after startDate. machID is matched
        /// against the sale's stored VirtualMachineID text. The enum is cast to its number, so
        /// eTotal matches only rows stored with type 3 and does not add cash and cashless together.
        /// Errors give 0 without reaching the handler, so 0 can mean no sales or a failure.
        /// </summary>
        public int getSalesByType(string machID, ESalesType type, DateTime startDate)
        {
            int retVal = 0;
            try
            {
                using (EvtaVanDBContextV2 dB = new EvtaVanDBContextV2())
                {

                    retVal = dB.tblSales.Where(x => x.TimeOfSale > startDate && x.VirtualMachineID == machID && x.SaleTypeID == (int)type).Count();
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }

        /// <summary>
        /// Sums AmountPaid over the same rows as getSalesByType. When no row matches, SQL SUM gives
        /// NULL, which EF cannot place in an int, so the call throws and the empty catch leaves 0.
        /// The result is therefore 0 both when there are no sales and after any failure.
        /// </summary>
        public int getSalesValueByType(string machID, ESalesType type, DateTime startDate)
        {
            int retVal = 0;
            try
            {
                using (EvtaVanDBContextV2 dB = new EvtaVanDBContextV2())
                {

                    retVal = dB.tblSales.Where(x => x.TimeOfSale > startDate && x.VirtualMachineID == machID && x.SaleTypeID == (int)type).Sum(x => x.AmountPaid);
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }

        /// <summary>
        /// Same as getSalesValueByType, but filters on the selection text instead of the sale type,
        /// so every sale type counts toward the total. An empty match also ends in the catch with
        /// 0.
        /// </summary>
        public int getSalesValue(string selection, string machID, DateTime startDate)
        {
            int retVal = 0;
            try
            {
                using (EvtaVanDBContextV2 dB = new EvtaVanDBContextV2())
                {
                    retVal = dB.tblSales.Where(x => x.Selection == selection && x.TimeOfSale > startDate && x.VirtualMachineID == machID).Sum(x => x.AmountPaid);
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }

        /// <summary>
        /// Counts the sales that getSalesValue sums. Count on an empty match returns 0 directly,
        /// without the exception path of the sums.
        /// </summary>
        public int getSalesCount(string selection, string machID, DateTime startDate)
        {
            int retVal = 0;
            try
            {
                using (EvtaVanDBContextV2 dB = new EvtaVanDBContextV2())
                {
                    retVal = dB.tblSales.Where(x => x.Selection == selection && x.TimeOfSale > startDate && x.VirtualMachineID == machID).Count();
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }
        /// <summary>
        /// deletes an existing sale from the sales table identified by saleID
        /// </summary>
        /// <param name="saleID"></param>
        public void DeleteSale(int saleID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblSales.Where(x => x.RecordID == saleID).FirstOrDefault();
                    if (rec != null)
                    {
                        db.tblSales.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes all sales from the sales table
        /// </summary>
        public void DeleteAllSales()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // RemoveRange loads every sale before marking it deleted, so the time taken
                    // grows with the table.
                    db.tblSales.RemoveRange(db.tblSales);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region DexEvents

        /// <summary>
        /// Adds a new DEX event to the dex events table
        /// </summary>
        /// <param name="telemeterID"></param>
        /// <param name="eventType"></param>
        /// <param name="timeStamp"></param>
        /// <param name="message"></param>
        public void AddDexEvent(string telemeterID, string eventType, DateTime timeStamp, string message)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = new tblDexEvents_DexEvent();
                    // The event is tied to a machine only through this telemeter ID text, the same
                    // value that AddLastDexDate and GetLastDexDate match against TelemeterID.
                    rec.TelemeterID = telemeterID;
                    rec.EventType = eventType;
                    rec.TimeStamp = timeStamp;
                    rec.Message = message;

                    db.tblDexEvents.Add(rec);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Updates an existing dex event in the dex events table
        /// </summary>
        /// <param name="dexEvent"></param>
        public void UpdateDexEvent(DexEvent dexEvent)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblDexEvents.Where(x => x.DexEventID == dexEvent.DexEventID).FirstOrDefault();
                    if (rec != null)
                    {
                        // Every field except DexEventID is overwritten; an unknown ID saves
                        // nothing.
                        rec.TelemeterID = dexEvent.TelemeterID;
                        rec.EventType = dexEvent.EventType;
                        rec.TimeStamp = dexEvent.TimeStamp;
                        rec.Message = dexEvent.Message;

                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns a list of all existing dex events in the dex event table
        /// </summary>
        /// <returns></returns>
        public DexEvent[] GetAllDexEvents()
        {
            var dexEvents = new List<DexEvent>();
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // Each row is copied into a new DexEvent, in the database's order.
                    foreach (var rec in db.tblDexEvents.Select(x => x))
                    {
                        DexEvent dexEvent = new DexEvent(rec.DexEventID, rec.TelemeterID, rec.EventType, rec.TimeStamp, rec.Message);
                        dexEvents.Add(dexEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
            return dexEvents.ToArray();
        }

        /// <summary>
        /// Deletes an existing dex event from the dex events table, identified by dexEventID
        /// </summary>
        /// <param name="dexEventID"></param>
        public void DeleteDexEvent(int dexEventID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var rec = db.tblDexEvents.Where(x => x.DexEventID == dexEventID).FirstOrDefault();
                    if (rec != null)
                    {
                        db.tblDexEvents.Remove(rec);
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes all existing dex events from the dex events table
        /// </summary>
        public void DeleteAllDexEvents()
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // Loads every DEX event and marks it deleted before the single SaveChanges.
                    db.tblDexEvents.RemoveRange(db.tblDexEvents);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                eh.HandleError(ex);
            }
        }
        #endregion

        #region LastDexTimes
        /// <summary>
        /// Updates the timestamp of a telemeters last dex in the application.
        /// Note: The machID argument used here is the telemeter ID of the machine, not the
        /// machine customerID
        /// </summary>
        /// <param name="time"></param>
        /// <param name="machID">Telemeter ID of a machine</param>
        /// <returns></returns>
        public bool AddLastDexDate(DateTime time, string machID)
        {
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    // Only a telemeter ID held by exactly one machine is updated: no match and
                    // duplicates both return false without saving. The query runs twice, once for
                    // Count and once for FirstOrDefault. Any exception also returns false without
                    // reaching the handler, so false can mean a missing machine or a failure.
                    var temp = db.tblVirtualMachines.Where(x => x.TelemeterID == machID);
                    if (temp.Count() == 1)
                    {
                        temp.FirstOrDefault().LastDEX = time;
                        db.SaveChanges();
                    }
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Attempts to retrieve the timestamp of the last dex recorded for the telemeter machID
        /// Note: The machID argument used here is the telemeter ID of the machine, not the
        /// machine customerID
        /// </summary>
        /// <param name="machID">Telemeter ID of a machine</param>
        /// <returns></returns>
        public DateTime GetLastDexDate(string machID)
        {
            // DateTime.MinValue is the miss value. It is returned for no match, for several
            // machines sharing the telemeter ID, and for any error.
            DateTime retVal = DateTime.MinValue;
            try
            {
                using (EvtaVanDBContextV2 db = new EvtaVanDBContextV2())
                {
                    var temp = db.tblVirtualMachines.Where(x => x.TelemeterID == machID);
                    if (temp.Count() == 1)
                    {
                        retVal = temp.FirstOrDefault().LastDEX;
                    }
                }
            }
            catch
            {

            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// These numbers are what AddSale and UpdateSale store in SaleTypeID, and the sales queries
        /// compare the column with the member cast to int. INVALID is 0, which is also the enum's
        /// default value.
        /// </summary>
        public enum ESalesType : int
        {
            INVALID = 0,
            eCashless = 1,
            eCash = 2,
            eTotal = 3,
        }

        /// <summary>
        /// Option IDs of the kiosk settings kept in tblOptions.
        /// </summary>
        public enum ESetupOptions : int
        {
            eDeviceID = 100,
            eTempOffset = 103,
            eLastRemoteDexDate = 105,
        }
    }

}
