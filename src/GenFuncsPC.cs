using System;

namespace EvnoTia.Common
{
    public static class GenFuncsPC
    {
        /// <summary>
        /// Pos as a whole percentage of Max, e.g. (4, 1) gives "25%". An empty list has no pages,
        /// so a Max of 0 counts as done: "100%".
        /// </summary>
        public static string GetPercentageString(int max, int pos)
        {
            if (max == 0) return "100%";
            return Math.Round(100.0 * pos / max) + "%";
        }
    }
}
