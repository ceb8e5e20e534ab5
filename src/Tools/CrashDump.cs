using System;
using System.IO;
using System.Reflection;
using Microsoft.Diagnostics.NETCore.Client;

namespace JalviBex.Tools
{
    public static class CrashDump
    {
        /// <summary>
        /// From now on an unhandled exception writes a dump of the process to
        /// dumps/&lt;assembly name&gt;.&lt;process id&gt;.dmp in the product's data folder.
        /// </summary>
        public static void EnableCrashDumps()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => WriteDump();
        }

        private static void WriteDump()
        {
            var folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "JalviBex",
                "dumps");
            Directory.CreateDirectory(folder);
            var processId = Environment.ProcessId;
            var name = Assembly.GetEntryAssembly().GetName().Name;
            new DiagnosticsClient(processId).WriteDump(
                DumpType.Normal, Path.Combine(folder, $"{name}.{processId}.dmp"));
        }
    }
}
