/*
 * Connects a magnetic stripe reader and a bill validator to a remote card payment service through
 * the ePortConnect SOAP client, and reports each outcome by raising events. A swipe first fetches
 * card details from the service. The current OperationMode then decides whether the swipe is
 * expected, and whether the card is cached as the paying card, stored as the loyalty card, or used
 * at once for an authorization hold. The hold, the later settlement in AttemptPayment, any cancel
 * and any replenish all share swipeTransactionID. genTransactionID keeps that ID rising, and
 * fixTransID bumps it when the service reports an out-of-order ID, which allows one resend. Calls
 * that fail or are refused are wrapped as usatDelayedJob entries on the VEJobList for retry.
 * Setting Mode cancels an authorized but unsettled transaction and clears both cached cards.
 */
using FinancialManagement;
using FinancialManagement.ePortConnect;

using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading;


using VEDataTypes;

using Talmemex.Devices.Readers.MagStripeReader;

namespace Talmemex.FinancialManagement
{
  /// <summary>
  /// Every event is raised synchronously on the thread that caused it, which is the reader's thread
  /// for swipes and a background thread for settlements started by creditFinalizePayment.
  /// </summary>
  public class USATCreditHandler: iFinancialManager, iLogger
  {
    /// <summary>
    /// Sent as the protocol version in the processUpdates request that updatePassword builds.
    /// </summary>
    const int protocolVersion = 2;
    /// <summary>
    /// Result code put in the zero-amount batch request that cancelTransaction sends.
    /// </summary>
    const string TRAN_RESULT_CANCELLED = "C";
    /// <summary>
    /// Entry type passed with each card info, authorization and card-based replenish request.
    /// </summary>
    const string ENTRY_TYPE = "S";

    /// <summary>
    /// Source of swipes; it also supplies the device serial and the reader type sent with encrypted
    /// card requests.
    /// </summary>
    iMagstripeReader reader;
    /// <summary>
    /// Device serial read from the reader in the constructor and sent with each service request,
    /// DEX upload and DEX file name.
    /// </summary>
    string devSerial;

    /// <summary>
    /// Swipe data for the paying card. AUTHORIZE, INFO and REPLENISH swipes or setCachedData fill
    /// it, and each Mode set or ClearCardData clears it.
    /// </summary>
    private CardSwipeData CachedCard;
    /// <summary>
    /// Queue that receives usatDelayedJob retries; the constructor creates a new one when none is
    /// passed in.
    /// </summary>
    private VEJobList jobQueue;

    private OperationMode _mode; //Tells what the class is trying to accomplish at the time.
    /// <summary>
    /// Sale amount for the next authorization; the hold requested is this plus AuthFee.
    /// </summary>
    private int _authamount = 0;
    public event EventHandler<CardScannedEventArgs> ExpectedCardScanned;
    public event EventHandler<CardScannedEventArgs> CardScanned;
    public event EventHandler<CardScannedEventArgs> UnexpectedCardScanned;
    public event EventHandler<CardDataEventArgs> CardInfoAcquired;
    public event EventHandler<FinancialTransactionEventArgs> SaleCompleted;
    public event EventHandler<FinancialTransactionEventArgs> RefillCompleted;
    public event EventHandler<FinancialTransactionEventArgs> CardAuthorizationComplete;
    public event EventHandler<ReplenishReadyEventArgs> ReplenishReady;
    public event EventHandler<BillValidatorEventArgs> BillInserted;
    public event EventHandler<BillValidatorEventArgs> BillEscrowed;
    public event EventHandler<ValidatorStateEventArgs> ValidatorStateChanged;
    public event EventHandler<PaymentProccessingErrorEventArgs> PaymentProcessingError;
    public event EventHandler<EventArgs> PaymentNetworkRequestStarted;


    /// <summary>
    /// ID shared by the authorization, its settlement or cancel, and the replenish calls.
    /// genTransactionID sets it on accepted swipes and at the start of AddCredit and AddCreditCash,
    /// and fixTransID raises it.
    /// </summary>
    private long swipeTransactionID {get; set;}
    /// <summary>
    /// Running total of inserted bill amounts; it grows in _validator_BillInserted and returns to 0
    /// only through ConsumeValidatorCash.
    /// </summary>
    public int ValidatorAmount { get; private set; }
    
    private iDataLayerWrapper accessLayer { get; set; }
    /// <summary>
    /// Loyalty card identity (consumer and card IDs) that replenish calls credit; REPLENISH and
    /// REPLENISH_CASH swipes or setMoreCard set it.
    /// </summary>
    private moreCard MoreCard { get; set; }
    #region ICreditHandler
    public OperationMode Mode
    {
      get { return _mode; }
      // Every set, even to the same mode, runs these steps: cancel an open hold under
      // swipeTransactionID, drop both cards, and mark the handler as having no open transaction.
      set
      {

                // if the handler is moving off credit mode to reset credit session and timer.
                if (!transactionResolved) { cancelTransaction(swipeTransactionID); }
                CachedCard = null;
                MoreCard = null;
                _mode = value;
                transactionResolved = true; // Not currently handling an open transaction.
      }
    }
    public int AuthAmount
    {
      get
      {
        return _authamount;
      }
      set
      {
                _authamount = value;
      }
    }
    /// <summary>
    /// Added to AuthAmount when the hold is requested, so AuthAmount 300 with AuthFee 25 asks for a
    /// hold of 325.
    /// </summary>
    public int AuthFee { get; set; }
    /// <summary>
    /// Passing through RESET_STATE runs the setter's cancel and clearing. The second set then finds
    /// transactionResolved true and sends no second cancel.
    /// </summary>
    public void CancelTransactionSetIDLE(){
      Mode = OperationMode.RESET_STATE;
        Mode = OperationMode.IDLE;
    }
    #endregion
    #region iFinancialManager

    
    /// <summary>
    /// Set to false only by an AuthorizeCredit that gets RES_SUCCESS. A settled sale or any Mode
    /// set returns it to true, and while it is false a Mode set cancels swipeTransactionID.
    /// </summary>
    private bool transactionResolved = true;
    #endregion

    #region Web interaction members
    /// <summary>
    /// These defaults are replaced in the constructor by the stored financial service credentials,
    /// and later by any new values updatePassword receives.
    /// </summary>
    string username = "device_user";
    string password = "CHANGE_ME";

    int RETRY_INTERVAL = 30; //How frequently long an attempt to contact USAT is retried.
    #endregion

    /// <summary>
    /// Being private, this constructor keeps outside code from building a handler without its
    /// reader, validator and data layer.
    /// </summary>
    private USATCreditHandler()
    {

    }

    /// <summary>
    /// Relays validator state changes to this class's ValidatorStateChanged subscribers, with this
    /// handler as the sender.
    /// </summary>
    private void _validator_ValidatorStateChanged(object sender, ValidatorStateEventArgs e)
    {
      EventHandler<ValidatorStateEventArgs> handler = ValidatorStateChanged;
      if (handler != null)
        handler(this, e);
    }

    public USATCreditHandler(iMagstripeReader reader,iBillValidator validator,iDataLayerWrapper access, VEJobList list)
    {
        //Wrap the DML layer Appropriately
        accessLayer = access;
        accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Initializing Credit Handler", String.Empty, this);

        // A null list gets a fresh queue, so jobQueue is never null after construction.
        if (list != null) { jobQueue = list; } else { jobQueue = new VEJobList();}
        this.reader = reader;
        this.Validator = validator;
        // Mode is set before ePortConnect exists. No cancel is sent here because
        // transactionResolved starts true.
        Mode = OperationMode.IDLE;
        
        // Credentials are loaded before the endpoint check, so username and password are set even
        // when no client is built.
        ServiceCredentials cred = access.getFinancialService();
        password = cred.Password;
        username = cred.Username;

        devSerial = reader.DeviceSerial;
        // With no endpoint, construction stops here: ePortConnect stays unset, no password update
        // runs, and reader swipes are never subscribed.
        if (cred.Endpoint == null) return;
        // Forces TLS 1.2 on the process-wide ServicePointManager before the client is created.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        ePortConnect = new ec2PortTypeClient("ec2HttpSoap12Endpoint",cred.Endpoint);

        ec2PortTypeClient client = (ec2PortTypeClient)ePortConnect;
        // A client certificate is attached only when the stored certificate text is non-empty;
        // that text is passed as UTF-8 bytes to X509Certificate2.
        if(cred.Certificate.Length >0)
            client.ClientCredentials.ClientCertificate.Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(cred.Certificate));
        
            // A failed password check is logged and does not stop construction; updatePassword
            // also queues its own retry when its service call throws.
            try{
            this.updatePassword();
            }catch
            {
                accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.EXCEPTION, "Password check from USAT Failed", String.Empty, this);
            }
        // Swipes are subscribed last, so Reader_MagstripeScanned only runs once the client and
        // credentials are in place.
        reader.MagstripeScanned += Reader_MagstripeScanned;
        accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Credit handler initialization complete", String.Empty, this);

    }

    /// <summary>
    /// Resets the bill total once the caller has used it; nothing else lowers ValidatorAmount.
    /// </summary>
    public void ConsumeValidatorCash()
    {
      ValidatorAmount = 0;
    }

    /// <summary>
    /// Setting a non-null validator attaches the three relay handlers. The getter is private, so
    /// callers reach the validator only through the methods of this class.
    /// </summary>
    public iBillValidator Validator
    {
      private get { return _validator; }
      set {
        _validator = value;
        if (_validator != null)
        {
          _validator.BillInserted += new EventHandler<BillValidatorEventArgs>(_validator_BillInserted);
          _validator.BillEscrowed += new EventHandler<BillValidatorEventArgs>(_validator_BillEscrowed);
          _validator.ValidatorStateChanged += new EventHandler<ValidatorStateEventArgs>(_validator_ValidatorStateChanged);
        }
      }
    }

    private iBillValidator _validator;

    /// <summary>
    /// Reads the escrow value straight from the validator; nothing is cached here.
    /// </summary>
    public int EscrowAmount { get { return Validator.EscrowValue; } }

    void _validator_BillEscrowed(object sender, BillValidatorEventArgs e)
    {
        onBillEscrowed(e);
    }

    void _validator_BillInserted(object sender, BillValidatorEventArgs e)
    {
        // The bill is added to ValidatorAmount before BillInserted is raised, so subscribers see
        // the updated total.
        this.ValidatorAmount += e.Amount;
        onBillInserted(e);

        // Only amounts 1, 5, 10, 20 and 50 map to a DEX event type; any other amount still reaches
        // AddDEXEvent with evt left empty.
        string evt="";
        if (e.Amount == 1)
          evt = DEXEventTypes.DEX_BILL_ADDED_1;

        if(e.Amount == 5)
          evt = DEXEventTypes.DEX_BILL_ADDED_5;

        if (e.Amount == 10)
          evt = DEXEventTypes.DEX_BILL_ADDED_10;

        if (e.Amount == 20)
          evt = DEXEventTypes.DEX_BILL_ADDED_20;

        if (e.Amount == 50)
          evt = DEXEventTypes.DEX_BILL_ADDED_50;

        accessLayer.AddDEXEvent(evt,string.Empty,DateTime.Now,0);
    }
    
    /// <summary>
    /// Returns Unix epoch seconds, unless swipeTransactionID has already reached that value, in
    /// which case it returns swipeTransactionID + 1. With the clock at 1000 and the ID at 1000 (or
    /// at 1005 after fixTransID), the result is 1001 (or 1006), so IDs keep rising even for several
    /// swipes in one second.
    /// </summary>
    private long genTransactionID()
    {
            long ret = (long)(DateTime.UtcNow - new DateTime(1970,1,1)).TotalSeconds;
            long trans = swipeTransactionID;
            if (trans >= ret)
            {
              trans += 1;
              ret = trans;
            }
            return ret;
    }
    /// <summary>
    /// Takes the last space-separated word of the service message, drops its first character and
    /// its last one (or its last three when it ends in a newline), and parses the rest as a number.
    /// For a last word of (5000) the number is 5000, and swipeTransactionID becomes 5001. A zero,
    /// an empty message or any parse failure leaves the ID unchanged.
    /// </summary>
    private void fixTransID(string msg)
    {
      try
      {
        char[] delim = { ' ' };
        string[] spl = msg.Split(delim, StringSplitOptions.RemoveEmptyEntries);

        if (spl.Length == 0)
          return;

        string last = spl[spl.Length - 1];

        long tid = long.Parse(last.Substring(1, last.Length - (last[last.Length - 1] == '\n' ? 4 : 2)));
        if (tid == 0)
          return;

        swipeTransactionID = tid + 1;

      }
      catch
      {
      }
    } 
    /// <summary>
    /// Service client used by every remote call; it stays null when the stored credentials have no
    /// endpoint.
    /// </summary>
    ec2PortType ePortConnect;

    void Reader_MagstripeScanned(object sender, MagStripeReaderEventArgs e)
    {
      // Card details are fetched before anything else, so CardScanned and CardInfoAcquired fire on
      // every swipe, in any mode, before the mode decides whether the swipe is expected.
      CardInfo info = getConsumerInfo(e.Data);
      CardScannedEventArgs args = new CardScannedEventArgs(e.Data,info.Type);
      onCardScanned(args);
      onCardInfoAcquired(new CardDataEventArgs(info));

      accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Got card info", String.Format("Card Type: {0}, balance: {1}", info.Type, info.Balance), this);
      if (Mode == OperationMode.IDLE)
      {
        onUnexpectedCardScanned(args);
        return;
      }

      else if (Mode == OperationMode.AUTHORIZE)
      {
        // Only the first card of an authorization counts. A second swipe while a card is cached is
        // reported as unexpected and changes nothing.
        if (this.CachedCard != null)
        {
          onUnexpectedCardScanned(args);
        }
        else
        {
          // The new ID is taken before the hold is requested, so AuthorizeCredit and the later
          // AttemptPayment use the same value.
          swipeTransactionID = genTransactionID();
          CachedCard = e.Data;

          onExpectedCardScanned(args);
          // The hold covers the sale amount plus the fee. The same swipe data is kept in
          // CachedCard so that the later settlement can be charged.
          AuthorizeCredit(AuthAmount + AuthFee , e.Data.CardData, e.Data.UnencryptedDataLen, e.Data.KeySerialNumber,info);

        }
        
      }
      else if (Mode == OperationMode.BATCH)
      {
        onUnexpectedCardScanned(args);
      }
      else if (Mode == OperationMode.INFO)
      {

        // Each INFO swipe takes a new ID and replaces the cached card, without requesting any
        // authorization.
        swipeTransactionID = genTransactionID();
        onExpectedCardScanned(args);
        this.CachedCard = e.Data;
      }
      else if (Mode == OperationMode.REPLENISH)
      {
        // A loyalty card only fills the MoreCard slot, and only the first one counts. Any other
        // card type fills CachedCard as the paying card.
        if (args.Type == CardType.MORE)
        {

          if (MoreCard == null)
          {
            swipeTransactionID = genTransactionID();
            MoreCard = new moreCard(info.ConsumerID, info.CardID);
            onExpectedCardScanned(args);

          }
        }
        else if (CachedCard == null)
        {
          CachedCard = e.Data;
          swipeTransactionID = genTransactionID();
          onExpectedCardScanned(args);
        }
        else
        {
                    CardScannedEventArgs arg = new CardScannedEventArgs(e.Data, args.Type);
                    onUnexpectedCardScanned(arg);
        }

        // Raised on every REPLENISH swipe once both cards are held, including swipes that were
        // ignored or reported as unexpected.
        if (CachedCard != null && MoreCard != null)
          onReplenishReady(new ReplenishReadyEventArgs(ReplenishType.CREDIT));
      }else if(Mode == OperationMode.REPLENISH_CASH){
        // In REPLENISH_CASH the first card swiped becomes MoreCard whatever its type; later swipes
        // only raise the general events.
        if (MoreCard == null)
        {
          MoreCard = new moreCard(info.ConsumerID, info.CardID);
          swipeTransactionID = genTransactionID();
          onExpectedCardScanned(args);
          
        }
      }
    }
    /// <summary>
    /// Returns false when no validator is set; otherwise returns the result of the validator's
    /// DisableAll.
    /// </summary>
    public bool DisableValidator()
    {
      if (Validator == null)
        return false;

      return Validator.DisableAll();
    }

    /// <summary>
    /// Returns false when no validator is set; otherwise returns the result of the validator's
    /// EnableAll.
    /// </summary>
    public bool EnableValidator()
    {
      if (Validator == null)
        return false;

      return Validator.EnableAll();
    }

    /// <summary>
    /// Requests a hold for amount under swipeTransactionID and reports the outcome through
    /// CardAuthorizationComplete; it returns true only for RES_SUCCESS. firstTry allows one resend
    /// after fixTransID when the service rejects the ID as out of order.
    /// </summary>
    private bool AuthorizeCredit(int amount, string t2Data, int decryptedLen, string ksn,CardInfo card, bool firstTry=true)
    {

      // A loyalty card whose balance is below the amount is refused here: a balance of 300 against
      // an amount of 325 raises RES_SKIPPED_INSUFFICIENT_FUNDS, marked as a Cash transaction,
      // without calling the service.
      if (card.Type == CardType.MORE && card.Balance < amount)
      {
          accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Rejecting loyalty card due to insufficient funds, not contacting usat", string.Format("Balance: {0} Amount: {1}", card.Balance, amount), this);
          onCardAuthorizationComplete(new FinancialTransactionEventArgs(swipeTransactionID, amount, FinancialResult.RES_SKIPPED_INSUFFICIENT_FUNDS, null, TransactionType.Cash, CardType.MORE));
        return false;
      }
      //Perform Auth Request
      authEncryptedRequest request = new authEncryptedRequest(username, password, devSerial, swipeTransactionID
          , amount, reader.ReaderType, decryptedLen, t2Data, ksn, ENTRY_TYPE, "");
      
        authEncryptedResponse response;
        try
        {
            response = ePortConnect.authEncrypted(request);
            accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, string.Format("Authorizing Credit for {0} ID: {1}", amount, swipeTransactionID),
                string.Format("USAT Reply: {0} : {1}", response.@return.returnCode, response.@return.returnMessage), this);

            // On a resend, the inner call raises the event and sets transactionResolved, and this
            // call returns its result as is.
            if (response.@return.returnMessage.Contains(" than the previous one ") && firstTry)
            {
                fixTransID(response.@return.returnMessage);
                return AuthorizeCredit(amount, t2Data, decryptedLen, ksn, card, false);
            }
        }
        catch(Exception ex)
        {
            // A call that throws cancels the ID and returns false without raising
            // CardAuthorizationComplete, so subscribers get no result for this attempt.
            accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Cancelling Auth", string.Empty, this,ex);
            cancelTransaction(request.tranId);
            
            return false;
        }
        bool done = (response.@return.returnCode == (int)FinancialResult.RES_SUCCESS);

        accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, String.Format("Response from USAT: {0} ID: {1}", String.Format("Response: {0} : {1} - Balance: {2} amount: {3}",
        response.@return.returnCode, response.@return.returnMessage, card.Balance, amount), swipeTransactionID), string.Empty, this);
      // A terminal error sends the cancel and still raises CardAuthorizationComplete below with
      // that code.
      if (response.@return.returnCode == (int)FinancialResult.RES_TERMINAL_ERROR)
      {
        //Cancel.
       cancelTransaction(request.tranId);
      }

      transactionResolved = !done; // resolved is opposite done
      CardType type;
      // The card type comes from the service's text: only the exact string compared here maps to
      // MORE, and any other value, null included, is treated as credit or debit.
      if (response.@return.cardType == "MORE Prepaid")
          type = CardType.MORE;
      else
          type = CardType.CREDIT_DEBIT;

      onCardAuthorizationComplete(new FinancialTransactionEventArgs(swipeTransactionID, amount, (FinancialResult)response.@return.returnCode, null, TransactionType.Credit,type));
      return done;
    }
    /// <summary>
    /// Sends a zero-amount batch with the cancelled result code for transID. It returns the
    /// response on RES_OK; otherwise it queues a retry and returns the response, which is null when
    /// the call threw.
    /// </summary>
    private batchResponse cancelTransaction(long transID)
    {
      batchRequest request=null;
      batchResponse response=null;
      try
      {
          accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Cancelling Transaction", String.Empty, this);
          request = new batchRequest(username, password, devSerial, transID, 0, TRAN_RESULT_CANCELLED, "", "");
          response = ePortConnect.batch(request);
        if (response.@return.returnCode == (int)FinancialResult.RES_OK)
        {
          return response;
        }
      }
      catch
      {
        
      }

      // A cancel that threw or did not return RES_OK is queued to retry every RETRY_INTERVAL
      // seconds. The request may still be null here if building it threw.
      usatDelayedJob<batchRequest, batchResponse> cancelTransactionJob = new usatDelayedJob<batchRequest, batchResponse>(request, response, ePortConnect.batch, handleBatchResponse, RETRY_INTERVAL, false, 1);

      jobQueue.addJob(cancelTransactionJob);
      return response;

    }
    /// <summary>
    /// Returns true for every response, whatever its return code.
    /// </summary>
    private bool handleBatchResponse(batchResponse resp)
    {
      


      return true;
    }

    /// <summary>
    /// Drops both cards without touching mode, transactionResolved or swipeTransactionID, so no
    /// cancel is sent.
    /// </summary>
    public void ClearCardData()
    {
      this.CachedCard = null;
      this.MoreCard = null;
    }
    /// <summary>
    /// Asks the service for credential updates. A reply with a new password or username replaces
    /// the value in memory and writes the stored Financial_Login credential back through the data
    /// layer. Whether the call succeeds or throws, a usatDelayedJob for the same request is queued,
    /// with interval 0 after success and 60 after a failure.
    /// </summary>
    public void updatePassword()
    {
      processUpdatesResponse response = null;
        
      processUpdatesRequest request = new processUpdatesRequest(username, password, devSerial, 0, protocolVersion, "", "", "");
      try
      {
        response = ePortConnect.processUpdates(request);
          usatDelayedJob<processUpdatesRequest, processUpdatesResponse> updateJob = new usatDelayedJob<processUpdatesRequest, processUpdatesResponse>(request, response, ePortConnect.processUpdates, handlePasswordUpdate, 0, true);

          jobQueue.addJob(updateJob);

        if (response.@return.newPassword.Length > 0)
        {
          password = response.@return.newPassword;
          ServiceCredentials cred = accessLayer.getFinancialService();
          cred.Password = password;
            accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.SQLTRANSACTION, EventLevel.MESSAGE, "Updating USATPassword", string.Empty, this);
            accessLayer.InsertOrUpdateServiceCredential("Financial_Login",cred.Username,cred.Password,cred.Endpoint,cred.Certificate,cred.IsTest);
        }
        // This branch also writes the current password, so a reply that carries both new values
        // leaves both saved.
        if (response.@return.newUsername.Length > 0)
        {
          username = response.@return.newUsername;
          ServiceCredentials cred = accessLayer.getFinancialService();
          cred.Username = username;
          cred.Password = password;
          accessLayer.InsertOrUpdateServiceCredential("Financial_Login", cred.Username, cred.Password, cred.Endpoint, cred.Certificate, cred.IsTest);

        }
      }
      catch
      {
         
          usatDelayedJob<processUpdatesRequest, processUpdatesResponse> updateJob = new usatDelayedJob<processUpdatesRequest, processUpdatesResponse>(request, response, ePortConnect.processUpdates, handlePasswordUpdate, 60, true);
          jobQueue.addJob(updateJob);

      }

    }
    private bool handlePasswordUpdate(processUpdatesResponse res)
    {
      return true;
    }
    /// <summary>
    /// Uploads a DEX report and returns true only when the service answers RES_OK. Any exception is
    /// logged and returns false.
    /// </summary>
    public bool UploadDex(String machID, string dex,string suffix)
    {
      try
      {
        string time = DateTime.Now.ToString("HHmmss");
        string datestamp = DateTime.Now.ToString("MMddyy");
        // The payload is one header line made of the device serial with the suffix, the time as
        // HHmmss, the date as MMddyy and the word SCHEDULED, followed by the DEX text itself.
        string file = string.Format("DEX-{0}{1}-{2}-{3}-SCHEDULED{4}{5}",
               devSerial, suffix, time, datestamp, Environment.NewLine, dex);

        byte[] bytes = Encoding.UTF8.GetBytes(file);
        uploadFileRequest request = new uploadFileRequest(username, password, devSerial, genDEXFilename(machID), 0, bytes.Length, bytes, String.Empty);
        return ePortConnect.uploadFile(request).@return.returnCode == (int)FinancialResult.RES_OK;
      }
      catch
      {
        accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.EXCEPTION, "Password check from USAT Failed", String.Empty, this);
        return false;
      }
    }
    /// <summary>
    /// DateTime.Now.ToString() follows the current culture's format, so the time part of the name
    /// depends on the machine's settings.
    /// </summary>
    string genDEXFilename(string machID)
    {
        //<logId>-DEX-<machID>-<start time of poll session>
        return string.Format("{0}-DEX-{1}-{2}", devSerial, machID, DateTime.Now.ToString());
    }
    /// <summary>
    /// Settles the authorized sale with a batch request for amount. Success raises SaleCompleted
    /// and closes the transaction; any other outcome queues a retry job. firstTry allows one resend
    /// after fixTransID.
    /// </summary>
    public void AttemptPayment(int amount, string t2Data, int decryptedLen, string ksn, SalesTransaction list, bool firstTry=true)
    {
       accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Attempting Payment Start", amount.ToString(), null);       
        // Called on the thread started by creditFinalizePayment, so Mode is read when that thread
        // runs; a Mode change in between makes this return without charging.
        if (Mode != OperationMode.AUTHORIZE) return;

        ksn.ToUpper();
        batchRequest request=null;
        batchResponse response=null;
        try
        {
            // The sale reuses the authorization's swipeTransactionID, which ties the settlement to
            // the earlier hold.
            list.TransactionID = swipeTransactionID;
            accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Attempting Payment Call", amount.ToString(), list);
            request = new batchRequest(username, password, devSerial, list.TransactionID, amount, "S", "", "");
            response = ePortConnect.batch(request);
            int returnCode = response.@return.returnCode;
            accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, String.Format("Purchasing products for {0} ID: {1}", amount, list.TransactionID),
                    String.Format("USAT Result: {0} : {1}", response.@return.returnCode, response.@return.returnMessage), this);
            // Either the RES_SUCCESS code or RES_OK counts as a settled sale.
            if (returnCode == (int)FinancialResult.RES_SUCCESS || returnCode == (int)FinancialResult.RES_OK)
            {
                transactionResolved = true;
                onSaleCompleted(new FinancialTransactionEventArgs(list.TransactionID, amount, (FinancialResult)returnCode, list, TransactionType.Credit,CardType.INVALID));
                return;
            }
            else if (response.@return.returnMessage.Contains(" than the previous one ") && firstTry)
            {
                fixTransID(response.@return.returnMessage);
                // The resend queues its own retry if it also fails, so this call returns either
                // way.
                AttemptPayment(amount, t2Data, decryptedLen, ksn, list, false);
                return;
            }
        }
        catch (Exception ex)
        {

        }
        // Any other return code, or an exception, ends here: the sale is queued with
        // RETRY_INTERVAL, and no SaleCompleted is raised now.
        accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Attempting Payment Delay Job", amount.ToString(),this);
      
        usatDelayedJob<batchRequest, batchResponse> salejob = new usatDelayedJob<batchRequest, batchResponse>(request, response,ePortConnect.batch, handleChargeResponse, RETRY_INTERVAL, false);

        jobQueue.addJob(salejob);

    }

    /// <summary>
    /// Only RES_SUCCESS counts as a settled retry, while the direct call also accepts RES_OK.
    /// </summary>
    private bool handleChargeResponse(batchResponse res)
    {
      return res.@return.returnCode == (int)FinancialResult.RES_SUCCESS;
    }
    /// <summary>
    /// Fetches a card's consumer details from the service. Null swipe data or a failed call raises
    /// PaymentProcessingError and returns a CardInfo with zero IDs and balance, so the swipe
    /// handler carries on with that data.
    /// </summary>
    private CardInfo getConsumerInfo(CardSwipeData data)
    {
      if (data == null)
      {
        CardInfo ret = new CardInfo(0, 0, "Invalid", "Card", 0, "Invalid", "Invalid");
        onPaymentProcessingError(new PaymentProccessingErrorEventArgs(Talmemex.FinancialManagement.PaymentProcessingError.BAD_CARD_DATA));
        return ret;
      }


      string lastName, firstName, email;
      email = firstName = lastName = string.Empty;
      int pos;
      // Raised before the blocking service call.
      onPaymentNetworkRequestStarted(new EventArgs());
      getCardInfoEncryptedRequest request = new getCardInfoEncryptedRequest(username, password, devSerial, this.reader.ReaderType, data.UnencryptedDataLen, data.CardData, data.KeySerialNumber, ENTRY_TYPE,"");
      getCardInfoEncryptedResponse response;
      try
      {
        response = ePortConnect.getCardInfoEncrypted(request);
      }
      catch (Exception e)
      {
          // EndpointNotFoundException is reported as NETWORK_FAILURE; every other exception is
          // reported as REMOTE_EXCEPTION.
          accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.EXCEPTION, "ERROR: USAT Communication Error", string.Empty, this,e);
        if (e is EndpointNotFoundException)
          onPaymentProcessingError(new PaymentProccessingErrorEventArgs(Talmemex.FinancialManagement.PaymentProcessingError.NETWORK_FAILURE));
        else
          onPaymentProcessingError(new PaymentProccessingErrorEventArgs(Talmemex.FinancialManagement.PaymentProcessingError.REMOTE_EXCEPTION));
          return new CardInfo(0, 0,string.Empty,string.Empty, 0, "Invalid", string.Empty);
      }
      // Attributes come back one "key=value" pair per line. Lines starting with 'f', "em" or 'l'
      // fill the first name, e-mail and last name. Values that are missing or empty leave the
      // field as an empty string.
      string[] splitData = response.@return.attributes.Split(new char[] { '\r','\n'}, StringSplitOptions.RemoveEmptyEntries);
      foreach (string s in splitData)
      {
        // A later matching line overwrites an earlier one, and a key with nothing after '=' keeps
        // the previous value.
        if (s[0] == 'f')
        {
          if ((pos = s.IndexOf('=')) != -1)
          {
            if(pos+1>=s.Length)
              continue;
            firstName = s.Substring(pos+1);
            continue;
          }
        }

        if (s[0] == 'e' && s[1]=='m')
        {
          if ((pos = s.IndexOf('=')) != -1)
          {
            if(pos+1>=s.Length)
              continue;
            email = s.Substring(pos + 1);
            continue;
          }
        }

        else if (s[0] == 'l')
        {

          if ((pos = s.IndexOf('=')) != -1)
          {
            if(pos+1>=s.Length)
              continue;
            lastName = s.Substring(pos + 1);
          }
        }

      }
      // The IDs, balance and card type come straight from the service reply; only the three name
      // and e-mail fields come from the parsed attributes.
      return new CardInfo(response.@return.consumerId, response.@return.cardId, firstName,lastName,response.@return.balanceAmount,email, response.@return.cardType);
    }

    /// <summary>
    /// Sets the loyalty card directly, with none of the checks a REPLENISH swipe applies and
    /// without raising ReplenishReady.
    /// </summary>
    public void setMoreCard(moreCard card)
    {
      this.MoreCard = card;
    }
    /// <summary>
    /// Charges the cached paying card and credits Amount to MoreCard, reporting the outcome through
    /// RefillCompleted. It does nothing unless both cards are held.
    /// </summary>
    public void AddCredit(int Amount, bool firstTry=true)
    {
      if (CachedCard == null || MoreCard == null)
        return;

      // A fresh ID is taken only on the first try; the resend keeps the ID that fixTransID has
      // just set.
      if(firstTry)
         swipeTransactionID = genTransactionID();
      try
      {
        replenishEncryptedRequest replenishRequest = new replenishEncryptedRequest(username, password, devSerial, swipeTransactionID, Amount, reader.ReaderType, CachedCard.UnencryptedDataLen, CachedCard.CardData, CachedCard.KeySerialNumber, ENTRY_TYPE, MoreCard.CardID, MoreCard.ConsumerID, "");
        replenishEncryptedResponse replenishResponse = ePortConnect.replenishEncrypted(replenishRequest);

        accessLayer.Log.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.MESSAGE, string.Format("Adding Credit: {0} ID: {1}", Amount, swipeTransactionID), string.Empty, this);
     
         if (replenishResponse.@return.returnMessage.Contains(" than the previous one ") && firstTry)
         {
                fixTransID(replenishResponse.@return.returnMessage);
                AddCredit(Amount,false);
                return;
         }


        // The service's return code is passed through as the result, whether or not it is a
        // success.
        onRefillCompleted(new FinancialTransactionEventArgs(swipeTransactionID, Amount, (FinancialResult)replenishResponse.@return.returnCode, null, TransactionType.Credit,CardType.INVALID));
      }
      catch (Exception e)
      {
        accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.EXCEPTION, "Error Processing AddCredit", string.Empty, this, e);
        // A call that throws is reported as RES_FAILED under the current ID.
        onRefillCompleted(new FinancialTransactionEventArgs(swipeTransactionID, Amount, FinancialResult.RES_FAILED, null, TransactionType.Credit,CardType.INVALID));
      }
    }
    /// <summary>
    /// Credits cash to MoreCard and returns the service's result. Without a loyalty card it returns
    /// RES_INVALID_CARD at once, without any service call.
    /// </summary>
    public FinancialResult AddCreditCash(int cash, SalesTransaction items, bool firstTry=true)
    {
        accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Add Credit cash", cash.ToString());
      if(MoreCard==null)
      {
          accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Attempt to Replenish with no active Loyalty Card",String.Empty, this);
        return FinancialResult.RES_INVALID_CARD;
      }

      long card = this.MoreCard.CardID;
      long consumer = this.MoreCard.ConsumerID;
      if(firstTry)
         swipeTransactionID = genTransactionID();
       try
       {
         replenishCashRequest request = new replenishCashRequest(username, password,devSerial,swipeTransactionID, cash, card, consumer, "");
         replenishCashResponse response = ePortConnect.replenishCash(request);
         if (response.@return.returnMessage.Contains(" than the previous one ") && firstTry)
         {
            fixTransID(response.@return.returnMessage);
            accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Resetting Transaction ID (Add credit Cash)",String.Empty, this);
            return AddCreditCash(cash, items, false);
         }
         items.SaleTime = DateTime.Now;
         // The event carries the ID and amount from the request actually sent, so a resend reports
         // the bumped ID.
         onRefillCompleted(new FinancialTransactionEventArgs(request.tranId, (int)request.amount, (FinancialResult)response.@return.returnCode, items, TransactionType.Cash,CardType.INVALID));
         accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Finishing call to add credit cash", string.Format("Result: {0}",response.@return.returnCode), this);
         return (FinancialResult)response.@return.returnCode;
       }
       catch (Exception ex)
       {
           accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.EXCEPTION, "Error Processing AddCreditCash", string.Empty, this, ex);
       }

       // An exception ends here and is reported as RES_INVALID_CARD, with no RefillCompleted
       // raised.
       accessLayer.Log.Log(LoggingLevel.NORMAL, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Fell through add credit cash", string.Empty, this);

      return FinancialResult.RES_INVALID_CARD;
    }
    /// <summary>
    /// Forwards to the validator to accept the escrowed bill.
    /// </summary>
    public bool AcceptBill()
    {

      return Validator.AcceptBill();
    }
    /// <summary>
    /// Forwards to the validator to return the escrowed bill.
    /// </summary>
    public bool RejectBill()
    {
      return Validator.RejectBill();
    }

    /// <summary>
    /// The first card wins: this returns false and keeps the current card when one is already
    /// cached.
    /// </summary>
    public bool setCachedData(CardSwipeData data)
    {
      if (CachedCard != null)
      {
        return false;
      }

      CachedCard = data;
      return true;
    }
   
    #region EventHandlers
    /// <summary>
    /// Each on* method copies the event to a local before the null check, so a subscriber that is
    /// removed on another thread between the check and the call cannot cause a call on null.
    /// </summary>
    protected virtual void onReplenishReady(ReplenishReadyEventArgs e)
    {
      EventHandler<ReplenishReadyEventArgs> handler = ReplenishReady;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onExpectedCardScanned(CardScannedEventArgs e)
    {
      EventHandler<CardScannedEventArgs> handler = ExpectedCardScanned;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onCardScanned(CardScannedEventArgs e)
    {
      EventHandler<CardScannedEventArgs> handler = CardScanned;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onSaleCompleted(FinancialTransactionEventArgs e)
    {
      // Stamps the sale time before subscribers run; AttemptPayment, the only caller here, always
      // passes its SalesTransaction as PurchasedItems.
      e.PurchasedItems.SaleTime = DateTime.Now;
      EventHandler<FinancialTransactionEventArgs> handler = SaleCompleted;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onCardAuthorizationComplete(FinancialTransactionEventArgs e)
    {
      EventHandler<FinancialTransactionEventArgs> handler = CardAuthorizationComplete;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onRefillCompleted(FinancialTransactionEventArgs e)
    {
      EventHandler<FinancialTransactionEventArgs> handler = RefillCompleted;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    protected virtual void onBillInserted(BillValidatorEventArgs e)
    {
      EventHandler<BillValidatorEventArgs> handler = BillInserted;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onBillEscrowed(BillValidatorEventArgs e)
    {
        EventHandler<BillValidatorEventArgs> handler = BillEscrowed;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    protected virtual void onPaymentNetworkRequestStarted(EventArgs e)
    {
      EventHandler<EventArgs> handler = PaymentNetworkRequestStarted;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onPaymentProcessingError(PaymentProccessingErrorEventArgs e)
    {
      EventHandler<PaymentProccessingErrorEventArgs> handler = this.PaymentProcessingError;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onCardInfoAcquired(CardDataEventArgs e)
    {
      EventHandler<CardDataEventArgs> handler = CardInfoAcquired;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    protected virtual void onUnexpectedCardScanned(CardScannedEventArgs e)
    {
      EventHandler<CardScannedEventArgs> handler = UnexpectedCardScanned;
      if (handler != null)
      {
        handler(this, e);
      }
    }
    #endregion

    #region ICreditHandler

    public bool creditFinalizePayment(SalesTransaction items, double additionalCharges)
    {
      // A zero total returns false even when additionalCharges is non-zero.
      int amount = items.SalesTotalCents;
      accessLayer.Log.Log(LoggingLevel.VERBOSE, LoggingType.CREDITCARD, EventLevel.MESSAGE, "Finalize Payment invoked", String.Empty, items);
      if (this.CachedCard == null || amount == 0)
        return false;

      // Settlement runs on a background thread, so the caller gets true as soon as the request is
      // started, not when the sale succeeds. Outcomes arrive through SaleCompleted or the retry
      // queue. The card is taken now, since a Mode change clears CachedCard.
      CardSwipeData card = this.CachedCard;
      new Thread(delegate()
      {
        // additionalCharges goes through DollarsToCents and is added to the sales total in cents
        // before the charge is sent.
        this.AttemptPayment(amount+(VEDataTypes.CurrencyUtilities.DollarsToCents(additionalCharges)), card.CardData, card.UnencryptedDataLen, card.KeySerialNumber, items);
      }) { IsBackground = true }.Start();
      return true;
    }
    #endregion

    #region iLogger Methods
    /// <summary>
    /// Adds the current transaction ID, AuthAmount and ValidatorAmount to log records written with
    /// this handler as the logger.
    /// </summary>
    public string GetMetaData(iLoggerObject record)
    {
        return String.Format("TransID: {0} AuthAmount: {1} ValidatorAmount {2}\n", swipeTransactionID, AuthAmount, ValidatorAmount);
    }
    #endregion
  }
}
