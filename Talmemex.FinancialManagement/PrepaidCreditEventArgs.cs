/*
 * Wraps an integer amount as event data, set only by the public constructor, with no range check,
 * so zero or negative values pass through.
 */
namespace Talmemex.FinancialManagement
{
    public class PrepaidCreditEventArgs
    {
        public int Amount { get; private set; }

        private PrepaidCreditEventArgs() { }

        public PrepaidCreditEventArgs(int amount)
        {
            Amount = amount;
        }
    }
}
