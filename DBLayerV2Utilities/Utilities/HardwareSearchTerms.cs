/*
 * Splits one newline-separated search string into main, secondary and exclusion terms. For
 * "a\nb\nc" the terms are "a", "b" and "c" in that order. Extra lines are ignored, and terms with
 * no line stay empty as the constructor set them.
 */
namespace DBLayerV2Utilities.Utilities
{
    internal class HardwareSearchTerms
    {
        public string MainSearch { get; set; }
        public string SecondarySearch { get; set; }
        public string Exclusion { get; set; }

        public HardwareSearchTerms()
        {
            Exclusion = SecondarySearch = MainSearch = string.Empty;
        }

        public void parseSearchTerms(string input)
        {
            string[] terms = input.Split(new char[] { '\n' });

            if (terms.Length == 0)
            {
                return;
            }

            MainSearch = terms[0];
            if (terms.Length > 1)
            {
                SecondarySearch = terms[1];
            }
            if (terms.Length > 2)
            {
                Exclusion = terms[2];
            }
        }
    }
}
