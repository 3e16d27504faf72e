/*
 * Reads ASUP text files from disk and hands them to the AsupParser library, either to parse one
 * file into a ParserResult or to validate a batch. Validation walks the files in order and checks
 * each one with the library. It also requires every file to report the same serial number as the
 * first. Library exceptions become WelleVexValidationException with a localized message naming the
 * file. The exception type for a failed single-file parse sits beside the class.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.WelleVex.AsupParser;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DotNetPLog;

namespace GartaTro.AssetType.WelleVex.Parser
{
    public class WelleVexParser : IWelleVexParser
    {
        public ParserResult ParseAsup(string asupFilePath)
        {
            // Only the path text is checked here; a missing or unreadable file surfaces as the
            // IOException from File.ReadAllText.
            Enforce.NotNullOrWhitespace(asupFilePath, nameof(asupFilePath));

            var asup = File.ReadAllText(asupFilePath);

            // The result carries IsParsed and ParserFailedException, which the adaptor's
            // ParseFiles inspects before using Asup.
            return new GartaTro.WelleVex.AsupParser.Parser(asup).Parse();
        }
        
        public void ValidateAsups(IEnumerable<string> files, IProgress<IProgressDetails> progress, ITrace trace, CancellationToken cancellationToken)
        {
            Enforce.NotNull(files, nameof(files));
            Enforce.NotNull(cancellationToken, nameof(cancellationToken));

            // Stays empty until the first file's serial is read; every later file is compared with
            // it.
            var originalSerialNumber = string.Empty;
            // The first file is the serial-number reference; an empty sequence makes First throw
            // InvalidOperationException before any progress is reported.
            var originalFile = files.First();
            // Creates one progress step per file. The sequence is enumerated again for this count
            // and for the loop, which suits the List that the SCP client returns.
            var stepProgressHandler = new StepProgressHandler(progress, files.Count(), trace);

            foreach (var file in files)
            {
                // Cancellation is honoured between files, not during a single file's read or
                // validation.
                cancellationToken.ThrowIfCancellationRequested();

                stepProgressHandler.NextStep($"Validating ASUP {file}");

                var asup = File.ReadAllText(file);
                var validator = new GartaTro.WelleVex.AsupParser.Parser(asup);

                try
                {
                    // Exceptions of the two caught types, whether from Validate or from
                    // GetSerialNumber, are rewrapped by the catch clauses below.
                    validator.Validate();

                    var serialNumber = validator.GetSerialNumber();

                    // Example: for files [a, b, c], a's serial X becomes the reference, so b and c
                    // must also report X.
                    if (file == originalFile)
                    {
                        originalSerialNumber = serialNumber;
                    }

                    // The mismatch exception is not one of the caught types, so it leaves the loop
                    // as thrown and stops validation at the first differing file.
                    if (originalSerialNumber != serialNumber)
                    {
                        // The message names the folder of the differing file, not the file itself.
                        var folderName = Path.GetDirectoryName(file);

                        var errorMessage = string.Format(Strings.GetString(Strings.StringIndex.WelleVexSerialNumberMismatchAmongstASUPs), folderName);

                        throw new WelleVexValidationException(errorMessage);
                    }
                }
                catch (InvalidAsupException invalidAsupException) when (invalidAsupException.InnerException is TruncatedAsupException)
                {
                    // Catch clauses are tried in order, so the filtered InvalidAsupException
                    // cases, here a truncated file, come before the plain clause that takes any
                    // other inner exception; the library exception is kept as inner exception.
                    throw new WelleVexValidationException(
                            string.Format(Strings.GetString(Strings.StringIndex.WelleVexASUPIsTruncated), file),
                            invalidAsupException);
                }
                catch (InvalidAsupException invalidAsupException) when (invalidAsupException.InnerException is VersionNotSupportedException)
                {
                    // The version is read from the same validator so the message can show both the
                    // file and the version it reports.
                    var version = validator.GetVersion();

                    throw new WelleVexValidationException(
                            string.Format(Strings.GetString(Strings.StringIndex.WelleVexUnsupportedVersion), file, version),
                            invalidAsupException);
                }
                catch (InvalidAsupException invalidAsupException) when (invalidAsupException.InnerException is LineEndingNotSupportedException)
                {
                    throw new WelleVexValidationException(
                            string.Format(Strings.GetString(Strings.StringIndex.WelleVexUnsupportedLineEndings), file),
                            invalidAsupException);
                }
                catch (InvalidAsupException invalidAsupException)
                {
                    // Any other invalid-ASUP cause, including one with no inner exception, gets
                    // the generic invalid-ASUP message.
                    throw new WelleVexValidationException(
                            string.Format(Strings.GetString(Strings.StringIndex.WelleVexInvalidASUP), file),
                            invalidAsupException);
                }
                catch (MatchNotFoundException matchNotFoundException)
                {
                    // A failed pattern match during validation or serial lookup gets the same
                    // generic invalid-ASUP message.
                    throw new WelleVexValidationException(
                            string.Format(Strings.GetString(Strings.StringIndex.WelleVexInvalidASUP), file),
                            matchNotFoundException);
                }

            }

            // Reached only when every file validated and matched the first file's serial.
            stepProgressHandler.Complete();
        }
    }

    /// <summary>
    /// Thrown by the adaptor's ParseFiles with the failing file path as its message and the
    /// parser's exception as inner exception.
    /// </summary>
    public class WelleVexParserFailedException : Exception
    {
        public WelleVexParserFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
