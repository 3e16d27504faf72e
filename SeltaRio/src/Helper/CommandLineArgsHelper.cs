/*
 * Turns command-line arguments into static option flags and overrides that the rest of the program
 * reads. ParseArgs clears Options and offers each argument to command classes found by reflection.
 * It then adds fixed flags. A command instance is created once per parse and reused for later
 * arguments. The first command whose RunCommand returns true claims the argument and ends the
 * search for it.
 */
using SeltaRio.Helper.Base;
using SeltaRio.Helper.Interface;
using SeltaRio.Utility.Attributes;
using DotNetPLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SeltaRio.Helper
{
    public static class CommandLineArgsHelper
    {
        public static CommandLineOptions Options = CommandLineOptions.None;
        public static bool IsSamplePeriodOverriden = false;
        public static bool SaveInventoryJson = false;
        public static int SamplePeriodOverride = 0;
        public static string WmiTargetsFile = null;
        public static string SshTargetsFile = null;
        public static string WebServiceUrlOverride = null;
        public static string LanguageOverride = null;
        public static string MetaFileOverride = null;
        public static string UserFlowSelectOverride = null;
        public static List<string> TestFlags = new List<string>();
        /// <summary>
        /// Only Options is reset here, so the other static fields keep values from any earlier
        /// parse. ExtraFlags must run after RunArgs so it can see whether a command set
        /// UseAppDataFolder.
        /// </summary>
        public static void ParseArgs(string[] args)
        {
            Options = CommandLineOptions.None;
            RunArgs(args);
            ExtraFlags();
        }

        private static void RunArgs(string[] args)
        {
            IEnumerable<Type> types = GetAssemblyTypes();
            var CommandLineStrategies = new Dictionary<Type, ICommand>();

            foreach (string arg in args)
            {
                // Types are tried in reflection order, so when two commands accept the same
                // argument only the first one runs. An argument that no command accepts is skipped
                // without notice.
                foreach (Type type in types)
                {
                    ICommand execution;
                    if (CommandLineStrategies.ContainsKey(type)) { execution = CommandLineStrategies[type]; }
                    else
                    {
                        execution = (ICommand)Activator.CreateInstance(type);
                        CommandLineStrategies.Add(type, execution);
                    }

                    bool executionRan = execution.RunCommand(arg);
                    if (executionRan)
                    {
                        break;
                    }
                }
            }
        }

        private static System.Collections.Generic.IEnumerable<Type> GetAssemblyTypes()
        {
            // Builds the namespace name SeltaRio.Helper.Commands. Only types in exactly that
            // namespace that carry CommandLineAttribute, inherited or declared, are used.
            string commandNamespace = $"{typeof(CommandLineArgsHelper).Namespace}.{"Commands"}";

            // The query is deferred, so the filter runs again for every argument. Instances are
            // still created only once per type because of the dictionary in RunArgs.
            var types = Assembly.GetExecutingAssembly().GetTypes()
                .Where(w => w.Namespace == commandNamespace && w.GetCustomAttribute(typeof(CommandLineAttribute), true) != null)
                .Select(s => s);

            return types;
        }

        private static void ExtraFlags()
        {
            Options |= CommandLineOptions.DisableHandlerLogging;

            Options |= CommandLineOptions.UseResultsFile;

            // UseExeFolder is the default output location and is added only when no argument chose
            // UseAppDataFolder.
            if (!Options.HasFlag(CommandLineOptions.UseAppDataFolder))
                Options |= CommandLineOptions.UseExeFolder;
        }
    }
}
