using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace JalviBex.Logging
{
    /// <summary>
    /// Writes every message from Debug up to logs/&lt;name&gt;.log in the product's data folder until
    /// disposed.
    /// </summary>
    public class LoggingScope : IDisposable
    {
        public LoggingScope(string name)
        {
            var dataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalviBex");
            var config = new LoggingConfiguration();
            config.AddRule(LogLevel.Debug, LogLevel.Fatal,
                new FileTarget("file") {FileName = Path.Combine(dataFolder, "logs", name + ".log")});
            LogManager.Configuration = config;
        }

        public void Dispose()
        {
            LogManager.Shutdown();
        }
    }
}
