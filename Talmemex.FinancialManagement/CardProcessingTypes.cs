/*
 * Holds the data for a swiped card: the event arguments that carry the reader's swipe data and
 * card type, and a record of the account found for a card. CardInfo turns a text card type into
 * the reader's CardType value.
 */
using System;
using MagStripeReader = Talmemex.Devices.Readers.MagStripeReader;

namespace Talmemex.FinancialManagement
{
    public class CardScannedEventArgs
    {
        public MagStripeReader.CardSwipeData Data { get; private set; }
        public MagStripeReader.CardType Type { get; private set; }

        private CardScannedEventArgs() { }

        public CardScannedEventArgs(MagStripeReader.CardSwipeData data, MagStripeReader.CardType type)
        {
            Data = data;
            Type = type;
        }
    }

    /// <summary>
    /// Values are set only through the constructor, so a CardInfo cannot change after it is built.
    /// </summary>
    public class CardInfo
    {
        public string FirstName { get; private set; }
        public string LastName {get; private set;}
        public long Balance { get; private set; }
        public long ConsumerID {get; private set;}
        private CardInfo() { }

        public MagStripeReader.CardType Type { get; private set; }
        public long CardID { get; private set; }
        public string Email { get; private set; }
        /// <summary>
        /// The type text picks the CardType. A null type matches none of the tests and becomes
        /// CREDIT_DEBIT, like any other unmatched text.
        /// </summary>
        public CardInfo(long consumerid, long cardid, string firstname, string lastname, long balance, string email, string type)
        {
            FirstName = firstname;
            LastName = lastname;
            Balance = balance;
            ConsumerID = consumerid;
            Email = email;
            // Comparison is exact and case-sensitive, so any other spelling falls through to
            // CREDIT_DEBIT.
            if (type == "MORE Prepaid")
            {
                Type = MagStripeReader.CardType.MORE;
            }
            else if (type == "Unknown")
            {
                Type = MagStripeReader.CardType.UNKNOWN;
            }
            else if(type == "")
            {
                // Only the exact empty string maps to NA. A string of spaces falls through to
                // CREDIT_DEBIT.
                Type = MagStripeReader.CardType.NA;
            }
            else
            {
                Type = MagStripeReader.CardType.CREDIT_DEBIT;
            }
            CardID = cardid;
        }
    }
}
