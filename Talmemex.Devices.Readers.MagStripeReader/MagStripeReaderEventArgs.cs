/*
 * Event payload for a swipe, wrapping one CardSwipeData that is built from the raw fields passed
 * in.
 */
namespace Talmemex.Devices.Readers.MagStripeReader
{
    public class MagStripeReaderEventArgs
    {
        /// <summary>
        /// Gets card data.
        /// </summary>
        public CardSwipeData Data { get; private set; }  


        #region Constructors

        /// <summary>
        /// Private, so code outside the class must use the constructor that takes the swipe fields.
        /// </summary>
        private MagStripeReaderEventArgs()
        {
        }

        public MagStripeReaderEventArgs(string cardData, string ksn, int unencryptedDataLen, long transactionID, CardType type = CardType.UNKNOWN)
        {
            Data = new CardSwipeData(cardData, ksn, unencryptedDataLen, transactionID, type);
        }

        #endregion
    }
}
