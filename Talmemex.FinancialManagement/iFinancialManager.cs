/*
 * Declares the payment vocabulary: enums for the manager's mode, result codes, replenish and
 * transaction kinds and processing error kinds, plus the iFinancialManager contract. The
 * contract's events report card scans, acquired card data, finished sales, refills and
 * authorizations, bill validator activity, payment network errors and the start of network
 * requests. Its methods enable or disable the validator, accept or reject a bill, add credit,
 * cache swiped card data and finalize a credit payment. Mode and AuthAmount are settable by
 * callers.
 */
using System;
using VEDataTypes;
using MagStripeReader = Talmemex.Devices.Readers.MagStripeReader;
using Talmemex.Devices;

namespace Talmemex.FinancialManagement
{
    // Represents the current state of financial manager
    public enum OperationMode
    {
        /// <summary>
        /// No values are given, so IDLE is 0 and a default-initialised OperationMode reads as IDLE.
        /// </summary>
        IDLE,
        REPLENISH,
        INFO,
        BATCH,
        AUTHORIZE,
        RESET_STATE,
        REPLENISH_CASH
    }

    // Used by all financial managers to report the result of card replenishment, sale etc.
    public enum FinancialResult
    {
        RES_FAILED = 0,
        RES_OK = 1,
        RES_APPROVED = 2,
        RES_DECLINED = 3,
        RES_PARTIALLY_APPROVED = 4,
        RES_OK_NO_UPDATE = 5,
        RES_OK_UPLOAD_FILE = 6,
        RES_RESTRICTED_DEBIT_CARD_TYPE = 7,
        RES_RESTRICTED_PAYMENT_METHOD = 8,
        RES_CVV_MISMATCH = 9,
        RES_AVS_MISMATCH = 10,
        RES_CVV_AND_AVS_MISMATCH = 11,
        /// <summary>
        /// The values are sparse (11, then 56 and 99), so code that casts raw integers must not
        /// assume a contiguous range. A cast of an undefined number such as 13 still succeeds
        /// without error.
        /// </summary>
        RES_SKIPPED_INSUFFICIENT_FUNDS = 56,
        RES_INVALID_CARD = 99,
        /// <summary>
        /// The codes a successful call answers with, and a failure of the terminal itself.
        /// </summary>
        RES_SUCCESS = RES_APPROVED,
        /// <summary>
        /// RES_SUCCESS shares the value 2 with RES_APPROVED. A switch therefore cannot list both as
        /// cases, and turning 2 into text may yield either name. RES_TERMINAL_ERROR takes 12, the
        /// gap after RES_CVV_AND_AVS_MISMATCH.
        /// </summary>
        RES_TERMINAL_ERROR = 12
    }

    public enum ReplenishType
    {
        CREDIT, CASH
    }

    public enum TransactionType
    {
        Cash, Credit, Coin
    }

    public enum PaymentProcessingError
    {
        NETWORK_FAILURE, REMOTE_EXCEPTION, BAD_CARD_DATA
    }


    public interface iFinancialManager : iLogger
    {
        event EventHandler<CardScannedEventArgs> ExpectedCardScanned;
        event EventHandler<CardScannedEventArgs> CardScanned;
        event EventHandler<CardScannedEventArgs> UnexpectedCardScanned;

        event EventHandler<CardDataEventArgs> CardInfoAcquired;
        event EventHandler<FinancialTransactionEventArgs> SaleCompleted;
        event EventHandler<FinancialTransactionEventArgs> RefillCompleted;
        event EventHandler<FinancialTransactionEventArgs> CardAuthorizationComplete;
        event EventHandler<BillValidatorEventArgs> BillInserted;
        event EventHandler<BillValidatorEventArgs> BillEscrowed;
        event EventHandler<ValidatorStateEventArgs> ValidatorStateChanged;
        event EventHandler<PaymentProccessingErrorEventArgs> PaymentProcessingError;
        event EventHandler<EventArgs> PaymentNetworkRequestStarted;

        OperationMode Mode { get; set; }
        // Enables bill validator
        bool EnableValidator();
        // Disables bill validator
        bool DisableValidator();

        int AuthAmount
        {
            get;
            set;
        }

        // Adds credit
        void AddCredit(int Amount, bool firstTry);

        bool setCachedData(MagStripeReader.CardSwipeData data);

        bool creditFinalizePayment(SalesTransaction items, double additionalCharges);

        bool AcceptBill();

        bool RejectBill();
    }

}
