using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CybeZo.Stubs;

namespace CybeZo.Tests
{
    /// <summary>
    /// What the tests share: one UI thread for every window, the stand-in bench of
    /// stubs/bench.cfg, and fresh copies of the sample set-ups and test data.
    /// </summary>
    public static class Stand
    {
        public static readonly string sRoot = FindRoot();
        private static BlockingCollection<Action> queue;
        private static bool bBenchUp;

        static Stand()
        {
            // What the program and the stand-ins print goes to console.log, not between the
            // runner's results.
            StreamWriter log = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "console.log")) { AutoFlush = true };
            Console.SetOut(TextWriter.Synchronized(log));
        }

        private static string FindRoot()
        {
            string sDir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(sDir, "stubs", "bench.cfg"))) sDir = Path.GetDirectoryName(sDir.TrimEnd('/'));
            return sDir;
        }

        /// <summary>
        /// Runs a test body on the one UI thread and passes on what it throws.
        /// </summary>
        public static void Ui(Action action)
        {
            lock (sRoot)
            {
                if (queue == null)
                {
                    queue = new BlockingCollection<Action>();
                    Thread thread = new Thread(delegate () { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            queue.Add(delegate
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.WaitOne();
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Handles the UI thread's messages until bDone, for at most nSeconds; onTick runs every
        /// half second, also inside a modal dialog.
        /// </summary>
        public static void Pump(Func<bool> bDone, int nSeconds, Action onTick = null)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
            if (onTick != null) timer.Tick += delegate { onTick(); };
            timer.Start();
            DateTime tEnd = DateTime.Now.AddSeconds(nSeconds);
            while (!bDone())
            {
                if (DateTime.Now > tEnd) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
            timer.Stop();
        }

        public static T Find<T>(System.Windows.Forms.Control parent, string sName) where T : System.Windows.Forms.Control
        {
            return (T)parent.Controls.Find(sName, true).Single();
        }

        /// <summary>
        /// A click on a control without a PerformClick, as the mouse would give it.
        /// </summary>
        public static void Click(System.Windows.Forms.Control control)
        {
            typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// The visible windows of type T.
        /// </summary>
        public static T[] Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Where(f => f.Visible).ToArray();
        }

        public static void BenchUp()
        {
            lock (sRoot)
            {
                if (!bBenchUp) Bench.Start(Path.Combine(sRoot, "stubs", "bench.cfg"));
                bBenchUp = true;
            }
        }

        public static Scanner Scanner(string sAddress)
        {
            return Bench.lstScanners.Single(s => s.sAddress == sAddress);
        }

        /// <summary>
        /// A fresh copy of a sample set-up of stubs/samples, or of the test data with "data".
        /// </summary>
        public static string Copy(string sName)
        {
            string sFrom = sName == "data" ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data") : Path.Combine(sRoot, "stubs", "samples", sName);
            string sDir = Path.Combine(Path.GetTempPath(), "cybezo-" + sName + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(sDir);
            foreach (string sFile in Directory.GetFiles(sFrom)) File.Copy(sFile, Path.Combine(sDir, Path.GetFileName(sFile)));
            return sDir;
        }
    }
}
