/*
 * Holds the details of a finished financial transaction for event handlers: id, amount, result
 * code, items bought, transaction type and card type.
 */
using System;

namespace Talmemex.FinancialManagement
{
    public class FinancialTransactionEventArgs
    {
        public long TransactionID { get; private set; }
        public int Amount { get; private set; }
        public FinancialResult ReturnCode { get; private set; }
        public SalesTransaction PurchasedItems { get; private set; }
        public TransactionType Type { get; private set; }
        public Devices.Readers.MagStripeReader.CardType CardType { get; private set; }

        /// <summary>
        /// Every value is fixed here. Amount is an int, while TransactionID is a long.
        /// </summary>
        public FinancialTransactionEventArgs(long transid, int amount, FinancialResult code, SalesTransaction list, TransactionType type, Devices.Readers.MagStripeReader.CardType cardType)
        {
            TransactionID = transid;
            Amount = amount;
            ReturnCode = code;
            PurchasedItems = list;
            Type = type;
            CardType = cardType;
        }
    }
}
