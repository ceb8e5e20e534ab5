/*
 * Runs the built program under dotnet with a fresh data folder, then checks the turn-off state
 * file and the log it leaves behind. Each test first shapes ProductFolder (a full state file,
 * nothing at all, or a directory where the file should be), then calls Run, which returns the exit
 * code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace JalviBex.TurnOn.Tests
{
    /// <summary>
    /// Starts the built program as its users do, with its data folder in a fresh temporary folder.
    /// </summary>
    public class ProgramTests
    {
        private static readonly string[] _turnedOff =
            {"Protection", "Firewall", "RealTimeScanning", "AggressiveApproval", "DebugLogging"};

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty data home.
        /// </summary>
        private readonly string _dataHome = Directory.CreateTempSubdirectory().FullName;

        private string ProductFolder => Path.Combine(_dataHome, "JalviBex");

        private string StateFile => Path.Combine(ProductFolder, "turnedoff.txt");

        private string Log =>
            File.ReadAllText(Path.Combine(ProductFolder, "logs", "ui", "JalviBex.TurnOn.log"));

        private int Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") {WorkingDirectory = AppContext.BaseDirectory};
            start.ArgumentList.Add("JalviBex.TurnOn.dll");
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            // On Unix-like systems .NET takes LocalApplicationData from XDG_DATA_HOME, so the
            // program's JalviBex folder lands in ProductFolder.
            start.Environment["XDG_DATA_HOME"] = _dataHome;
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Theory]
        [InlineData("/action=TurnOnProtection", "Protection")]
        [InlineData("--ACTION=turnonfirewall", "Firewall")]
        [InlineData("-a=TurnOnDeepGuard=x", "AggressiveApproval")]
        [InlineData("/Action=TURNONREALTIMESCANNING", "RealTimeScanning")]
        [InlineData("-A=TurnOffDebugLogging", "DebugLogging")]
        public void EachActionSwitchesBackOnlyItsOwnFeature(string argument, string turnedOn)
        {
            Directory.CreateDirectory(ProductFolder);
            File.WriteAllLines(StateFile, _turnedOff);

            // The test expects /action=Bogus to change neither the exit code nor the state file.
            Assert.Equal(0, Run(argument, "/action=Bogus"));
            Assert.Equal(_turnedOff.Where(a => a != turnedOn), File.ReadAllLines(StateFile));
        }

        [Fact]
        public void MissingProductOnlyWarnsForEachAction()
        {
            // ProductFolder is never created, so the API reports the state file as not found, and
            // each action is expected only to be logged.
            Assert.Equal(0, Run("/action=TurnOnFirewall", "-a=TurnOnProtection"));
            var log = Log;
            Assert.Contains("Arguments: /action=TurnOnFirewall -a=TurnOnProtection", log);
            Assert.Contains("Could not switch Firewall back", log);
            Assert.Contains("Could not switch Protection back", log);
        }

        [Fact]
        public void OtherFailureReturnsOne()
        {
            // A directory at the state file's path makes reading fail with an error that the API's
            // not-found filter does not catch.
            Directory.CreateDirectory(StateFile);

            Assert.Equal(1, Run("/action=TurnOnFirewall"));
            Assert.Contains("Failed to turn on product features", Log);
        }
    }
}
