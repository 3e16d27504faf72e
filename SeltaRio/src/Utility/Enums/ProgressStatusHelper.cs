/*
 * Singleton helper that parses and validates ProgressStatus values through EnumHelper.
 */
using System;

namespace SeltaRio.Utility.Enums
{
    public sealed class ProgressStatusHelper : EnumHelper<ProgressStatusHelper, ProgressStatus>
    {
        private ProgressStatusHelper() : base("Progress Status")
        {
        }
    }
}
