using System;
using System.Globalization;

namespace ZenneDex.Methods
{
    /// <summary>
    /// Number helpers that do not depend on the machine's culture.
    /// </summary>
    public static class CCMath
    {
        /// <summary>
        /// Reads a number written with a decimal comma or a decimal point, e.g. "1,5" and "1.5"
        /// both give 1.5; text that is not a number gives defaultValue.
        /// </summary>
        public static double TryParseUniversal(this string text, double defaultValue = 0)
        {
            double result;
            if (text != null && double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static double Round(double value, int digits)
        {
            return Math.Round(value, digits);
        }
    }
}
