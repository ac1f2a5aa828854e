/*
 * Holds the string codes used to label vending-machine DEX events: restart, door open and close,
 * reading, and bills added by denomination. getBillCountTypes groups the five bill codes so
 * callers can loop over them.
 */
namespace VEDataTypes
{
    /// <summary>
    /// Typical Automatic DEX Event Types on a Vending Machine
    /// </summary>
    public class DEXEventTypes
    {
        public const string DEX_RESTART = "START";
        public const string DEX_DOOR_OPEN = "DOOR_OPEN";
        public const string DEX_DOOR_CLOSE = "DOOR_CLOSE";
        public const string DEX_READING = "DEXED";

        public const string DEX_BILL_ADDED_1 = "DEX_BILL_ADDED_1";
        public const string DEX_BILL_ADDED_5 = "DEX_BILL_ADDED_5";
        public const string DEX_BILL_ADDED_10 = "DEX_BILL_ADDED_10";
        public const string DEX_BILL_ADDED_20 = "DEX_BILL_ADDED_20";
        public const string DEX_BILL_ADDED_50 = "DEX_BILL_ADDED_50";

        /// <summary>
        /// Builds a new array on each call, ordered from the _1 code to the _50 code, so callers
        /// can change it without affecting each other.
        /// </summary>
        public static string[] getBillCountTypes()
        {
            return new string[] {DEX_BILL_ADDED_1, DEX_BILL_ADDED_5, DEX_BILL_ADDED_10, DEX_BILL_ADDED_20, DEX_BILL_ADDED_50};
        }
    }
}
