/*
 * Holds a consumer ID and card ID pair, set only by the constructor.
 */
namespace Talmemex.FinancialManagement
{
    public class moreCard
    {
        public long ConsumerID { get; private set; }
        public long CardID { get; private set; }

        public moreCard(long consumer, long card)
        {
            this.ConsumerID = consumer;
            this.CardID = card;
        }
    }
}
