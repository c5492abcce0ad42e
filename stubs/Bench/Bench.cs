// Stand-in for the bench CybeZo drives; it is not the real instruments. It serves the pressure
// scanners (DSA units and enclosures) and an Ethernet CPM on TCP port 23 of their own loopback
// addresses, the pressure calibrator and the oven over TCP. They share one bench state: the
// pressure the calibrator applies and the oven temperature, from which the scanners compute their
// counts, and the tables uploaded to a scanner turn its counts into pressure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CybeZo.Stubs
{
    /// <summary>
    /// One entry of a channel's table: temperature plane, pressure and counts.
    /// </summary>
    public class Entry
    {
        public float fTemp;
        public float fPress;
        public int nCounts;
    }

    /// <summary>
    /// One pressure channel: a DSA channel or a port of an enclosure module.
    /// </summary>
    public class Chan
    {
        public int nC0;                 // Counts at 0 psi and 25 C.
        public bool bAbs;               // True for an absolute channel.
        public List<Entry> lstTable = new List<Entry>();    // Table as uploaded.
        public List<Entry> lstActive = new List<Entry>();   // Table in use since the last FILL.
        public float fZero;             // Zero correction in counts from CALZ or CALB.
        public float fTempM = 32767;    // DSA temperature: counts = TEMPB + TEMPM * degC.
        public float fTempB;
        public SortedDictionary<int, float[]> dictTemp = new SortedDictionary<int, float[]>();  // SET TEMP points: degC, counts.
    }

    /// <summary>
    /// A scanner on port 23: a DSA with channels 0-15, an enclosure with modules in slots 1-8,
    /// or a CPM that only takes outputs and sequences.
    /// </summary>
    public class Scanner
    {
        public string sAddress;
        public string sKind;            // dsa, cpm, or the enclosure type (rad ...)
        public bool bDsa;
        public string sSerial;
        public List<string> lstModules = new List<string>();    // Module serial of each slot.
        public Dictionary<string, Chan> dictChan = new Dictionary<string, Chan>();  // DSA "ch", enclosure "sn-port".
        public List<string> lstRcv = new List<string>();        // Every command received.
        public int nSaves;

        private List<string> lstNames = new List<string>();     // Settings in LIST order.
        private Dictionary<string, string> dictGroup = new Dictionary<string, string>();
        private Dictionary<string, string> dictValue = new Dictionary<string, string>();
        private List<string> lstChan1 = new List<string>();     // Enclosure scan list, "slot-port".
        private int nFrame;

        public Scanner(string pKind, string pAddress, Dictionary<string, string> dictArg)
        {
            sKind = pKind;
            sAddress = pAddress;
            bDsa = sKind == "dsa";
            sSerial = Arg(dictArg, "serial", "1");
            string sAbs = "," + Arg(dictArg, "abs", "") + ",";
            if (bDsa)
            {
                for (int ch = 0; ch < 16; ch++)
                {
                    AddChan(ch.ToString(), sAbs.Contains("," + ch + ","), Convert.ToInt32(sSerial) * 7 + ch * 13);
                }
            }
            else if (sKind != "cpm")
            {
                // modules=4101:8,4102:8 puts module 4101 with 8 ports in slot 1 and 4102 in slot 2.
                foreach (string sMod in Arg(dictArg, "modules", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] sPart = sMod.Split(':');
                    lstModules.Add(sPart[0]);
                    for (int p = 1; p <= Convert.ToInt32(sPart[1]); p++)
                    {
                        string sKey = sPart[0] + "-" + p;
                        AddChan(sKey, sAbs.Contains("," + sKey + ","), Convert.ToInt32(sPart[0]) * 7 + p * 13);
                    }
                }
            }
            DefaultSettings(Arg(dictArg, "version", bDsa ? "1.23" : "5.10"));
        }

        private static string Arg(Dictionary<string, string> dictArg, string sKey, string sDefault)
        {
            return dictArg.ContainsKey(sKey) ? dictArg[sKey] : sDefault;
        }

        /// <summary>
        /// A channel with a slightly wrong factory table at 25 C, so that an as received reading is
        /// off by about 0.3 % until a new table is filled.
        /// </summary>
        private void AddChan(string sKey, bool bAbs, int nSeed)
        {
            Chan c = new Chan { bAbs = bAbs, nC0 = 1000 + nSeed % 81 - 40 };
            foreach (float fPress in bAbs ? new float[] { 0, 15, 30 } : new float[] { -15, 0, 15 })
            {
                c.lstTable.Add(new Entry { fTemp = 25, fPress = fPress * 1.003f, nCounts = (int)Math.Round(Bench.Counts(c, fPress, 25)) });
            }
            c.lstActive = new List<Entry>(c.lstTable);
            dictChan[sKey] = c;
        }

        private void Def(string sGroup, string sName, string sValue)
        {
            lstNames.Add(sName);
            dictGroup[sName] = sGroup;
            dictValue[sName] = sValue;
        }

        private void DefaultSettings(string sVer)
        {
            Def("S", "ECHO", "0");
            Def("S", "PERIOD", "250");
            Def("S", bDsa ? "AVG" : "AVG1", "8");
            Def("S", bDsa ? "FPS" : "FPS1", "0");
            Def("S", "FORMAT", "1");
            Def("S", "BIN", "0");
            if (!bDsa)
            {
                Def("S", "ADTRIG", "0");
                Def("S", "SCANTRIG", "1");
                Def("S", "MPBS", "8");
            }
            Def("S", "ZC", "0");
            Def("S", "EU", "1");
            if (bDsa) Def("S", "XSCANTRIG", "0");
            Def("S", "UNITSCAN", "KPA");
            Def("S", "CVTUNIT", "6.894757");
            Def("C", "CALAVG", "16");
            Def("C", "CALZDLY", "15");
            Def("C", "DOUTCALZ", "0");
            Def("I", "SN", sSerial);
            Def("I", "MODEL", bDsa ? "3217" : sKind.ToUpper());
            Def("I", "VER", sVer);
            Def("I", "IPADD", sAddress);
            for (int n = 1; n <= 8; n++) Def("D", "DOUT" + n, "0");
            Def("PTP", "PTPEN", "1");
            Def("PTP", "TIME", "1");
            for (int ch = 0; ch < 16; ch++) Def("H", "PMAX" + ch, "15.0000");
            for (int ch = 0; ch < 16; ch++) Def("L", "PMIN" + ch, "-15.0000");
            Def("B", "BARO", Bench.fAtm.ToString("F4"));
            Def("N", "NEGCAL", "1");
        }

        public string Value(string sName)
        {
            lock (Bench.oLock)
            {
                return dictValue.ContainsKey(sName) ? dictValue[sName] : null;
            }
        }

        /// <summary>
        /// Answers one command line with the reply's lines, "" for none and null for no reply at
        /// all.
        /// </summary>
        public string Answer(string sLine)
        {
            string[] sTok = sLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string sCmd = sTok[0].ToUpper();
            lstRcv.Add(sLine);
            if (sKind == "cpm")
            {
                // DOUT n 0|1 and START seq are only recorded.
                return "";
            }
            switch (sCmd)
            {
                case "CALCMD":
                    return Bench.Calibrator(sLine.Substring(sLine.IndexOf(' ') + 1));
                case "VER":
                    return "VERSION " + dictValue["VER"];
                case "STATUS":
                    return "STATUS: READY";
                case "SET":
                    Set(sTok, sLine);
                    return "";
                case "LIST":
                    return List(sTok);
                case "INSERT":
                    Insert(sTok);
                    return "";
                case "DELETE":
                    foreach (Chan c in dictChan.Values)
                    {
                        List<Entry> lstSorted = Sorted(c.lstTable);
                        c.lstTable = lstSorted.Where((e, i) => i < Convert.ToInt32(sTok[1]) || i > Convert.ToInt32(sTok[2])).ToList();
                    }
                    return "";
                case "FILL":
                    foreach (Chan c in dictChan.Values) c.lstActive = new List<Entry>(c.lstTable);
                    return "";
                case "CALZ":
                case "CALB":
                    Zero(sCmd == "CALB" ? Convert.ToSingle(sTok[1], CultureInfo.InvariantCulture) : float.NaN);
                    return "";
                case "DOUT":
                    dictValue["DOUT" + sTok[1]] = sTok[2];
                    return "";
                case "TEMP":
                    return ModuleTemps();
                case "SCAN":
                    return Scan();
                case "SAVE":
                    nSaves++;
                    return "";
                default:
                    // CALCTEMP, LOGIN and anything unknown: the prompt alone.
                    Console.WriteLine(sAddress + " no action for " + sLine);
                    return "";
            }
        }

        private void Set(string[] sTok, string sLine)
        {
            string sName = sTok[1].ToUpper();
            string sValue = String.Join(" ", sTok.Skip(2));
            if (sName == "CHAN1")
            {
                if (sValue == "0") lstChan1.Clear();
                else lstChan1.Add(sValue);
            }
            else if (sName == "TEMP")
            {
                // SET TEMP ch index degC counts
                dictChan[sTok[2]].dictTemp[Convert.ToInt32(sTok[3])] = new float[] { Num(sTok[4]), Num(sTok[5]) };
            }
            else if (bDsa && (sName.StartsWith("TEMPM") || sName.StartsWith("TEMPB")))
            {
                Chan c = dictChan[sName.Substring(5)];
                if (sName[4] == 'M') c.fTempM = Num(sValue);
                else c.fTempB = Num(sValue);
            }
            else if (dictGroup.ContainsKey(sName) && dictGroup[sName] != "I")
            {
                dictValue[sName] = sValue;
            }
            else if (!dictGroup.ContainsKey(sName))
            {
                // Module lines of an MPF file (SET M... value sn) and SET SNk need no action here.
                Console.WriteLine(sAddress + " no action for " + sLine);
            }
        }

        private string List(string[] sTok)
        {
            string sWhat = sTok[1].ToUpper();
            List<string> lst = new List<string>();
            if (sWhat == "SG")
            {
                lst = lstChan1.Select(s => "SET CHAN1 " + s).ToList();
            }
            else if (sWhat == "P")
            {
                lst.Add("SET NUMMOD " + lstModules.Count);
                for (int k = 0; k < lstModules.Count; k++) lst.Add("SET SN" + (k + 1) + " " + lstModules[k]);
            }
            else if (sWhat == "MI")
            {
                string sSn = sTok[2];
                int nPorts = dictChan.Keys.Count(s => s.StartsWith(sSn + "-"));
                lst.AddRange(new string[] { "SET MSN " + sSn, "SET MTYPE ZOC", "SET MRANGE 15.000", "SET MUNIT PSI",
                    "SET MNTEMP 1", "SET MDATE 2026-01-01", "SET MNPORTS " + nPorts }.Select(s => s + " " + sSn));
            }
            else if ((sWhat == "G" || sWhat == "O") && sTok.Length > 2)
            {
                lst.Add((sWhat == "G" ? "SET MGAIN 1.000000 " : "SET MOFFSET 0.000000 ") + sTok[2]);
            }
            else if (sWhat == "G" || sWhat == "O")
            {
                for (int ch = 0; ch < 16; ch++) lst.Add((sWhat == "G" ? "SET GAIN" + ch + " 1.000000" : "SET OFFSET" + ch + " 0.000000"));
            }
            else if (sWhat == "M")
            {
                // LIST M first last channel: the entries with those indexes, as INSERT lines.
                string sKey = sTok[4];
                List<Entry> lstSorted = dictChan.ContainsKey(sKey) ? Sorted(dictChan[sKey].lstTable) : new List<Entry>();
                for (int i = Convert.ToInt32(sTok[2]); i <= Convert.ToInt32(sTok[3]) && i < lstSorted.Count; i++)
                {
                    Entry e = lstSorted[i];
                    lst.Add("INSERT " + (bDsa ? ((int)e.fTemp).ToString() : e.fTemp.ToString("F2", CultureInfo.InvariantCulture)) + " " + sKey + " " +
                        e.fPress.ToString("F5", CultureInfo.InvariantCulture) + " " + e.nCounts + " M");
                }
            }
            else
            {
                lst = lstNames.Where(s => dictGroup[s] == sWhat).Select(s => "SET " + s + " " + dictValue[s]).ToList();
            }
            return String.Join("\r\n", lst);
        }

        private static List<Entry> Sorted(List<Entry> lst)
        {
            return lst.OrderBy(e => e.fTemp).ThenBy(e => e.fPress).ToList();
        }

        /// <summary>
        /// INSERT degC channel psi counts M; an entry on the same plane at the same pressure is
        /// replaced.
        /// </summary>
        private void Insert(string[] sTok)
        {
            if (!dictChan.ContainsKey(sTok[2]))
            {
                Console.WriteLine(sAddress + " no channel " + sTok[2]);
                return;
            }
            Entry e = new Entry { fTemp = Num(sTok[1]), fPress = Num(sTok[3]), nCounts = Convert.ToInt32(sTok[4]) };
            Chan c = dictChan[sTok[2]];
            c.lstTable.RemoveAll(o => Math.Abs(o.fTemp - e.fTemp) <= 1.5f && Math.Abs(o.fPress - e.fPress) <= 1e-4f);
            c.lstTable.Add(e);
        }

        private static float Num(string s)
        {
            return Convert.ToSingle(s.Replace(",", ""), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With the reference on both sides, the zero correction makes the channel read 0, or the
        /// barometer fBaro on an absolute channel (CALB).
        /// </summary>
        private void Zero(float fBaro)
        {
            float fTemp = Bench.Temp();
            foreach (Chan c in dictChan.Values)
            {
                if (!c.bAbs)
                {
                    c.fZero = Bench.Counts(c, 0, fTemp) - Bench.Lookup(c.lstActive, 0, fTemp, true);
                }
                else if (!float.IsNaN(fBaro))
                {
                    c.fZero = Bench.Counts(c, Bench.fAtm, fTemp) - Bench.Lookup(c.lstActive, fBaro, fTemp, true);
                }
            }
        }

        private string ModuleTemps()
        {
            List<string> lst = new List<string>();
            for (int k = 0; k < lstModules.Count; k++) lst.Add("TEMP " + (k + 1) + " " + Bench.Temp().ToString("F2", CultureInfo.InvariantCulture));
            return String.Join("\r\n", lst);
        }

        /// <summary>
        /// One frame: counts when EU is 0, else pressure in the UNITSCAN unit, with the zero
        /// correction taken off when ZC is 1.
        /// </summary>
        private string Scan()
        {
            List<string> lst = new List<string>();
            float fTemp = Bench.Temp();
            bool bEu = dictValue["EU"] == "1";
            float fUnit = dictValue["UNITSCAN"] == "KPA" ? 6.894757f : 1;
            nFrame++;
            if (bDsa)
            {
                lst.Add("FRAME " + nFrame);
                for (int ch = 0; ch < 16; ch++)
                {
                    Chan c = dictChan[ch.ToString()];
                    int nTc = (int)Math.Round(8000 + 100 * fTemp);
                    lst.Add(ch + " " + Reading(c, fTemp, bEu, fUnit) + " " + (bEu ? DsaTemp(c, nTc).ToString("F2", CultureInfo.InvariantCulture) : nTc.ToString()));
                }
            }
            else
            {
                foreach (string sEntry in lstChan1)
                {
                    string[] sPart = sEntry.Split('-');
                    int nSlot = Convert.ToInt32(sPart[0]);
                    string sKey = nSlot <= lstModules.Count ? lstModules[nSlot - 1] + "-" + sPart[1] : "";
                    string sValue = dictChan.ContainsKey(sKey) ? Reading(dictChan[sKey], fTemp, bEu, fUnit) : "0";
                    lst.Add(nFrame + " 0 " + sPart[0] + " " + sPart[1] + " " + sValue);
                }
            }
            return String.Join("\r\n", lst);
        }

        private string Reading(Chan c, float fTemp, bool bEu, float fUnit)
        {
            float fCounts = Bench.Counts(c, c.bAbs ? Bench.fAtm + Bench.fDiffPress : Bench.fDiffPress, fTemp);
            if (dictValue["ZC"] == "1") fCounts -= c.fZero;
            if (!bEu) return ((int)Math.Round(fCounts)).ToString();
            return (Bench.Lookup(c.lstActive, fCounts, fTemp, false) * fUnit).ToString("F5", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// DSA temperature in degC from the uploaded TEMPM/TEMPB, else from the SET TEMP points,
        /// else the factory scale.
        /// </summary>
        private float DsaTemp(Chan c, int nTc)
        {
            if (c.fTempM != 32767 && c.fTempM != 0) return (nTc - c.fTempB) / c.fTempM;
            if (c.dictTemp.Count >= 2)
            {
                return Bench.Interp(c.dictTemp.Values.Select(a => new float[] { a[1], a[0] }).OrderBy(a => a[0]).ToList(), nTc);
            }
            return (nTc - 8000) / 100f;
        }
    }

    /// <summary>
    /// The shared bench: listeners, the applied pressure and the oven.
    /// </summary>
    public static class Bench
    {
        public const float fAtm = 14.696f;
        public static readonly object oLock = new object();
        public static List<Scanner> lstScanners = new List<Scanner>();
        public static float fDiffPress;     // Pressure of the port side over the reference, psi.

        private static Dictionary<int, float> dictReading = new Dictionary<int, float>();
        private static HashSet<int> setAbsCal = new HashSet<int>();
        private static int nLastAdd = 1;
        private static DateTime tSet = DateTime.Now;
        private static float fSetPoint = 25, fOvenTemp = 25;
        private static DateTime tOven = DateTime.Now;
        private static string sReadTemp = "TEMP?", sSetTemp = "SETTEMP";
        private static List<TcpListener> lstListeners = new List<TcpListener>();

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "bench.cfg");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts every listener the configuration names, one a line: kind address key=value ...
        /// </summary>
        public static void Start(string sConfig)
        {
            foreach (string sRaw in File.ReadAllLines(sConfig))
            {
                string sLine = sRaw.Split('#')[0].Trim();
                if (sLine == "") continue;
                string[] sTok = sLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                Dictionary<string, string> dictArg = sTok.Skip(2).Select(s => s.Split('=')).ToDictionary(a => a[0], a => a[1]);
                string[] sHost = sTok[1].Split(':');
                if (sTok[0] == "calibrator")
                {
                    foreach (string s in (dictArg.ContainsKey("abs") ? dictArg["abs"] : "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        setAbsCal.Add(Convert.ToInt32(s));
                    }
                    Listen(sHost[0], Convert.ToInt32(sHost[1]), Calibrator, false);
                }
                else if (sTok[0] == "oven")
                {
                    if (dictArg.ContainsKey("read")) sReadTemp = dictArg["read"];
                    if (dictArg.ContainsKey("set")) sSetTemp = dictArg["set"];
                    Listen(sHost[0], Convert.ToInt32(sHost[1]), Oven, true);
                }
                else
                {
                    Scanner scanner = new Scanner(sTok[0], sHost[0], dictArg);
                    lstScanners.Add(scanner);
                    Listen(sHost[0], 23, scanner.Answer, false);
                }
            }
        }

        /// <summary>
        /// Stops every listener, for a test that started the bench itself.
        /// </summary>
        public static void Stop()
        {
            foreach (TcpListener l in lstListeners) l.Stop();
        }

        public static void Listen(string sAddress, int nPort, Func<string, string> answer, bool bOven)
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(sAddress), nPort);
            listener.Start();
            lstListeners.Add(listener);
            Console.WriteLine("Listening on " + sAddress + ":" + nPort);
            new Thread(delegate ()
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(delegate () { Serve(client, answer, bOven); }) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Reads CR or LF ended commands and writes each reply in one write, its lines ended by
        /// CR LF and the whole by the prompt; a null reply writes nothing. The oven's text
        /// replies carry no prompt, and its ModBus frames start with a 0 byte.
        /// </summary>
        private static void Serve(TcpClient client, Func<string, string> answer, bool bOven)
        {
            NetworkStream s = client.GetStream();
            StringBuilder sb = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                int n;
                while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (bOven && sb.Length == 0 && buffer[0] == 0)
                    {
                        for (int i = 0; i + 12 <= n; i += 12) Write(s, ModBus(buffer.Skip(i).Take(12).ToArray()));
                        continue;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        char c = (char)buffer[i];
                        if (c != '\r' && c != '\n')
                        {
                            sb.Append(c);
                            continue;
                        }
                        string sLine = sb.ToString().Trim();
                        sb.Clear();
                        if (sLine == "") continue;
                        string sReply;
                        lock (oLock)
                        {
                            sReply = answer(sLine);
                        }
                        if (sReply != null)
                        {
                            Write(s, Encoding.ASCII.GetBytes(sReply + (bOven ? "\r\n" : "\r\n>")));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
            client.Close();
        }

        private static void Write(NetworkStream s, byte[] data)
        {
            s.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Calibrator command, with or without its address digits in front: SM3N, ZO, GP x, GN x,
        /// RP, STABLE?, CHAN and MEASURE. GP and GN set the pressure the scanners see; an absolute
        /// calibrator's x is absolute.
        /// </summary>
        public static string Calibrator(string sLine)
        {
            int i = 0;
            while (i < sLine.Length && char.IsDigit(sLine[i])) i++;
            if (i > 0) nLastAdd = Convert.ToInt32(sLine.Substring(0, i));
            string[] sTok = sLine.Substring(i).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            bool bAbs = setAbsCal.Contains(nLastAdd);
            float fVent = bAbs ? fAtm : 0;
            switch (sTok[0].ToUpper())
            {
                case "ZO":
                    dictReading[nLastAdd] = fVent;
                    fDiffPress = 0;
                    tSet = DateTime.Now;
                    return "";
                case "GP":
                case "GN":
                    float fValue = Convert.ToSingle(sTok[1], CultureInfo.InvariantCulture);
                    float fDiff = bAbs ? fValue - fAtm : fValue;
                    dictReading[nLastAdd] = fValue;
                    fDiffPress = sTok[0].ToUpper() == "GN" ? -fDiff : fDiff;
                    tSet = DateTime.Now;
                    return "";
                case "RP":
                    return (dictReading.ContainsKey(nLastAdd) ? dictReading[nLastAdd] : fVent).ToString("F4", CultureInfo.InvariantCulture);
                case "STABLE?":
                    return (DateTime.Now - tSet).TotalSeconds > 1 ? "Y" : "N";
                case "CHAN":
                case "MEASURE":
                    // Nobody reads a reply to these.
                    return null;
                default:
                    // SM3N changes nothing here.
                    return "";
            }
        }

        /// <summary>
        /// Oven text command: the read command answers the temperature, the set command moves the
        /// set point; nothing else is answered (null).
        /// </summary>
        public static string Oven(string sLine)
        {
            if (sLine == sReadTemp) return Temp().ToString("F1", CultureInfo.InvariantCulture);
            if (sLine.StartsWith(sSetTemp + " "))
            {
                Temp();
                fSetPoint = Convert.ToSingle(sLine.Substring(sLine.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture);
            }
            return null;
        }

        /// <summary>
        /// ModBus-TCP: write holding register 2 (set point in tenths) or 199 (run), read input
        /// registers 0-3 (temperature + 100 in tenths, twice, set point, run).
        /// </summary>
        private static byte[] ModBus(byte[] req)
        {
            lock (oLock)
            {
                int nReg = req[8] << 8 | req[9];
                short nValue = (short)(req[10] << 8 | req[11]);
                if (req[7] == 6)
                {
                    if (nReg == 2)
                    {
                        Temp();
                        fSetPoint = nValue / 10f;
                    }
                    return req;
                }
                short nPv = (short)Math.Round((Temp() + 100) * 10);
                short nSp = (short)(fSetPoint * 10);
                return new byte[] { req[0], req[1], 0, 0, 0, 11, req[6], 4, 8, (byte)(nPv >> 8), (byte)nPv, (byte)(nPv >> 8), (byte)nPv,
                    (byte)(nSp >> 8), (byte)nSp, 0, 1 };
            }
        }

        /// <summary>
        /// Oven temperature, moving to the set point with a 10 s time constant.
        /// </summary>
        public static float Temp()
        {
            DateTime tNow = DateTime.Now;
            fOvenTemp = fSetPoint + (fOvenTemp - fSetPoint) * (float)Math.Exp(-(tNow - tOven).TotalSeconds / 10);
            tOven = tNow;
            return fOvenTemp;
        }

        /// <summary>
        /// Raw counts of a channel at fPress psi and fTemp degC: 1000 counts a psi with a small
        /// temperature drift.
        /// </summary>
        public static float Counts(Chan c, float fPress, float fTemp)
        {
            return c.nC0 + 1000 * fPress * (1 + 2e-4f * (fTemp - 25)) + 2 * (fTemp - 25);
        }

        /// <summary>
        /// Pressure from counts by a table (or counts from pressure when bInverse): linear within
        /// each temperature plane, and linear in temperature between planes. With no plane of two
        /// points the factory scale is used.
        /// </summary>
        public static float Lookup(List<Entry> lstTable, float fValue, float fTemp, bool bInverse)
        {
            List<float[]> lstPlane = new List<float[]>();   // temperature, result
            foreach (var plane in lstTable.Where(e => e.nCounts != -32768).GroupBy(e => (int)Math.Round(e.fTemp / 3)))
            {
                List<float[]> lstPoint = plane.Select(e => bInverse ? new float[] { e.fPress, e.nCounts } : new float[] { e.nCounts, e.fPress })
                    .OrderBy(a => a[0]).ToList();
                if (lstPoint.Count >= 2) lstPlane.Add(new float[] { plane.Average(e => e.fTemp), Interp(lstPoint, fValue) });
            }
            if (lstPlane.Count == 0) return bInverse ? 1000 + 1000 * fValue : (fValue - 1000) / 1000;
            lstPlane = lstPlane.OrderBy(a => a[0]).ToList();
            if (fTemp <= lstPlane[0][0]) return lstPlane[0][1];
            if (fTemp >= lstPlane[lstPlane.Count - 1][0]) return lstPlane[lstPlane.Count - 1][1];
            return Interp(lstPlane, fTemp);
        }

        /// <summary>
        /// Linear interpolation in points sorted by x, extrapolating past both ends.
        /// </summary>
        public static float Interp(List<float[]> lstPoint, float fX)
        {
            int i = 1;
            while (i < lstPoint.Count - 1 && fX > lstPoint[i][0]) i++;
            float[] a = lstPoint[i - 1], b = lstPoint[i];
            if (b[0] == a[0]) return a[1];
            return a[1] + (b[1] - a[1]) * (fX - a[0]) / (b[0] - a[0]);
        }
    }
}
