/*
 * Maps a list of BaseEntry records to a single ValdafenDataType from the collector API service.
 */
using GartaTro.SyvoVel.CollectorApiService;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.Translators
{
    public interface IDPackDataTypeTranslator
    {
        ValdafenDataType Translate(List<BaseEntry> entries);
    }
}
