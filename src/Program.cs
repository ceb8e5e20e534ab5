/*
 * Turns product features back on from command-line arguments, logging within a scope named after
 * the entry assembly. Main picks out arguments with an action prefix, ParseAction maps each value
 * to a ProgramAction, and the _actions table sends each one to SwitchActionStateBack, which calls
 * TurnOffApi.TurnOn. Actions run in argument order, and a repeated argument runs again. The exit
 * code is 1 if an unhandled exception escapes, otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalviBex.Api;
using JalviBex.Logging;
using JalviBex.Tools;
using NLog;

namespace JalviBex.TurnOn
{
    internal class Program
    {
        private static readonly string _assemblyName = Assembly.GetEntryAssembly().GetName().Name;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private enum ProgramAction
        {
            Unknown = 0,
            TurnOnProtection,
            TurnOnFirewall,
            TurnOnDeepGuard,
            TurnOnRealTimeScanning,
            TurnOffDebugLogging
        }

        /// <summary>
        /// Each action maps to a TurnOffApiAction, so TurnOnDeepGuard uses AggressiveApproval and
        /// TurnOffDebugLogging calls TurnOn with DebugLogging.
        /// </summary>
        private static readonly Dictionary<ProgramAction, Action> _actions =
            new Dictionary<ProgramAction, Action>
            {
                {ProgramAction.TurnOnProtection, () => SwitchActionStateBack(TurnOffApiAction.Protection)},
                {ProgramAction.TurnOnFirewall, () => SwitchActionStateBack(TurnOffApiAction.Firewall)},
                {
                    ProgramAction.TurnOnRealTimeScanning,
                    () => SwitchActionStateBack(TurnOffApiAction.RealTimeScanning)
                },
                {
                    ProgramAction.TurnOnDeepGuard,
                    () => SwitchActionStateBack(TurnOffApiAction.AggressiveApproval)
                },
                {
                    ProgramAction.TurnOffDebugLogging,
                    () => SwitchActionStateBack(TurnOffApiAction.DebugLogging)
                }
            };

        private static int Main(string[] args)
        {
            CrashDump.EnableCrashDumps();

            using (new LoggingScope(System.IO.Path.Combine("ui", _assemblyName)))
            {
                try
                {
                    _logger.Debug("Arguments: " + string.Join(" ", args));

                    // Only the text after the first '=' is kept, so "-a=x=y" yields "x".
                    // "/action=" yields an empty value that maps to Unknown and is dropped. The
                    // query is lazy, so parsing happens inside the try during the foreach.
                    var actions = args.Where(a =>
                        a.StartsWith("/action=", StringComparison.OrdinalIgnoreCase)
                        || a.StartsWith("--action=", StringComparison.OrdinalIgnoreCase)
                        || a.StartsWith("-a=", StringComparison.OrdinalIgnoreCase))
                        .Select(a => ParseAction(a.Split(new[] {'='})[1]))
                        .Where(a => a != ProgramAction.Unknown);

                    foreach (var action in actions)
                    {
                        if (_actions.ContainsKey(action))
                        {
                            _actions[action]();
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to turn on product features");
                    // An exception here stops any remaining actions from running.
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Only TurnOffApiException is caught and logged as a warning, so the remaining actions
        /// still run. Any other exception reaches Main and ends the run with exit code 1.
        /// </summary>
        private static void SwitchActionStateBack(TurnOffApiAction action)
        {
            try
            {
                _logger.Debug($"Switching {action} back...");
                var api = new TurnOffApi();
                api.TurnOn(action);
            }
            catch (TurnOffApiException e)
            {
                _logger.Warn($"Could not switch {action} back. Details: {e.Message}");
            }
        }

        private static ProgramAction ParseAction(string action)
        {
            // Upper-casing makes the match case-insensitive, so "turnOnFirewall" also matches.
            // Unmatched text falls through to Unknown.
            switch (action.ToUpperInvariant())
            {
                case "TURNONPROTECTION":
                    return ProgramAction.TurnOnProtection;
                case "TURNONFIREWALL":
                    return ProgramAction.TurnOnFirewall;
                case "TURNONDEEPGUARD":
                    return ProgramAction.TurnOnDeepGuard;
                case "TURNONREALTIMESCANNING":
                    return ProgramAction.TurnOnRealTimeScanning;
                case "TURNOFFDEBUGLOGGING":
                    return ProgramAction.TurnOffDebugLogging;
            }

            return ProgramAction.Unknown;
        }
    }
}
