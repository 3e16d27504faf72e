/*
 * Each sealed class here handles one command-line argument, named by its CommandLine attribute,
 * and records the result in static state on CommandLineArgsHelper. Arguments ending in "=" derive
 * from PrefixCommandBase and get a string value in DoCommand; the rest derive from
 * SwitchCommandBase and take none. Most of them OR a flag into the shared
 * CommandLineArgsHelper.Options, so flags from several arguments add up, and only /nowebservice
 * clears one. Every DoCommand shown returns true, even when the value cannot be used.
 */
using System;
using GartaTro.Collector.Telemetry;
using DotNetPLog;
using AppSettings = SeltaRio.Utility.Classes.AppSettings;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Utility.Attributes;
using SeltaRio.Helper.Base;
using GartaTro.Collector.Common;

namespace SeltaRio.Helper.Commands
{
    [CommandLine("/userflowoverride=")]
    public sealed class UserFlowSelectOverrideCommand : PrefixCommandBase<UserFlowSelectOverrideCommand>
    {
        /// <summary>
        /// The value is stored as given, with no check, and if this runs more than once the later
        /// value replaces the earlier one.
        /// </summary>
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.UserFlowSelectOverride = argValue;

            return true;
        }
    }

    [CommandLine("/inventoryJson")]
    public sealed class SaveInventoryJsonCommand : SwitchCommandBase<SaveInventoryJsonCommand>
    {
        protected override bool DoCommand()
        {
            // This switch sets its own bool on CommandLineArgsHelper rather than a flag in
            // Options.
            CommandLineArgsHelper.SaveInventoryJson = true;

            return true;
        }
    }

    [CommandLine("/lang=")]
    public sealed class LanguageCommand : PrefixCommandBase<LanguageCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            // Stored as given; nothing here checks that the value names a known language.
            CommandLineArgsHelper.LanguageOverride = argValue;

            return true;
        }
    }

    [CommandLine("/sample=")]
    public sealed class SampleCommand : PrefixCommandBase<SampleCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            // The value must parse as an Int32: "/sample=30" sets the flag and stores 30, while
            // "/sample=abc" or an out-of-range number leaves both fields as they were, and the
            // command still reports success.
            int override_val = 0;

            if (System.Int32.TryParse(argValue, out override_val) == true)
            {
                // The flag is set only next to a parsed value, so an override of 0 is still marked
                // as an override.
                CommandLineArgsHelper.IsSamplePeriodOverriden = true;
                CommandLineArgsHelper.SamplePeriodOverride = override_val;
            }

            return true;
        }
    }

    [CommandLine("/settest=")]
    public sealed class SetTestCommand : PrefixCommandBase<SetTestCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            // Each occurrence of /settest= calls Add on TestFlags, so several tests can be named
            // by repeating the argument.
            CommandLineArgsHelper.TestFlags.Add(argValue);

            return true;
        }
    }

    [CommandLine("/sshtargets=")]
    public sealed class SshTargetsCommand : PrefixCommandBase<SshTargetsCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            CommandLineArgsHelper.SshTargetsFile = argValue;
            // Options is combined with OR, so this switch adds a flag and never clears one.
            CommandLineArgsHelper.Options |= CommandLineOptions.WMI_TARGETS;

            return true;
        }
    }

    [CommandLine("/anon")]
    public sealed class AnonymizeCommand : SwitchCommandBase<AnonymizeCommand>
    {
        /// <summary>
        /// A switch like this only ORs one flag into Options, so giving the argument twice has the
        /// same effect as giving it once.
        /// </summary>
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.ANON;

            return true;
        }
    }

    [CommandLine("/config")]
    public sealed class ConfigCommand : SwitchCommandBase<ConfigCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.CONFIG;

            return true;
        }
    }

    [CommandLine("/extended")]
    public sealed class ExtendedSessionCommand : SwitchCommandBase<ExtendedSessionCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.EXTENDED_SESSION;

            return true;
        }
    }

    [CommandLine("/ignoreduplicates")]
    public sealed class IgnoreDuplicatesCommand : SwitchCommandBase<IgnoreDuplicatesCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.IGNORE_DUPLICATES;

            return true;
        }
    }

    [CommandLine("/threepar")]
    public sealed class ThreeParCommand : SwitchCommandBase<ThreeParCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.THREE_PAR_PERF;

            return true;
        }
    }

    [CommandLine("/isilonperformance")]
    public sealed class IsilonPerformanceCommand : SwitchCommandBase<IsilonPerformanceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.ISILON_PERF;

            return true;
        }
    }

    [CommandLine("/logwebservice")]
    public sealed class LogWebServiceCommand : SwitchCommandBase<LogWebServiceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.LOG_WEBSERVICE_REQUEST;

            return true;
        }
    }

    [CommandLine("/metafile=")]
    public sealed class MetaFileCommand : PrefixCommandBase<MetaFileCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            // The path and META_OVERRIDE are set together, so the flag is on whenever this
            // argument supplied a file.
            CommandLineArgsHelper.MetaFileOverride = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.META_OVERRIDE;

            return true;
        }
    }

    [CommandLine("/noraw")]
    public sealed class NoRawCommand : SwitchCommandBase<NoRawCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.NO_RAW;

            return true;
        }
    }

    [CommandLine("/nowebservice")]
    public sealed class NoWebServiceCommand : SwitchCommandBase<NoWebServiceCommand>
    {
        /// <summary>
        /// Clears AUTOUPLOAD, the flag that "/webservice=" sets.
        /// </summary>
        protected override bool DoCommand()
        {
            // AND with the complement removes only AUTOUPLOAD and leaves the other flags as they
            // are. The result depends on which command runs last: if /webservice= runs after this,
            // auto upload is on again. The URL stored in WebServiceUrlOverride is not cleared
            // here.
            CommandLineArgsHelper.Options &= ~CommandLineOptions.AUTOUPLOAD;

            return true;
        }
    }

    [CommandLine("/pdh")]
    public sealed class PdhCommand : SwitchCommandBase<PdhCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.PDH;

            return true;
        }
    }

    [CommandLine("/smoketest")]
    public sealed class SmokeTestCommand : SwitchCommandBase<SmokeTestCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.SMOKE_TEST;

            return true;
        }
    }

    [CommandLine("/soaptrace")]
    public sealed class SoapTraceCommand : SwitchCommandBase<SoapTraceCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.SOAP_TRACE;

            return true;
        }
    }

    [CommandLine("/uncompressed")]
    public sealed class UncompressedCommand : SwitchCommandBase<UncompressedCommand>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.UNCOMPRESSED;

            return true;
        }
    }

    [CommandLine("/unitypre42")]
    public sealed class UnityPre42Command : SwitchCommandBase<UnityPre42Command>
    {
        protected override bool DoCommand()
        {
            CommandLineArgsHelper.Options |= CommandLineOptions.UNITY_PRE4_2;

            return true;
        }
    }

    [CommandLine("/webservice=")]
    public sealed class WebServiceCommand : PrefixCommandBase<WebServiceCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            // Passing a URL is enough on its own to turn on AUTOUPLOAD; no separate switch is
            // needed.
            CommandLineArgsHelper.WebServiceUrlOverride = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.AUTOUPLOAD;

            return true;
        }
    }

    [CommandLine("/wmitargets=")]
    public sealed class WmiTargetsCommand : PrefixCommandBase<WmiTargetsCommand>
    {
        protected override bool DoCommand(string argValue)
        {
            // Same pattern as /sshtargets=: the path goes in its own field and WMI_TARGETS is ORed
            // into Options.
            CommandLineArgsHelper.WmiTargetsFile = argValue;
            CommandLineArgsHelper.Options |= CommandLineOptions.WMI_TARGETS;

            return true;
        }
    }
}
