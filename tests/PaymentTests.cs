/*
 * Tests a kiosk credit handler end to end against a payment server hosted in-process. Kiosk writes
 * a card file for the server, stores the server's credentials and a magnetic stripe reader in the
 * kiosk database, and then builds the handler. Each handler event is turned into a line of text
 * and queued, so a test can feed a swipe and take its events in order. Swiping appends a line to a
 * swipes file whose name matches the end of the reader's serial number. Stop and Start close and
 * reopen the service host, so a test can make the service unreachable between calls.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DBDataLayerV2;
using DBLayerV2Utilities.Utilities;
using KioskUI.Types;
using Stubs.Servers;
using Talmemex.Devices.Readers.MagStripeReader;
using Talmemex.FinancialManagement;
using VEDataTypes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A kiosk's credit handler, built as the kiosk builds it, against the payment stand-in.
    /// </summary>
    sealed class Kiosk : IDisposable
    {
        /// <summary>
        /// Track data strings that Swipe feeds to the reader; each one matches a CardData entry
        /// written to cards.json in the constructor.
        /// </summary>
        public const string Credit = ";4111111111111111=25121010000000000000?";
        public const string Loyalty = ";6396212000001234=49120000000000000000?";
        public const string PoorLoyalty = ";6396212000005678=49120000000000000000?";
        const int Port = 18732;

        /// <summary>
        /// Reads the card file written in the constructor; tests inspect its Holds and Settings to
        /// see what reached the service.
        /// </summary>
        public readonly PaymentServer Server;
        public readonly dlDexAccess Access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));
        public readonly USATCreditHandler Handler;
        /// <summary>
        /// Filled by CardScanned and CardInfoAcquired, which a swipe raises in that order; Swipe
        /// takes two items from it.
        /// </summary>
        public readonly BlockingCollection<string> Scans = new BlockingCollection<string>();
        /// <summary>
        /// Filled by every other handler event, in the order raised; tests take from it with Next,
        /// which fails after ten seconds.
        /// </summary>
        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
        /// <summary>
        /// A fresh temporary folder per kiosk, holding the card file and whatever the server writes
        /// there.
        /// </summary>
        public readonly string Uploads = Path.Combine(Path.GetTempPath(), "payment-" + Guid.NewGuid());
        ServiceHost host;

        public Kiosk(string settings = "", iBillValidator validator = null, bool reachable = true)
        {
            Directory.CreateDirectory(Uploads);
            string cards = Path.Combine(Uploads, "cards.json");
            // The settings text is spliced in right after the password, so it must be empty or
            // begin with a comma. Both loyalty cards have a balance: 1000 for Loyalty and 100 for
            // PoorLoyalty.
            File.WriteAllText(cards, "{ \"Username\": \"kiosk\", \"Password\": \"secret\"" + settings + ", \"Cards\": ["
                + "{ \"CardData\": \"" + Credit + "\", \"CardType\": \"Visa\", \"FirstName\": \"Ann\", \"LastName\": \"Lee\", \"Email\": \"ann@example.com\" },"
                + "{ \"CardData\": \"" + Loyalty + "\", \"CardType\": \"MORE Prepaid\", \"Balance\": 1000, \"ConsumerId\": 77, \"CardId\": 88, \"FirstName\": \"Bo\", \"LastName\": \"Ng\", \"Email\": \"bo@example.com\" },"
                + "{ \"CardData\": \"" + PoorLoyalty + "\", \"CardType\": \"MORE Prepaid\", \"Balance\": 100, \"ConsumerId\": 78, \"CardId\": 89 } ] }");
            Server = new PaymentServer(cards, Uploads);
            // When unreachable, no host is started and the stored endpoint uses port 9 instead of
            // Port.
            if (reachable)
                Start();
            // The credential is written on every construction, so each kiosk starts from username
            // kiosk and password secret.
            Access.InsertOrUpdateServiceCredential("Financial_Login", "kiosk", "secret", "http://127.0.0.1:" + (reachable ? Port : 9) + "/ec2", "", true);
            // The serial number registered here, K3MTB47A3C21, ends in B47A3C21, the swipes file's
            // name, and also leads the names of uploaded DEX files.
            Access.UpdateOrAddHardwareInfo("MagStripeReader", "MagTek", "USB+DLL", "K3MTB47A3C21", "SecurMag", "POS HID");
            File.Delete("B47A3C21.swipes");
            // Recreated empty so that only lines appended by this kiosk's swipes are in it.
            File.WriteAllText("B47A3C21.swipes", "");
            Handler = new USATCreditHandler(new MagTekMagnePrintScanner(Access), validator, Access, new VEJobList());
            Handler.CardScanned += (s, e) => Scans.Add("scanned " + e.Type);
            Handler.CardInfoAcquired += (s, e) => Scans.Add(string.Join(" ", "info", e.Info.FirstName, e.Info.LastName, e.Info.Email, e.Info.Balance, e.Info.ConsumerID, e.Info.CardID));
            Handler.ExpectedCardScanned += (s, e) => Events.Add("expected");
            Handler.UnexpectedCardScanned += (s, e) => Events.Add("unexpected");
            Handler.ReplenishReady += (s, e) => Events.Add("ready " + e.Type);
            Handler.PaymentProcessingError += (s, e) => Events.Add("error " + e.ErrorType);
            // The fields are joined with spaces, so index 4 of the split text is the transaction
            // ID, as Authorize relies on.
            Handler.CardAuthorizationComplete += (s, e) => Events.Add(string.Join(" ", "authorized", (int)e.ReturnCode, e.CardType, e.Amount, e.TransactionID));
            Handler.SaleCompleted += (s, e) => Events.Add(string.Join(" ", "sold", (int)e.ReturnCode, e.Amount, e.TransactionID, e.PurchasedItems.TransactionID, e.PurchasedItems.Products.Length));
            Handler.RefillCompleted += (s, e) => Events.Add(string.Join(" ", "refilled", e.ReturnCode, e.Type, e.Amount));
        }

        public void Start()
        {
            // Start can follow Stop; each call opens a new host on the same port.
            host = Program.StartPayment(Port, Server);
        }

        public void Stop()
        {
            host.Close();
        }

        /// <summary>Swipes a card and waits for the events that every swipe raises.</summary>
        public string Swipe(string card)
        {
            File.AppendAllText("B47A3C21.swipes", card + "|FFFF9876543210E00001|;4111********1111=2512?\n");
            return Scans.Next() + ", " + Scans.Next();
        }

        /// <summary>Swipes a card for an authorization of the amount; answers its transaction ID.</summary>
        public long Authorize(string card, int amount)
        {
            Handler.Mode = OperationMode.AUTHORIZE;
            Handler.AuthAmount = amount;
            Swipe(card);
            Assert.Equal("expected", Events.Next());
            // Takes the authorized event and parses its transaction ID; "authorized 2 CREDIT_DEBIT
            // 100 17" would answer 17.
            return long.Parse(Events.Next().Split(' ')[4]);
        }

        public void Dispose()
        {
            // host stays null when the kiosk was built unreachable and Start was never called.
            if (host != null)
                host.Close();
        }
    }

    public class PaymentTests
    {
        /// <summary>
        /// Two Water at 1.00 with tax 0.08 and one Cola at 1.50 with tax 0.12: 2×1.08 + 1.62 =
        /// 3.78, the total the settlement tests expect in cents.
        /// </summary>
        static SalesTransaction Items()
        {
            var sale = new SalesTransaction(0, DateTime.Now);
            sale.addToList(new SalesItem(2, 1.00, 0.08, "A1", "Water", "11", "7"));
            sale.addToList(new SalesItem(1, 1.50, 0.12, "B1", "Cola", "13", "7"));
            return sale;
        }

        // Swipes are handled by mode, with the processor's card info.
        [Fact]
        public void SwipesAreHandledByMode()
        {
            using (var kiosk = new Kiosk())
            {
                // The info line echoes the Loyalty entry in cards.json, so the name, email,
                // balance and IDs came back from the service.
                Assert.Equal("scanned MORE, info Bo Ng bo@example.com 1000 77 88", kiosk.Swipe(Kiosk.Loyalty));
                Assert.Equal("unexpected", kiosk.Events.Next());

                // The handler caches the card after raising the event; the next swipe, here in
                // BATCH mode, is handled once that is done.
                kiosk.Handler.Mode = OperationMode.INFO;
                kiosk.Swipe(Kiosk.Credit);
                kiosk.Swipe(Kiosk.Loyalty);
                Assert.Equal(new[] { "expected", "expected" }, new[] { kiosk.Events.Next(), kiosk.Events.Next() });
                // setCachedData answers false in INFO mode here but true in REPLENISH mode below.
                Assert.False(kiosk.Handler.setCachedData(new CardSwipeData()));
                kiosk.Handler.Mode = OperationMode.BATCH;
                kiosk.Swipe(Kiosk.Credit);
                Assert.Equal("unexpected", kiosk.Events.Next());

                kiosk.Handler.Mode = OperationMode.REPLENISH;
                Assert.True(kiosk.Handler.setCachedData(new CardSwipeData()));
                kiosk.Handler.Mode = OperationMode.REPLENISH;
                kiosk.Swipe(Kiosk.Loyalty);
                kiosk.Swipe(Kiosk.Credit);
                // REPLENISH takes two cards, here the loyalty card and then the credit card; only
                // after both is ready raised, naming the card to pay with.
                Assert.Equal(new[] { "expected", "expected", "ready CREDIT" }, new[] { kiosk.Events.Next(), kiosk.Events.Next(), kiosk.Events.Next() });
                kiosk.Swipe(Kiosk.Credit);
                // A third swipe once both cards are held is unexpected, yet ready is raised again.
                Assert.Equal(new[] { "unexpected", "ready CREDIT" }, new[] { kiosk.Events.Next(), kiosk.Events.Next() });

                kiosk.Handler.Mode = OperationMode.REPLENISH;
                kiosk.Swipe(Kiosk.Credit);
                kiosk.Swipe(Kiosk.Loyalty);
                Assert.Equal(new[] { "expected", "expected", "ready CREDIT" }, new[] { kiosk.Events.Next(), kiosk.Events.Next(), kiosk.Events.Next() });

                kiosk.Handler.Mode = OperationMode.REPLENISH_CASH;
                kiosk.Swipe(Kiosk.Loyalty);
                Assert.Equal("expected", kiosk.Events.Next());
                // Cash can be added after a single loyalty card swipe in REPLENISH_CASH.
                Assert.Equal(FinancialResult.RES_OK, kiosk.Handler.AddCreditCash(200, Items()));
            }
        }

        [Fact]
        public void ASwipeWithTheServiceOutOfReachIsANetworkFailure()
        {
            using (var kiosk = new Kiosk(reachable: false))
            {
                // With no service the names are empty, the email field reads Invalid and the
                // numbers are zero.
                Assert.Equal("scanned NA, info   Invalid 0 0 0", kiosk.Swipe(Kiosk.Credit));
                Assert.Equal(new[] { "error NETWORK_FAILURE", "unexpected" }, new[] { kiosk.Events.Next(), kiosk.Events.Next() });
            }
        }

        // Authorization holds the amount and the fee; a loyalty card short of funds is refused
        // without a call.
        [Fact]
        public void AuthorizationHoldsAmountAndFee()
        {
            using (var kiosk = new Kiosk())
            {
                kiosk.Handler.Mode = OperationMode.AUTHORIZE;
                kiosk.Handler.AuthAmount = 300;
                kiosk.Handler.AuthFee = 25;
                kiosk.Swipe(Kiosk.Credit);
                Assert.Equal("expected", kiosk.Events.Next());
                string[] authorized = kiosk.Events.Next().Split(' ');
                // The amount held is AuthAmount plus AuthFee: 300 + 25 = 325, with return code 2.
                Assert.Equal(new[] { "authorized", "2", "CREDIT_DEBIT", "325" }, authorized.Take(4));
                // The server holds exactly that amount under the transaction ID the event
                // reported.
                Assert.Equal(325, kiosk.Server.Holds[long.Parse(authorized[4])].Amount);
                kiosk.Swipe(Kiosk.Loyalty);
                // Once authorized, a further swipe is unexpected.
                Assert.Equal("unexpected", kiosk.Events.Next());

                kiosk.Handler.Mode = OperationMode.AUTHORIZE;
                kiosk.Swipe(Kiosk.PoorLoyalty);
                Assert.Equal("expected", kiosk.Events.Next());
                // PoorLoyalty's balance of 100 is below 325, so the handler answers code 56
                // itself; the single hold shows no second call reached the server.
                Assert.StartsWith("authorized 56 MORE 325", kiosk.Events.Next());
                Assert.Single(kiosk.Server.Holds);
            }
        }

        [Fact]
        public void AStaleTransactionIDIsCorrectedOnceAndRetried()
        {
            // Unix seconds now plus 100000, so the server's last transaction ID is ahead of any ID
            // the handler can derive from the clock.
            long last = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds + 100000;
            using (var kiosk = new Kiosk(", \"LastTranId\": " + last))
            {
                kiosk.Handler.Mode = OperationMode.AUTHORIZE;
                kiosk.Handler.AuthAmount = 100;
                kiosk.Swipe(Kiosk.Loyalty);
                Assert.Equal("expected", kiosk.Events.Next());
                // The first attempt is refused; the retry uses last + 1, and only that ID has a
                // hold at the server.
                Assert.Equal("authorized 2 MORE 100 " + (last + 1), kiosk.Events.Next());
                Assert.Equal(new[] { last + 1 }, kiosk.Server.Holds.Keys);
            }
        }

        // The authorized sale is settled, and a settlement that fails is retried.
        [Fact]
        public void FinalizingPaymentSettlesTheAuthorizedSale()
        {
            using (var kiosk = new Kiosk())
            {
                long tranID = kiosk.Authorize(Kiosk.Loyalty, 500);
                // The fee of 0.25 is added to the item total: 3.78 + 0.25 = 4.03, settled as 403.
                Assert.True(kiosk.Handler.creditFinalizePayment(Items(), 0.25));
                // The sale keeps the authorization's transaction ID, and the purchased items carry
                // it too.
                Assert.Equal(string.Join(" ", "sold 2 403", tranID, tranID, 2), kiosk.Events.Next());
                Assert.Equal(403, kiosk.Server.Holds[tranID].Settled);
                // The card's balance falls from 1000 by the settled 403 to 597.
                Assert.Equal(597, kiosk.Server.Settings.Cards[1].Balance);
                // A second finalize with an empty sale answers false.
                Assert.False(kiosk.Handler.creditFinalizePayment(new SalesTransaction(), 0));
            }
        }

        [Fact]
        public void ASettlementThatFailsIsRetriedUntilTheServiceAcceptsIt()
        {
            using (var kiosk = new Kiosk())
            {
                long tranID = kiosk.Authorize(Kiosk.Credit, 500);
                // The service is stopped after authorizing, so the settlement call below fails.
                kiosk.Stop();
                var db = new DatabaseDataAccessV2();
                // The cutoff of DateTime.MaxValue is later than any log row, so the wait below
                // cannot match an entry from an earlier run.
                db.DeleteLogsFromDate(DateTime.MaxValue);
                // Raised to VERBOSE before finalizing, as the wait below looks for a verbose log
                // message.
                kiosk.Access.Log.SetLogLevel(LoggingLevel.VERBOSE);
                // Finalizing still answers true even though the service cannot be reached.
                Assert.True(kiosk.Handler.creditFinalizePayment(Items(), 0));
                // The delayed job's log entry shows a retry is queued before the service is
                // brought back.
                Assert.True(Waiting.Until(() => db.GetAllLogs().Any(l => l.Message == "Attempting Payment Delay Job")));
                kiosk.Start();
                // The handler retries every 30 seconds.
                for (int i = 0; i < 90 && kiosk.Server.Holds[tranID].Settled == 0; i++)
                    Thread.Sleep(1000);
                // No fee is passed here, so the settled amount is the item total alone, 378.
                Assert.Equal(378, kiosk.Server.Holds[tranID].Settled);
                // The retried settlement raises no event, so nothing is left queued.
                Assert.Empty(kiosk.Events);
            }
        }

        /// <summary>
        /// Its first run throws and later runs finish it; setting Runs to 1 beforehand makes the
        /// first run succeed.
        /// </summary>
        sealed class FailingOnceJob : iDelayedExecution
        {
            public int Runs;
            public bool JobFinished { get; private set; }
            /// <summary>
            /// MinValue puts the next try in the past, so the job is always due.
            /// </summary>
            public DateTime AllowNextTry { get { return DateTime.MinValue; } }

            public void DoTask()
            {
                if (++Runs == 1)
                    throw new InvalidOperationException("service down");
                JobFinished = true;
            }
        }

        [Fact]
        public void AJobThatThrowsIsRetriedAndTheJobsAfterItRun()
        {
            var failing = new FailingOnceJob();
            var next = new FailingOnceJob { Runs = 1 };
            var jobs = new VEJobList();
            jobs.addJob(failing);
            jobs.addJob(next);
            Assert.True(Waiting.Until(() => failing.JobFinished && next.JobFinished));
            // Two runs show the thrown job was tried again exactly once, and next still finished.
            Assert.Equal(2, failing.Runs);
        }

        // Leaving a mode with an open authorization cancels it at the service.
        [Fact]
        public void LeavingAModeCancelsTheOpenAuthorization()
        {
            using (var kiosk = new Kiosk())
            {
                long first = kiosk.Authorize(Kiosk.Credit, 100);
                // Setting the mode again while an authorization is open cancels that hold at the
                // server.
                kiosk.Handler.Mode = OperationMode.AUTHORIZE;
                Assert.True(kiosk.Server.Holds[first].Cancelled);

                long second = kiosk.Authorize(Kiosk.Credit, 100);
                // Cancels the second hold and sets the mode to IDLE.
                kiosk.Handler.CancelTransactionSetIDLE();
                Assert.True(kiosk.Server.Holds[second].Cancelled);
                Assert.Equal(OperationMode.IDLE, kiosk.Handler.Mode);
                kiosk.Handler.Mode = OperationMode.INFO;
                // Leaving IDLE for INFO cancels nothing more, so the count stays at two.
                Assert.Equal(2, kiosk.Server.Holds.Values.Count(h => h.Cancelled));
            }
        }

        // A loyalty card is replenished by card and by cash.
        [Fact]
        public void LoyaltyCardsAreReplenishedByCardAndByCash()
        {
            using (var kiosk = new Kiosk())
            {
                // Before any card is swiped, adding cash is refused as an invalid card.
                Assert.Equal(FinancialResult.RES_INVALID_CARD, kiosk.Handler.AddCreditCash(200, Items()));
                kiosk.Handler.Mode = OperationMode.REPLENISH;
                kiosk.Swipe(Kiosk.Loyalty);
                kiosk.Swipe(Kiosk.Credit);
                Assert.Equal(new[] { "expected", "expected", "ready CREDIT" }, new[] { kiosk.Events.Next(), kiosk.Events.Next(), kiosk.Events.Next() });
                kiosk.Handler.AddCredit(500);
                // AddCredit takes the amount from the credit card held in REPLENISH and adds it to
                // the loyalty card: 1000 + 500 = 1500.
                Assert.Equal("refilled RES_OK Credit 500", kiosk.Events.Next());
                Assert.Equal(1500, kiosk.Server.Settings.Cards[1].Balance);
                kiosk.Stop();
                kiosk.Handler.AddCredit(500);
                // With the service stopped, the refill reports RES_FAILED rather than throwing.
                Assert.Equal("refilled RES_FAILED Credit 500", kiosk.Events.Next());
                kiosk.Start();

                kiosk.Handler.Mode = OperationMode.REPLENISH_CASH;
                kiosk.Swipe(Kiosk.PoorLoyalty);
                // Takes the expected event of the swipe without checking it.
                kiosk.Events.Next();
                var items = Items();
                Assert.Equal(FinancialResult.RES_OK, kiosk.Handler.AddCreditCash(200, items));
                Assert.Equal("refilled RES_OK Cash 200", kiosk.Events.Next());
                // PoorLoyalty's balance of 100 plus the 200 in cash is 300.
                Assert.Equal(300, kiosk.Server.Settings.Cards[2].Balance);
                Assert.True(items.SaleTime > DateTime.Now.AddMinutes(-1));
            }
        }

        // New credentials from the service replace the stored ones at start-up.
        [Fact]
        public void NewCredentialsReplaceTheStoredOnesAtStartUp()
        {
            // The service answers new credentials, which the handler stores in place of kiosk and
            // secret while keeping the endpoint and test flag.
            using (var kiosk = new Kiosk(", \"NewUsername\": \"kiosk2\", \"NewPassword\": \"rotated\""))
            {
                var stored = kiosk.Access.getFinancialService();
                Assert.Equal(new object[] { "kiosk2", "rotated", "http://127.0.0.1:18732/ec2", true }, new object[] { stored.Username, stored.Password, stored.Endpoint, stored.IsTest });
                // The swipe with the rotated credentials still gets a response from the service.
                kiosk.Swipe(Kiosk.Loyalty);
                Assert.Equal("unexpected", kiosk.Events.Next());
            }
            // A new kiosk writes secret again in its constructor, so the rotation does not carry
            // over.
            using (var kiosk = new Kiosk())
                Assert.Equal("secret", kiosk.Access.getFinancialService().Password);
        }

        // A DEX file is uploaded with its header line.
        [Fact]
        public void DexFilesAreUploadedWithTheirHeader()
        {
            using (var kiosk = new Kiosk())
            {
                // The file name holds the reader's serial and the given ID, followed by text the
                // glob matches with a wildcard.
                Assert.True(kiosk.Handler.UploadDex("TEL-101", "DXS*VEI0000001*VA*V0/6*1\r\nDXE*1*1\r\n", "-A"));
                string file = Directory.GetFiles(kiosk.Uploads, "K3MTB47A3C21-DEX-TEL-101-*").Single();
                // Splits only at the first newline, so the DEX body keeps its own CRLF line ends.
                string[] lines = File.ReadAllText(file).Split(new[] { Environment.NewLine }, 2, StringSplitOptions.None);
                // The header names the serial and the suffix passed, then two six-digit groups,
                // and ends with SCHEDULED.
                Assert.Matches(@"^DEX-K3MTB47A3C21-A-\d{6}-\d{6}-SCHEDULED$", lines[0]);
                Assert.Equal("DXS*VEI0000001*VA*V0/6*1\r\nDXE*1*1\r\n", lines[1]);
            }
        }

        // Cash through the handler from a bill validator.
        [Fact]
        public void BillsFromTheValidatorAddUpAndAreRecorded()
        {
            // The pty links COM27 in the working folder, where the validator opens it.
            using (var device = new Pty("COM27"))
            {
                var validator = new MeiAE2812U5MValidator(true, "COM27");
                validator.Start();
                // The validator's first command on start is AUTOSTACK 0.
                Assert.Equal("AUTOSTACK 0", device.NextLine());
                // Clears earlier DEX events, so each denomination's count starts at zero.
                new DatabaseDataAccessV2().DeleteAllDexEvents();
                using (var kiosk = new Kiosk(validator: validator))
                {
                    var bills = new BlockingCollection<string>();
                    kiosk.Handler.BillEscrowed += (s, e) => bills.Add("escrowed " + e.Amount);
                    kiosk.Handler.BillInserted += (s, e) => bills.Add("inserted " + e.Amount);

                    device.Send("ESCROW 5\n");
                    Assert.Equal("escrowed 5", bills.Next());
                    Assert.Equal(5, kiosk.Handler.EscrowAmount);
                    // Accepting the escrowed bill sends STACK to the device.
                    kiosk.Handler.AcceptBill();
                    Assert.Equal("STACK", device.NextLine());
                    device.Send("STACKED 5\nSTACKED 20\n");
                    Assert.Equal(new[] { "inserted 5", "inserted 20" }, new[] { bills.Next(), bills.Next() });
                    // Stacked bills add up: 5 + 20 = 25.
                    Assert.Equal(25, kiosk.Handler.ValidatorAmount);
                    // Each stacked bill records a DEX event for its denomination; the wait covers
                    // the write of the later one.
                    Assert.True(Waiting.Until(() => kiosk.Access.getDEXEventCount("0", DateTime.Now.AddMinutes(-5), DEXEventTypes.DEX_BILL_ADDED_20) == 1));
                    Assert.Equal(1, kiosk.Access.getDEXEventCount("0", DateTime.Now.AddMinutes(-5), DEXEventTypes.DEX_BILL_ADDED_5));
                    // Consuming the validator's cash sets the amount back to zero.
                    kiosk.Handler.ConsumeValidatorCash();
                    Assert.Equal(0, kiosk.Handler.ValidatorAmount);

                    kiosk.Handler.RejectBill();
                    Assert.Equal("RETURN", device.NextLine());
                    Assert.True(kiosk.Handler.EnableValidator());
                    Assert.Equal("ENABLE", device.NextLine());
                    Assert.True(kiosk.Handler.DisableValidator());
                    Assert.Equal("DISABLE", device.NextLine());
                }
            }
            using (var kiosk = new Kiosk())
                Assert.False(kiosk.Handler.EnableValidator());

            // The validator's state is passed on by the handler.
            using (var device = new Pty("COM28"))
            {
                var validator = new PyramidApex7000Validator(true, new Logger(LoggingLevel.INFORMATION), "COM28");
                validator.Start();
                using (var kiosk = new Kiosk(validator: validator))
                {
                    var states = new BlockingCollection<ValidatorState>();
                    kiosk.Handler.ValidatorStateChanged += (s, e) => states.Add(e.State);
                    device.Send("STATE 2\n");
                    // The device's STATE 2 is passed on by the handler as Accepting.
                    Assert.Equal(ValidatorState.Accepting, states.Next());
                }
                validator.Stop();
            }
        }
    }
}
