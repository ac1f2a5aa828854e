/*
 * Converts dollar amounts held as double to whole-cent integers and back, rounds to two decimal
 * places, and formats amounts as currency text; both rounding methods send halves away from zero.
 */
using System;

namespace VEDataTypes
{
    public static class CurrencyUtilities
    {
        private const string currencySymbol = "$";
        private const int decimalPlaces = 2; 

        public static int DollarsToCents(double dollars)
        {
            // For example, 0.125 dollars becomes 12.5 and rounds to 13 cents, and -0.125 gives
            // -13.
            return (int)(Math.Round(dollars * 100, MidpointRounding.AwayFromZero));
        }

        public static double CentsToDollars(int cents)
        {
            return cents / 100d;
        }

        public static string FormatAmount(double amount)
        {
            return string.Format("{0:C}", amount);
        }
        
        public static double Round(double amount)
        {
            return Math.Round(amount, decimalPlaces, MidpointRounding.AwayFromZero); 
        }
    }
}
