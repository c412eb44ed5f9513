/*
 * Collects a text trace of timing and memory figures in shared static fields and writes it to a
 * file. StartProfile clears the log and takes a baseline sample. Each DumpInfo call then appends
 * one fixed-width row with the current memory status and elapsed times. SaveTrace writes the
 * column header followed by all rows as ASCII. Because the state is static, calls from anywhere in
 * the process add to the same log.
 */
using System;
using System.Text;
using System.IO;

namespace BriraRa.util {
    class MemoryProfiler {
        public static int profileStep = 0;
        public static string profileLog = "";
        public static DateTime globalStart = DateTime.MinValue;
        public static DateTime debugStart = DateTime.MinValue;
        public static MemoryInfo.MEMORYSTATUS profileStats;
        public static uint lastPhys = 0;
        public static string header = "";

        /// <summary>
        /// Time of the previous DumpInfo call. DateTime.MinValue makes the first row's last-dump
        /// column zero.
        /// </summary>
        private static DateTime lastDumpTime = DateTime.MinValue;
        public static void DumpInfo(int subStep, string id, string signature) {
            DateTime now = DateTime.Now;
            TimeSpan delta = now.Subtract(debugStart);
            TimeSpan total = now.Subtract(globalStart);
            TimeSpan lastDump = TimeSpan.Zero;
            if (lastDumpTime != DateTime.MinValue) lastDump = now.Subtract(lastDumpTime);
            MemoryInfo.GetMemoryStatus(ref profileStats);
            // The delta column subtracts unsigned values and casts the result to int, so a drop
            // shows as negative: 1000 - 1500 wraps to 4294966796, which becomes -500.
            profileLog += String.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}\r\n",
                (((profileStep.ToString("000")) + "," + subStep.ToString()).PadRight(10)),
                id.PadRight(20),
                signature.PadRight(10),
                ((delta.ToString() + "," + delta.Milliseconds.ToString("000")).PadRight(20)),
                profileStats.dwAvailPhys.ToString().PadLeft(10), ((int)(profileStats.dwAvailPhys - lastPhys)).ToString().PadLeft(10),
                profileStats.dwAvailPageFile.ToString().PadLeft(10), profileStats.dwAvailVirtual.ToString().PadLeft(10),
                profileStats.dwMemoryLoad.ToString().PadLeft(10), total.ToString().PadLeft(10),
                (lastDump.ToString() + "," + lastDump.Milliseconds.ToString("000")).PadRight(20));
            lastDumpTime = now;
            // The next row's delta is measured from this sample.
            lastPhys = profileStats.dwAvailPhys;
        }

        public static void StartProfile() {
            profileLog = "";
            profileStats = new MemoryInfo.MEMORYSTATUS();
            globalStart = DateTime.MinValue;
            lastDumpTime = DateTime.MinValue;
            bool SAVE_TRACE = true;
            if (SAVE_TRACE) {
                globalStart = DateTime.Now;
            }
            MemoryInfo.GetMemoryStatus(ref profileStats);
            // Baseline so that the first DumpInfo delta is measured from the start of profiling.
            lastPhys = profileStats.dwAvailPhys;
            header = "Iteraction Id                   Subtask    Duration              Mem. Phys   Delta      Pagefile    Virtual  Mem. load Time elaps Last dump delta\r\n";
        }
        public static void SaveTrace() {
            // The file name carries the current date and time, e.g.
            // profile.<yyyyMMdd>_<hhmmss>.txt in the \Temp folder.
            FileStream fs = System.IO.File.OpenWrite(String.Format(@"\Temp\profile.{0}_{1}.txt", DateTime.Now.ToString("yyyyMMdd"), DateTime.Now.ToString("hhmmss")));
            try {
                byte[] buffer = System.Text.ASCIIEncoding.ASCII.GetBytes(header);
                fs.Write(buffer, 0, buffer.GetLength(0));
                buffer = System.Text.ASCIIEncoding.ASCII.GetBytes(profileLog);
                fs.Write(buffer, 0, buffer.GetLength(0));
            } finally {
                if (fs != null) fs.Dispose();
            }
        }
    }
}
