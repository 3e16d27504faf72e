/*
 * Marks a class with a command string; AllowMultiple is false, so each class carries at most one.
 */
using System;

namespace SeltaRio.Utility.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CommandLineAttribute : Attribute
    {
        public CommandLineAttribute(string command)
        {
            Command = command;
        }

        public string Command { get; private set; }
    }
}
