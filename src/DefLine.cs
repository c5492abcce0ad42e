using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Reads one field a line for the SetUp readers; the end of the file reads as "".
    /// </summary>
    internal static class DefLine
    {
        public static string Read(StreamReader swFile)
        {
            string sInput = swFile.ReadLine();
            if (sInput == null) return "";
            return sInput.Trim();
        }

        /// <summary>
        /// A file name; "-" and "" mean none and read as " ", the empty slot the callers skip.
        /// </summary>
        public static string ReadName(StreamReader swFile)
        {
            string sInput = Read(swFile);
            if (sInput == "-" || sInput == "") return " ";
            return sInput;
        }
    }
}
