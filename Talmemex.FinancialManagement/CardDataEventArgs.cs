/*
 * Wraps a CardInfo as event data; Info can be set only through the public constructor.
 */
namespace Talmemex.FinancialManagement
{
    public class CardDataEventArgs
    {
        public CardInfo Info { get; private set; }

        private CardDataEventArgs() { }

        public CardDataEventArgs(CardInfo info)
        {
            Info = info;
        }
    }
}
