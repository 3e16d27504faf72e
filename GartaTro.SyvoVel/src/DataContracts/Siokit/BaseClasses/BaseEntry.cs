/*
 * Abstract base shared by the disk and network sample entries.
 */
using System;

namespace GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses
{
    [Serializable]
    public abstract class BaseEntry
    {
        protected BaseEntry()
        {
        }
    }
}
