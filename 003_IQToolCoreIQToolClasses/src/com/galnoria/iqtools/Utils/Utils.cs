using System;
using System.Collections.Generic;
using System.Linq;

namespace com.galnoria.iqtools.Utils
{
    public static class Utils
    {
        /// <summary>
        /// Bytes as two upper-case hex digits each, separated by single spaces: "12 AB".
        /// </summary>
        public static string getByteStringFromByteArray(IEnumerable<byte> data)
        {
            return string.Join(" ", data.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Reads hex bytes separated by white space; an empty text gives an empty list. A token
        /// that is not a hex byte throws FormatException.
        /// </summary>
        public static List<byte> parseByteStringToByteArray(string text)
        {
            List<byte> res = new List<byte>();
            foreach (string token in text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token.Length > 2 || !byte.TryParse(token, System.Globalization.NumberStyles.HexNumber, null, out byte b))
                {
                    throw new FormatException("[" + token + "] is not a hex byte");
                }
                res.Add(b);
            }
            return res;
        }
    }
}
