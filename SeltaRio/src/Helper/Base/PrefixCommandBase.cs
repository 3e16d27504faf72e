/*
 * Base classes for command-line commands. The command text comes from the CommandLineAttribute on
 * the type given as TCommand. PrefixCommandBase accepts arguments that start with that text and
 * passes the remainder to DoCommand. For example, a command of -lang: with the argument -lang:en
 * gives en.
 */
using SeltaRio.Utility.Attributes;
using System;
using System.Reflection;

namespace SeltaRio.Helper.Base
{
    public abstract class CommandBase<TCommand> : Interface.ICommand
    {
        public abstract bool RunCommand(string arg);

        protected abstract bool CheckCommand(string arg, string command);

        /// <summary>
        /// Reads the attribute from TCommand, not from GetType(), so a subclass must pass its own
        /// type as TCommand.
        /// </summary>
        protected CommandLineAttribute GetAttribute() => (CommandLineAttribute)Attribute
                                                                    .GetCustomAttribute(typeof(TCommand), typeof(CommandLineAttribute));
    }

    public abstract class PrefixCommandBase<TCommand> : CommandBase<TCommand>
    {
        protected abstract bool DoCommand(string argValue);

        public sealed override bool RunCommand(string arg)
        {
            var commandAttr = GetAttribute();

            // Returning false lets CommandLineArgsHelper try the next command type.
            if (!CheckCommand(arg, commandAttr.Command))
                return false;

            string argValue = RemoveCommandPrefix(arg, commandAttr.Command);

            return DoCommand(argValue);
        }

        protected sealed override bool CheckCommand(string arg, string command)
        {
            // This StartsWith overload is case-sensitive and uses the current culture.
            return arg.StartsWith(command);
        }

        private string RemoveCommandPrefix(string arg, string command)
        {
            // Keeps everything after the prefix, so an argument equal to the command yields an
            // empty value.
            return arg.Substring(command.Length, arg.Length - command.Length);
        }
    }
}
