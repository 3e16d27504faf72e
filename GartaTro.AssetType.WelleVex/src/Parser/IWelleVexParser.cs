/*
 * Contract for reading one ASUP text file into a ParserResult, and for checking a batch of ASUP
 * files before they are parsed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.WelleVex.AsupParser.Core;

namespace GartaTro.AssetType.WelleVex.Parser
{
    public interface IWelleVexParser
    {
        ParserResult ParseAsup(string asupFilePath);
        void ValidateAsups(IEnumerable<string> files, IProgress<IProgressDetails> progress, ITrace trace, CancellationToken cancellationToken);
    }
}
