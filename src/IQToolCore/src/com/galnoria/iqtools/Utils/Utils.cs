using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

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

        /// <summary>
        /// Microseconds as "HH:mm:ss.ffffff"; the hours go on past 24.
        /// </summary>
        public static string TimeToShowVal(ulong microSec)
        {
            return string.Format("{0:00}:{1:00}:{2:00}.{3:000000}", microSec / 3600000000, microSec / 60000000 % 60, microSec / 1000000 % 60, microSec % 1000000);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// Runs the action on the application's UI thread and waits for it.
        /// </summary>
        public static void ToGuiThreadSync(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }
    }
}
