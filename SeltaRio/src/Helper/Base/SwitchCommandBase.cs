/*
 * Base for switches that take no value: RunCommand compares the whole argument, ignoring case,
 * with the CommandLine attribute's text and runs DoCommand only on a match, returning false
 * otherwise; the sealed overrides stop subclasses from altering this matching.
 */
using System;
using SeltaRio.Utility.Attributes;

namespace SeltaRio.Helper.Base
{
    public abstract class SwitchCommandBase<TCommand> : CommandBase<TCommand>
    {
        public sealed override bool RunCommand(string arg)
        {
            CommandLineAttribute attr = GetAttribute();
            if (!CheckCommand(arg, attr.Command))
            {
                return false;
            }
            return DoCommand();
        }

        protected sealed override bool CheckCommand(string arg, string command)
        {
            return arg.Equals(command, StringComparison.InvariantCultureIgnoreCase);
        }

        protected abstract bool DoCommand();
    }
}
