// Stand-in for the security product's turn-off API: the product itself can't be had here. Its state
// is the text file turnedoff.txt in the product's data folder, one TurnOffApiAction name a line,
// each an action that is turned off now.
using System;
using System.IO;
using System.Linq;

namespace JalviBex.Api
{
    public enum TurnOffApiAction
    {
        Protection,
        Firewall,
        RealTimeScanning,
        AggressiveApproval,
        DebugLogging
    }

    public class TurnOffApiException : Exception
    {
        public TurnOffApiException(string message) : base(message)
        {
        }
    }

    public class TurnOffApi
    {
        private static readonly string _stateFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "JalviBex",
            "turnedoff.txt");

        public void TurnOn(TurnOffApiAction action)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(_stateFile);
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                throw new TurnOffApiException($"Product state file {_stateFile} not found");
            }

            File.WriteAllLines(_stateFile, lines.Where(l => l != action.ToString()));
        }
    }
}
