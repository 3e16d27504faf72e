using System;
using System.IO;
using System.Text;

namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// Implements an on-demand UTF-8 file reader so we don't have
    /// to store the entire file in memory at once for parsing. Files
    /// can get quite large.
    /// </summary>
    public class Utf8Reader
    {
        /// <summary>
        /// Holds the state of whether the end-of-file has been encountered while reading.
        /// </summary>
        private bool _eof;

        /// <summary>
        /// Contains the current line number in UnderlyingStream.
        /// </summary>
        private int _lineNumber;

        /// <summary>
        /// Indicates if the underlying stream is at EOF.
        /// </summary>
        public bool IsEof { get { return _eof; } }

        /// <summary>
        /// The underlying file stream.
        /// </summary>
        public readonly Stream UnderlyingStream;

        /// <summary>
        /// A buffer of the characters on the current line in the file.
        /// </summary>
        private StringBuilder _line;

        /// <summary>
        /// The line number the file is currently on.
        /// </summary>
        public int LineNumber { get { return _lineNumber; } }

        /// <summary>
        /// If true, when a newline is hit in Read() the line is stored and may be retrieved
        /// at any time in CurrentLine.
        /// </summary>
        public readonly bool KeepCurrentLineFlag;

        /// <summary>
        /// If KeepCurrentLine flag is true, this returns the accumulation of the current line.
        /// If the flag is false, a string detailing the error is returned instead.
        /// </summary>
        public string CurrentLine
        {
            get
            {
                if (!KeepCurrentLineFlag)
                {
                    return "Utft8Reader line buffering not set.";
                }

                return _line.ToString();
            }
        }

        /// <summary>
        /// Continues reading characters from the stream until EOF is returned or
        /// a newline is encounter. This is used to handle error handling while
        /// parsing XML.
        /// </summary>
        /// <returns>The full text from index 0 of the current line. An error string
        /// is returned if the KeepCurrentLine flag is not set.</returns>
        public string ReadFullCurrentLine()
        {
            if (!KeepCurrentLineFlag)
            {
                return "Utft8Reader line buffering not set.";
            }

            while (!_eof)
            {
                int ch = ReadCharacter();

                if (ch < 0)
                {
                    _eof = true;
                }
                else if ((char)ch == '\n')
                {
                    return _line.ToString();
                }
                else if (ch > 0xFFFF && ch <= 0x10FFFF)
                {
                    _line.Append(char.ConvertFromUtf32(ch));
                }
                else
                {
                    _line.Append((char)ch);
                }
            }

            return _line.ToString();
        }

        /// <summary>
        /// Construct a new UTF-8 reader.
        /// </summary>
        /// <param name="reader">The input stream to store and read from.</param>
        /// <param name="keepCurrentLine">If true, every time a newline character is read the
        /// string builder is cleared and set to the empty string. Otherwise the character is appended.</param>
        /// <exception cref="ArgumentNullException">When the input stream is null.</exception>
        public Utf8Reader(Stream reader, bool keepCurrentLine)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            UnderlyingStream = reader;
            KeepCurrentLineFlag = keepCurrentLine;

            if (KeepCurrentLineFlag)
            {
                _line = new StringBuilder();
            }
        }

        /// <summary>
        /// Read the next character from the stream and return it.
        /// </summary>
        /// <returns>Negative one when EOF is reached.</returns>
        public int Read()
        {
            int ch = ReadCharacter();

            if (ch < 0)
            {
                _eof = true;
                return ch;
            }

            if (ch == '\n')
            {
                _lineNumber++;
            }

            if (KeepCurrentLineFlag)
            {
                if ((char)ch == '\n')
                {
                    _line.Clear();
                }
                else if (ch > 0xFFFF && ch <= 0x10FFFF)
                {
                    _line.Append(char.ConvertFromUtf32(ch));
                }
                else
                {
                    _line.Append((char)ch);
                }
            }

            return ch;
        }

        /// <summary>
        /// Read a single, full UTF-8 character (1 to 4 bytes). If the end of the stream
        /// is encountered, -1 is returned. This function does not accumulate characters
        /// in the storage StringBuilder, that is done in Read() which may call this
        /// function multiple times per character.
        /// </summary>
        /// <returns>The full UTF-8 character read from the stream. Negative one at EOF, U+FFFD for an invalid lead byte.</returns>
        private int ReadCharacter()
        {
            int b = UnderlyingStream.ReadByte();

            if (b == -1)
            {
                return -1;
            }

            if ((b & 0x80) == 0)
            {
                return b;
            }

            if ((b & 0xe0) == 0xc0)
            {
                int b1 = UnderlyingStream.ReadByte();
                if (b1 == -1)
                {
                    return -1;
                }

                return ((b & 0x1f) << 6) |
                       (b1 & 0x3f);
            }

            if ((b & 0xf0) == 0xe0)
            {
                int b1 = UnderlyingStream.ReadByte();
                if (b1 == -1)
                {
                    return -1;
                }

                int b2 = UnderlyingStream.ReadByte();
                if (b2 == -1)
                {
                    return -1;
                }

                return ((b & 0x0f) << 12) |
                       ((b1 & 0x3f) << 6) |
                       (b2 & 0x3f);
            }

            if ((b & 0xf8) == 0xf0)
            {
                int b1 = UnderlyingStream.ReadByte();
                if (b1 == -1)
                {
                    return -1;
                }

                int b2 = UnderlyingStream.ReadByte();
                if (b2 == -1)
                {
                    return -1;
                }

                int b3 = UnderlyingStream.ReadByte();
                if (b3 == -1)
                {
                    return -1;
                }

                return ((b & 0x0f) << 18) |
                       ((b1 & 0x3f) << 12) |
                       ((b2 & 0x3f) << 6) |
                       (b3 & 0x3f);
            }

            return 0xFFFD;
        }
    }
}
