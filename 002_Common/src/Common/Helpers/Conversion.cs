/*
 * Parses a yes/no style string into a bool, ignoring case, and throws a FormatException for any
 * other text.
 */
using System;

namespace Common.Helpers
{
    public class Conversion
    {
        public static bool StringToBool(string p)
        {
            // Upper-casing first lets "yes", "Yes" and "y" all match; a null p throws here.
            string s = p.ToUpperInvariant();
            bool returnValue = false;
            if (s == "TRUE" || s == "YES" || s == "T" || s == "Y")
                returnValue = true;
            else if (s == "FALSE" || s == "NO" || s == "F" || s == "N")
                returnValue = false;
            else
                throw new FormatException("The string '" + p + "' cannot be converted to a boolean.");
            return returnValue;
        }
    }
}
