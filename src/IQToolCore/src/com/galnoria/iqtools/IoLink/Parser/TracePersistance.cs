using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.galnoria.iqtools.Utils;
using UtilsClass = com.galnoria.iqtools.Utils.Utils;

namespace com.galnoria.iqtools.IoLink.Parser
{
    /// <summary>
    /// A segment file holds one raw record a line, as hex bytes separated by single spaces.
    /// </summary>
    public static class TracePersistance
    {
        public static void SaveRawToHexTxt(List<List<byte>> rawTrace, string path, IOperationProgress progress)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                for (int i = 0; i < rawTrace.Count; i++)
                {
                    writer.WriteLine(UtilsClass.getByteStringFromByteArray(rawTrace[i]));
                    progress?.ReportProgress(i + 1, rawTrace.Count);
                }
            }
        }

        /// <summary>
        /// Empty lines are skipped; a line that is not hex bytes throws FormatException.
        /// </summary>
        public static List<List<byte>> LoadRawFromHexTxt(string path)
        {
            return File.ReadLines(path).Where(line => line.Trim().Length > 0).Select(UtilsClass.parseByteStringToByteArray).ToList();
        }
    }
}
