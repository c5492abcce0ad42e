// Stand-in for the field-cal engines that Device.CallFc starts, DsmFc051c.exe for an enclosure
// module and FieldCal56.exe for a DSA; it is not the real engines. It is built once and copied
// next to CybeZo.exe under both names, and its own file name tells which one it is. From the
// master table the program read off the device and the field inserts it measured, it writes the
// new master: on each channel the field points replace the master entries of their temperature
// plane.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CybeZo.Stubs
{
    public static class FieldCal
    {
        public static int Main(string[] args)
        {
            bool bDsa = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) == "FieldCal56";
            string sMaster = bDsa ? "master.txt" : "M" + args[0] + ".MPF";
            string sInsert = bDsa ? "insert.txt" : "I" + args[0] + ".txt";
            string sNewMaster = bDsa ? "newmast.txt" : "NM" + args[0] + ".MPF";
            Console.WriteLine("Field cal " + args[0] + ": " + sMaster + " + " + sInsert + " -> " + sNewMaster);
            try
            {
                List<string[]> lstInsert = File.ReadAllLines(sInsert).Select(s => Tokens(s)).Where(t => t.Length > 4).ToList();
                List<string> lstNew = new List<string>();
                foreach (string sLine in File.ReadAllLines(sMaster))
                {
                    string[] sTok = Tokens(sLine);
                    bool bReplaced = sTok.Length > 4 && sTok[0] == "INSERT" &&
                        lstInsert.Any(t => t[2] == sTok[2] && Math.Abs(Num(t[1]) - Num(sTok[1])) <= 1.5f);
                    if (!bReplaced) lstNew.Add(sLine);
                }
                lstNew.AddRange(lstInsert.Select(t => String.Join(" ", t)));
                File.WriteAllLines(sNewMaster, lstNew);
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Field cal failed: " + e.Message);
                return 1;
            }
        }

        private static string[] Tokens(string sLine)
        {
            return sLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static float Num(string s)
        {
            return Convert.ToSingle(s.Replace(",", ""), CultureInfo.InvariantCulture);
        }
    }
}
