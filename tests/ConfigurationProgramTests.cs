/*
 * Drives the configuration program's Selections save and its Hardware Info serial capture through
 * dlDexAccess and a device library, with no window. SaveSelections replays the save sequence:
 * service credentials, then hardware rows, then options. Clear empties the tables that sequence
 * fills, so each test starts from empty lookups. The first test saves, reads the values back
 * through a new dlDexAccess as the next start would, then saves again to check that the password
 * is kept and the kiosk ID is removed. The second test creates the MagTek reader's library, polls
 * its ID and stores it as the cashless serial.
 */
using System;
using System.IO;
using System.Linq;
using DBDataLayerV2;
using DBLayerV2Utilities.Utilities;
using KioskConfigurationUtility;
using KioskUI.Types;
using Talmemex.Devices.Readers.MagStripeReader;
using VEDataTypes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The WPF program's two jobs, through the classes its window uses, in the window's order.
    /// </summary>
    public class ConfigurationProgramTests
    {
        /// <summary>
        /// The only selection given a device library type, which the second test instantiates; the
        /// "SecurMag" that getCashlessModel later reports comes from this entry.
        /// </summary>
        static readonly KioskHardware MagTek = new KioskHardware(typeof(MagTekMagnePrintScanner), "MagTek MagnePrint Scanner", "MagStripeReader", "MagTek", "USB+DLL", "SecurMag", "POS HID", "", "", "K3MT", "");
        /// <summary>
        /// Five selections, one per hardware type; two share the model VE1015234, and the first
        /// test reads each one back by its type.
        /// </summary>
        static readonly KioskHardware[] Chosen = {
            MagTek,
            new KioskHardware(null, "Pyramid Apex", "BillValidator", "Pyramid", "USB", "Apex", "USB Serial Port", "", "PID_6001+VESB", "", ""),
            new KioskHardware(null, "VE1015234", "DexPort", "VEI", "USB", "VE1015234", "USB Serial Port", "PID_6001+VESB2", "", "", ""),
            new KioskHardware(null, "Motorola CDC USB Device", "BarcodeScanner", "Motorola", "HID", "Motorola", "Motorola CDC USB Device", "", "", "", ""),
            new KioskHardware(null, "VE1015234", "TemperatureSensorBoard", "VEI", "USB", "VE1015234", "USB Serial Port", "PID_6001+VESB1", "", "", "") };

        // The Save step of MainWindow.SaveAllChanges on the Selections tab.
        static void SaveSelections(iDataLayerWrapper access, string financialUser, string financialEndpoint, bool preserve, string oldPassword, string kioskID, bool sendDex, bool sendSales)
        {
            // The financial login is first written with the new user and a password built from it,
            // so TEST_USERNAME gives TEST_USERNAME_PASSWORD, which the first test reads back.
            access.InsertOrUpdateServiceCredential("Financial_Login", financialUser, financialUser + "_PASSWORD", financialEndpoint, "", false);
            // The loyalty service is stored with empty credentials and marked as a test service.
            access.InsertOrUpdateServiceCredential("Loyalty_Login", "", "", "https://getmore-ecc.usatech.com/soap/ps", "", true);
            // With preserve set, the row just written is read back, so its new username, endpoint,
            // certificate and test flag are kept and only the password becomes oldPassword;
            // reading before the first insert would bring back the old username and endpoint
            // instead.
            if (preserve)
            {
                var fin = access.getFinancialService();
                access.InsertOrUpdateServiceCredential("Financial_Login", fin.Username, oldPassword, fin.Endpoint, fin.Certificate, fin.IsTest);
            }
            access.InsertOrUpdateServiceCredential("Email_service", "kioskmail@mailer.example", "EMAIL_PASSWORD", "smtp.fusemail.net", "", false);
            // Every selection is saved with an empty serial; the second test fills in the MagTek
            // serial afterwards.
            foreach (var kh in Chosen)
                access.UpdateOrAddHardwareInfo(kh.Type, kh.Manufacturer, kh.ConnectionType, "", kh.Model, kh.DBSearchTerm, kh.SecondaryTerm, kh.DBExcludeTerm);
            // A null kiosk ID deletes option 100 rather than storing an empty value, and
            // GetKioskID then returns an empty string, as the second save in the first test
            // checks.
            if (kioskID != null)
                access.AddOptionData(option: "DeviceID", value: kioskID, optionID: 100);
            else
                access.RemoveOption(100);
            access.AddOptionData(option: "CloseOnHome", value: "False", optionID: 102);
            access.AddOptionData(option: "TempSensorOffset1", value: "100", optionID: 103);
            // Remote DEX is allowed when either kind of data is sent: sendDex true with sendSales
            // false gives TRUE, and both false give FALSE.
            access.AddOptionData(option: "RemoteDEXAllowed", value: sendDex || sendSales ? "TRUE" : "FALSE", optionID: 104);
            access.AddOptionData(option: "SendDEXData", value: sendDex ? "TRUE" : "FALSE", optionID: 106);
            access.AddOptionData(option: "SendSalesData", value: sendSales ? "TRUE" : "FALSE", optionID: 107);
        }

        /// <summary>
        /// Empties the service name, hardware type and option tables that SaveSelections fills, so
        /// the empty-string reads at the start of the first test hold whatever ran before.
        /// </summary>
        static void Clear()
        {
            var db = new DatabaseDataAccessV2();
            db.DeleteAllServiceNames();
            db.DeleteAllHardwareTypes();
            db.DeleteAllOptions();
        }

        // The stored choices are shown at start-up and Save writes them.
        [Fact]
        public void SelectionsAreSavedAndReadBackByTheNextStart()
        {
            Clear();
            var access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));
            // Before any save, each lookup returns an empty string rather than null.
            Assert.Equal(new[] { "", "", "", "" }, new[] { access.GetHardwareModel("BillValidator"), access.GetServiceEndpoint("Financial_Login"), access.GetKioskID(), access.getFinancialService().Endpoint });
            SaveSelections(access, "TEST_USERNAME", "https://ec-ecc.usatech.com:9443/soap/ec2", false, null, "KIOSK-42", true, false);

            // A new dlDexAccess reads the stored values again, as the next start of the program
            // would.
            access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));
            // Each selection's model is found again by its type.
            Assert.Equal(Chosen.Select(kh => kh.Model), Chosen.Select(kh => access.GetHardwareModel(kh.Type)));
            Assert.Equal(new[] { "https://ec-ecc.usatech.com:9443/soap/ec2", "https://getmore-ecc.usatech.com/soap/ps", "smtp.fusemail.net" },
                new[] { "Financial_Login", "Loyalty_Login", "Email_service" }.Select(access.GetServiceEndpoint));
            // Option 106 follows sendDex and 107 follows sendSales; 104 is TRUE because one of
            // them is; 103 holds the fixed offset "100".
            Assert.Equal(new[] { "KIOSK-42", "TRUE", "FALSE", "TRUE", "100" }, new[] { access.GetKioskID(), access.getDBOption(106), access.getDBOption(107), access.getDBOption(104), access.getDBOption(103) });
            var fin = access.getFinancialService();
            Assert.Equal(new[] { "TEST_USERNAME", "TEST_USERNAME_PASSWORD" }, new[] { fin.Username, fin.Password });

            // The second save switches to production with preserve set, passing the saved test
            // password, no kiosk ID and no data sending.
            SaveSelections(access, "PRODUCTION_USERNAME", "https://ec.usatech.com:9443/soap/ec2", true, fin.Password, null, false, false);
            fin = access.getFinancialService();
            // Username and endpoint come from the second save, the password from the first.
            Assert.Equal(new[] { "PRODUCTION_USERNAME", "TEST_USERNAME_PASSWORD", "https://ec.usatech.com:9443/soap/ec2" }, new[] { fin.Username, fin.Password, fin.Endpoint });
            Assert.Equal(new[] { "", "FALSE", "FALSE" }, new[] { access.GetKioskID(), access.getDBOption(104), access.getDBOption(106) });
            // Saving the same selections twice still leaves one BillValidator row.
            Assert.Single(new DatabaseDataAccessV2().GetAllHardwareInfo(), h => h.HWType.TypeName == "BillValidator");
        }

        // The Hardware Info tab polls the MagTek reader's serial and saves it.
        [Fact]
        public void HardwareInfoPollsAndSavesTheReaderSerial()
        {
            Clear();
            var access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));
            // The selections are saved first, so the MagTek row exists when its serial is written
            // below.
            SaveSelections(access, "TEST_USERNAME", "https://ec-ecc.usatech.com:9443/soap/ec2", false, null, null, true, true);

            // An empty file, named like the part of the expected serial after K3MT, is written to
            // the working directory before the reader library is created.
            File.WriteAllText("B47A3C21.swipes", "");
            var kh = MagTek;
            // The library is built from LibType with its parameterless constructor; the cast needs
            // that type to implement iVEHardwareComponent.
            kh.DeviceLibrary = (iVEHardwareComponent)Activator.CreateInstance(kh.LibType);
            kh.DeviceLibrary.ConfigureDevice(access);
            kh.DeviceLibrary.Access = access;
            // Before polling, the configured reader reports an empty serial.
            Assert.Equal("", kh.DeviceLibrary.DeviceSerial);
            // The entered serial is the polled ID between the hardware's prefix and suffix; the
            // asserted K3MTB47A3C21 begins with the K3MT given to MagTek.
            string entered = string.Format("{0}{1}{2}", kh.Prefix, kh.DeviceLibrary.PollDeviceForID(), kh.Suffix);
            // The update goes through the library's Access, which is the same dlDexAccess, so it
            // replaces the empty serial saved for the MagStripeReader type.
            kh.DeviceLibrary.Access.UpdateOrAddHardwareInfo(kh.Type, kh.Manufacturer, kh.ConnectionType, entered, kh.Model, kh.DBSearchTerm, kh.SecondaryTerm, kh.DBExcludeTerm);

            // The serial shows both on the library and through the cashless lookups, which read
            // the MagStripeReader row.
            Assert.Equal(new[] { "K3MTB47A3C21", "K3MTB47A3C21", "SecurMag" }, new[] { kh.DeviceLibrary.DeviceSerial, access.getCashlessSerial(), access.getCashlessModel() });
            // Given a type that is not a device library, here string, the six-argument constructor
            // leaves LibType null.
            Assert.Null(new KioskHardware(typeof(string), "Not a device", "X", "Y", "Z", "M").LibType);
        }
    }
}
