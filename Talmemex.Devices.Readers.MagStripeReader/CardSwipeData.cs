/*
 * Holds the fields of one card swipe: card data, key serial number, unencrypted data length and
 * transaction ID. Only the constructor can set them, because the setters are private.
 */
namespace Talmemex.Devices.Readers.MagStripeReader
{
    public class CardSwipeData
    {
        public string CardData { get; private set; }
        public string KeySerialNumber { get; private set; }
        public int UnencryptedDataLen { get; private set; }
        public long TransactionID { get; private set; }

        /// <summary>
        /// Leaves the strings null and the numbers zero.
        /// </summary>
        public CardSwipeData()
        {
        }

        public CardSwipeData(string cardData, string ksn, int unencryptedDataLen, long transID, CardType type)
        {
            CardData = cardData;
            KeySerialNumber = ksn;
            UnencryptedDataLen = unencryptedDataLen;
            TransactionID = transID;
        }
    }
}
