/*
 * Drives the bill validator, magnetic stripe reader, barcode scanner and temperature sensor board
 * drivers against simulated hardware and checks the events they raise and the commands they send.
 * Each driver talks to the test through a Pty on a named port, or through a swipes file for the
 * MagTek reader. Each test subscribes BlockingCollections to the driver's events before starting
 * it, so no event raised during start-up is lost. Driver commands are then read with NextLine or
 * NextByte and answered with Send or Write. The sensor board test relies on the pnp-devices.txt
 * device list and on the hardware and DEX event tables of the shared database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DBDataLayerV2;
using DBLayerV2Utilities.Utilities;
using KioskUI.Types;
using Talmemex.Devices.Readers.BarcodeScanner;
using Talmemex.Devices.Readers.MagStripeReader;
using Talmemex.FinancialManagement;
using TemperatureSensorBoard;
using VEDataTypes;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// One logging data-access object serves every test in the class; the hardware
        /// registrations the MagTek and sensor board tests need are written through it.
        /// </summary>
        readonly dlDexAccess access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));

        // The MEI driver on its acceptor library.
        [Fact]
        public void MeiValidatorEscrowsStacksAndReturnsBills()
        {
            // device is the other end of COM21: NextLine returns the next command the driver
            // wrote, and Send delivers device reports to the driver.
            using (var device = new Pty("COM21"))
            {
                // The true argument selects escrow mode, which Start announces as AUTOSTACK 0; the
                // cold start test passes false and gets AUTOSTACK 1.
                var validator = new MeiAE2812U5MValidator(true, "COM21");
                var escrowed = new BlockingCollection<int>();
                var inserted = new BlockingCollection<int>();
                var returned = new BlockingCollection<bool>();
                validator.BillEscrowed += (s, e) => escrowed.Add(e.Amount);
                validator.BillInserted += (s, e) => inserted.Add(e.Amount);
                validator.BillReturned += (s, e) => returned.Add(true);
                validator.Start();
                Assert.Equal("AUTOSTACK 0", device.NextLine());

                device.Send("ESCROW 5\n");
                // An ESCROW report raises BillEscrowed and holds the amount in EscrowValue until
                // the bill is accepted or rejected.
                Assert.Equal(5, escrowed.Next());
                Assert.Equal(5, validator.EscrowValue);
                // Accepting sends STACK, but BillInserted comes only once the device confirms with
                // STACKED.
                validator.AcceptBill();
                Assert.Equal("STACK", device.NextLine());
                device.Send("STACKED 5\n");
                Assert.Equal(5, inserted.Next());

                device.Send("ESCROW 20\n");
                Assert.Equal(20, escrowed.Next());
                // Rejecting the escrowed 20 sends RETURN, and BillReturned waits for the device's
                // RETURNED reply.
                validator.RejectBill();
                Assert.Equal("RETURN", device.NextLine());
                device.Send("RETURNED\n");
                Assert.True(returned.Next());
                validator.EnableAll();
                Assert.Equal("ENABLE", device.NextLine());
            }
        }

        [Fact]
        public void MeiValidatorColdStartOpensDisablesAndCloses()
        {
            using (var device = new Pty("COM22"))
            {
                var validator = new MeiAE2812U5MValidator(false, "COM22");
                // The cold start sets the mode and disables the acceptor. Afterwards the port is
                // closed, so EnableAll throws until Start opens it again.
                validator.HandleColdStart();
                Assert.Equal("AUTOSTACK 1", device.NextLine());
                Assert.Equal("DISABLE", device.NextLine());
                Assert.Throws<InvalidOperationException>(() => validator.EnableAll());

                // Without escrow mode the bill is already stacked, so nothing is returned.
                validator.Start();
                Assert.Equal("AUTOSTACK 1", device.NextLine());
                // RejectBill writes nothing here: the next line read is the DISABLE written by
                // DisableAll.
                validator.RejectBill();
                validator.DisableAll();
                Assert.Equal("DISABLE", device.NextLine());
            }
        }

        // The Pyramid driver: escrow debounce, credits, denomination masks, state and errors.
        [Fact]
        public void PyramidValidatorEscrowsOnceAndCreditsBills()
        {
            using (var device = new Pty("COM23"))
            {
                // This driver also takes the logger and reports amounts mapped from the device's
                // indices. In this test index 3 gives 5, index 5 gives 20 and index 1 gives 1.
                var validator = new PyramidApex7000Validator(true, access.Log, "COM23");
                var escrowed = new BlockingCollection<int>();
                var inserted = new BlockingCollection<int>();
                validator.BillEscrowed += (s, e) => escrowed.Add(e.Amount);
                validator.BillInserted += (s, e) => inserted.Add(e.Amount);
                validator.Start();

                // The device repeats its escrow report on every poll, as the acceptor does.
                int value = 0;
                // TryTake waits up to 200 ms per try, so the device keeps re-sending the report
                // for up to 50 tries until the first BillEscrowed arrives; value stays 0 if none
                // does.
                for (int i = 0; i < 50 && !escrowed.TryTake(out value, 200); i++)
                    device.Send("ESCROW 3\n");
                Assert.Equal(5, value);
                // Repeated reports of the same escrow raise no second event: escrowed is still
                // empty after the accept below.
                device.Send("ESCROW 3\nESCROW 3\n");
                Assert.Equal(5, validator.EscrowValue);
                // Accepting sends STACK and clears EscrowValue back to 0.
                validator.AcceptBill();
                Assert.Equal("STACK", device.NextLine());
                Assert.Empty(escrowed);
                Assert.Equal(0, validator.EscrowValue);

                // CREDIT 9 raises no BillInserted: the next event is the 1 from CREDIT 1. Amount
                // is therefore 5 + 20 + 1 = 26.
                device.Send("CREDIT 3\nCREDIT 5\nCREDIT 9\n");
                Assert.Equal(5, inserted.Next());
                Assert.Equal(20, inserted.Next());
                device.Send("CREDIT 1\n");
                Assert.Equal(1, inserted.Next());
                Assert.Equal(26, validator.Amount);

                string line = null;
                // The driver needs several escrow reports before it acts, so ESCROW 9 is repeated
                // until a command comes back within 200 ms.
                for (int i = 0; i < 50 && line == null; i++)
                {
                    device.Send("ESCROW 9\n");
                    line = device.NextLine(200);
                }
                // Index 9 has no denomination, so the bill is rejected and no BillEscrowed is
                // raised.
                Assert.Equal("REJECT", line);
                Assert.Empty(escrowed);
                validator.Stop();
            }
        }

        [Fact]
        public void PyramidValidatorMasksDenominationsAndReportsStateAndErrors()
        {
            using (var device = new Pty("COM24"))
            {
                var validator = new PyramidApex7000Validator(true, access.Log, "COM24");
                var states = new BlockingCollection<ValidatorState>();
                var errors = new BlockingCollection<string>();
                validator.ValidatorStateChanged += (s, e) => states.Add(e.State);
                validator.ReadError += (s, e) => errors.Add(e.ErrorMessage);
                validator.Start();

                // Each change resends the whole mask as RESET. Disabling 5 takes 4 off 127, giving
                // 123, and disabling 100 takes 64 off, giving 59. Enabling 5 adds the 4 back,
                // giving 63.
                validator.DisableValue(5);
                Assert.Equal("RESET 123", device.NextLine());
                validator.DisableValue(100);
                Assert.Equal("RESET 59", device.NextLine());
                validator.EnableValue(5);
                Assert.Equal("RESET 63", device.NextLine());
                // A value with no denomination entry throws KeyNotFoundException instead of
                // sending a mask.
                Assert.Throws<KeyNotFoundException>(() => validator.EnableValue(3));
                validator.DisableAll();
                // DisableAll first rejects any bill in escrow, then sends the empty mask.
                Assert.Equal("REJECT", device.NextLine());
                Assert.Equal("RESET 0", device.NextLine());
                validator.EnableAll();
                Assert.Equal("RESET 127", device.NextLine());

                // One Send can carry several reports; STATE 2 is raised as Accepting and ERROR as
                // a ReadError with the text after the keyword.
                device.Send("STATE 2\nERROR Bill jammed\n");
                Assert.Equal(ValidatorState.Accepting, states.Next());
                Assert.Equal("Bill jammed", errors.Next());
                validator.Stop();
                // DisableAll still returns true once the driver is stopped.
                Assert.True(validator.DisableAll());
            }
        }

        // Swipes from the MagTek reader.
        [Fact]
        public void MagTekReaderRaisesSwipesAndAnswersItsSerial()
        {
            // The file name matches the ID that PollDeviceForID returns below, which is the stored
            // serial without its first four characters. Each line holds the card data, the key
            // serial number and the masked track, separated by bars.
            File.WriteAllText("B47A3C21.swipes", ";5500=2612?|ffff0001|;5500********0004=2612?\n");
            access.UpdateOrAddHardwareInfo("MagStripeReader", "MagTek", "USB+DLL", "K3MTB47A3C21", "SecurMag", "POS HID");
            // Made as the configuration program makes it: the swipe already in the file is not raised.
            var scanner = new MagTekMagnePrintScanner();
            var swipes = new BlockingCollection<CardSwipeData>();
            scanner.MagstripeScanned += (s, e) => swipes.Add(e.Data);
            // ConfigureDevice reads the MagStripeReader registration from the database; the swipe
            // already in the file at that point is not raised.
            scanner.ConfigureDevice(access);
            long before = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

            // Two lines are appended, but only the one carrying card data raises MagstripeScanned,
            // as the Empty check below shows.
            File.AppendAllText("B47A3C21.swipes", "9f00aa|ffff9876|\n;4111=2512?|ffff1234abc|;4111********1111=2512?\n");
            var swipe = swipes.Next();
            // The key serial number comes back upper-cased. UnencryptedDataLen is the length of
            // the masked track: ;4111********1111=2512? has 23 characters.
            Assert.Equal(new object[] { ";4111=2512?", "FFFF1234ABC", 23 }, new object[] { swipe.CardData, swipe.KeySerialNumber, swipe.UnencryptedDataLen });
            // TransactionID is taken as Unix seconds at the time of the swipe, so it must fall
            // within ten minutes after the moment read before the append.
            Assert.InRange(swipe.TransactionID, before, before + 600);
            Assert.Empty(swipes);
            Assert.Equal("B47A3C21", scanner.PollDeviceForID());
            Assert.Equal("K3MTB47A3C21", scanner.DeviceSerial);
            Assert.Equal(1, scanner.ReaderType);
        }

        // The barcode scanner on a serial port.
        [Fact]
        public void BarcodeScannerRaisesOneScanPerLine()
        {
            using (var device = new Pty("COM25"))
            {
                var scanner = new ComPortScanner("COM25", access);
                var events = new BlockingCollection<string>();
                scanner.BarcodeConnected += (s, e) => events.Add("connected " + e.ErrorMessage);
                scanner.BarcodeScanned += (s, e) => events.Add(e.BarcodeString + " " + e.BarcodeData.Length);
                // Start raises BarcodeConnected with Opened in ErrorMessage once the port is open.
                scanner.Start();
                Assert.Equal("connected Opened", events.Next());

                // A \r, a \n or a \r\n each ends a scan, and empty lines raise nothing, so this
                // input gives exactly three scans. BarcodeData has as many bytes as the string has
                // characters.
                device.Send("0123\r4567\n89\r\n\r\n");
                Assert.Equal(new[] { "0123 4", "4567 4", "89 2" }, new[] { events.Next(), events.Next(), events.Next() });

                scanner.Stop();
                // The pauses give the reader time to act on Stop and on the late data; no event
                // may come after Stop.
                Thread.Sleep(500);
                device.Send("late\r");
                Thread.Sleep(500);
                Assert.Empty(events);
            }
        }

        [Fact]
        public void BarcodeScannerReportsAPortThatCannotBeOpened()
        {
            // A port name that cannot be opened raises BarcodeConnectionFailed instead of an
            // exception from Start.
            var scanner = new ComPortScanner("COM99-missing", access);
            var failed = new BlockingCollection<string>();
            scanner.BarcodeConnectionFailed += (s, e) => failed.Add(e.ErrorMessage);
            scanner.Start();
            Assert.Equal("Could not Open Port", failed.Next());
        }

        /// <summary>
        /// Builds a 14-byte board reply: 0x02, five big-endian 16-bit sensor readings in bytes 1 to
        /// 10, the door flag in byte 11, byte 12 left zero, then 0x03. For example 120 becomes 0x00
        /// 0x78 and 0xFFFF becomes 0xFF 0xFF.
        /// </summary>
        static byte[] Reply(int[] sensors, bool doorClosed)
        {
            var reply = new byte[14];
            reply[0] = 0x02;
            for (int i = 0; i < 5; i++)
            {
                reply[2 * i + 1] = (byte)(sensors[i] >> 8);
                reply[2 * i + 2] = (byte)sensors[i];
            }
            // A door flag of 1 means closed: the first poll with closed true raises DoorClose.
            reply[11] = (byte)(doorClosed ? 1 : 0);
            reply[13] = 0x03;
            return reply;
        }

        // The temperature sensor board on the port found through the device list.
        [Fact]
        public void SensorBoardReadsTemperaturesWarnsShutsDownAndReportsTheDoor()
        {
            // The board finds its port by matching the stored search term PID_6001+VESB1 against
            // this device list, which gives COM26.
            File.WriteAllLines("pnp-devices.txt", new[] { "USB Serial Port (COM26)\tFTDIBUS\\VID_0403+PID_6001+VESB1A\\0000" });
            access.UpdateOrAddHardwareInfo("TemperatureSensorBoard", "VEI", "USB", "", "VE1015234", "USB Serial Port", "PID_6001+VESB1");
            // DEX events are cleared so that the list read near the end holds only this test's
            // door events.
            new DatabaseDataAccessV2().DeleteAllDexEvents();
            var settings = new TemperatureSettings[5];
            for (int i = 0; i < 5; i++)
                settings[i] = new TemperatureSettings { TempOffset = 100, MaxTempWarn = 50, MaxTempShutdown = 80, MachineID = i + 1, MachineName = "M" + (i + 1), TemperatureControlEnabled = i == 0 };
            var device = new Pty("COM26").KeepUntilUnload();
            var events = new BlockingCollection<string>();
            // The board reads sensors and closed on every poll, so the test changes them between
            // polls to simulate the hardware.
            int[] sensors = { 120, 0xFFFF, 130, 140, 150 };
            bool closed = true;
            var board = new SensorBoard(access, settings);
            board.TemperatureWarning += (s, e) => events.Add("warning " + e.MachineID + " " + e.MachineName);
            board.TemperatureViolation += (s, e) => events.Add("violation " + e.MachineID + " " + e.MachineName);
            board.DoorOpen += (s, e) => events.Add("open");
            board.DoorClose += (s, e) => events.Add("close");
            // Each poll waits for the board's request byte A and answers it with the current
            // readings.
            Action poll = () => { Assert.Equal('A', device.NextByte()); device.Write(Reply(sensors, closed)); };

            poll();
            Assert.Equal("close", events.Next());
            // A request the board leaves unanswered is sent again once the read window ends.
            Assert.Equal('A', device.NextByte());
            poll();
            // Each reading has the offset of 100 taken off, so 120 becomes 20. 0xFFFF is kept as
            // 65535 without the offset.
            Assert.Equal(new[] { 20, 65535, 30, 40, 50 }, Array.ConvertAll(board.Temperatures, t => t.Temperature));
            Assert.Equal(new[] { 1, 1 }, new[] { board.Temperatures[0].ID, board.Temperatures[0].MachineID });

            // Durations of zero minutes: a limit is crossed once the next poll is still above it.
            sensors[0] = 160;
            // 160 gives 60, above the warning limit of 50 but below the shutdown limit of 80.
            poll();
            poll();
            Assert.Equal("warning 1 M1", events.Next());
            sensors[0] = 120;
            closed = false;
            // The door flag is 0 here, so DoorOpen is raised and DoorStatus becomes Opened.
            poll();
            Assert.Equal("open", events.Next());
            Assert.Equal(SensorBoard.DoorState.Opened, board.DoorStatus);

            // 200 gives 100, above both limits, so a violation and then a warning are raised.
            sensors[0] = 200;
            poll();
            poll();
            Assert.Equal(new[] { "violation 1 M1", "warning 1 M1" }, new[] { events.Next(), events.Next() });
            // The board asks again only once it has handled the reply before.
            poll();
            poll();
            poll();
            Assert.Empty(events);
            // The reading still updates, but limits already crossed are not reported again.
            Assert.Equal(100, board.Temperatures[0].Temperature);

            // Resetting sensor 1 lets the same violation and warning be raised again from the next
            // readings.
            board.ResetTemperatureSensor(1);
            poll();
            poll();
            poll();
            Assert.Equal(new[] { "violation 1 M1", "warning 1 M1" }, new[] { events.Next(), events.Next() });
            var dex = new DatabaseDataAccessV2().GetAllDexEvents();
            // Only the door changes are written as DEX events; the warnings and violations are
            // not.
            Assert.Equal(new[] { "DOOR_CLOSE", "DOOR_OPEN" }, Array.ConvertAll(dex, e => e.EventType));

            // The board going away ends the polling with a logged error, not the process.
            device.Dispose();
            // Waiting.Until polls until the board has logged the port failure with the port name
            // as the note.
            Assert.True(Waiting.Until(() => new DatabaseDataAccessV2().GetAllLogs().Any(l => l.Message == "Sensor board port failed" && l.Note == "COM26")));
        }
    }
}
