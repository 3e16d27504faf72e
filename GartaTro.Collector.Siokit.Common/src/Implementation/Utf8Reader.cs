using System;
using System.IO;
using System.Text;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    // Reads utf8 characters and supports the ability to buffer up the current line.
    public class Utf8Reader
    {
        private bool _eof = false;
        public readonly Stream UnderlyingStream;
        private StringBuilder _line;
        private int _lineNumber;

        public readonly bool KeepCurrentLineFlag;

        public bool IsEof { get { return _eof; } }

        public int LineNumber { get { return _lineNumber; } }

        public string CurrentLine { get { return KeepCurrentLineFlag ? _line.ToString() : "Utft8Reader line buffering not set."; } }

        /// <summary>
        /// Reads ahead to the end of the current line so error messages can show the whole line.
        /// This consumes the rest of the line from the stream.
        /// </summary>
        public string ReadFullCurrentLine()
        {
            if (!KeepCurrentLineFlag) { return "Utft8Reader line buffering not set."; }

            do
            {
                int c = ReadCharacter();
                // A sequence cut short by the end of file also counts as end of file here, because
                // ReadCharacter returns -1 for it.
                if (c < 0) { _eof = true; }
                else if ((char)c == '\n') { return _line.ToString(); }
                else if (c > 0xFFFF && c <= 0x10FFFF) { _line.Append(char.ConvertFromUtf32(c)); }
                else { _line.Append((char)c); }
            }
            while (!_eof);

            return _line.ToString(); // Return what was collected so far.
        }

        // Disable default ctor:
        public Utf8Reader(Stream reader, bool keepCurrentLine)
        {
            if (reader == null) { throw new ArgumentNullException(nameof(reader)); }
            UnderlyingStream = reader;
            KeepCurrentLineFlag = keepCurrentLine;
            if (KeepCurrentLineFlag)
            {
                _line = new StringBuilder();
            }
        }

        /// <summary>
        /// Each newline increments the line number, so LineNumber starts at 0; when buffering is
        /// on, it also clears the line buffer.
        /// </summary>
        public int Read()
        {
            int c = ReadCharacter();
            if (c < 0) { _eof = true; return c; }

            if (c == '\n') { _lineNumber++; }

            if (KeepCurrentLineFlag)
            {
                if ((char)c == '\n')
                {
                    _line.Clear();
                }
                else if (c > 0xFFFF && c <= 0x10FFFF) { _line.Append(char.ConvertFromUtf32(c)); }
                else { _line.Append((char)c); }
            }

            return c;
        }

        /// <summary>
        /// Returns the decoded code point, -1 on end of stream or on a cut-short sequence, or
        /// U+FFFD on an invalid lead byte. Continuation bytes are not checked.
        /// </summary>
        private int ReadCharacter()
        {
            int c = UnderlyingStream.ReadByte();

            if (c == -1) { return -1; }

            if ((c & 0x80) == 0)
            {
                return c;
            }
            else if ((c & 0xE0) == 0xC0)
            {
                int c2 = UnderlyingStream.ReadByte();
                if (c2 == -1)
                    return -1;

                return ((c & 0x1F) << 6) | ((c2 & 0x3F));
            }
            else if ((c & 0xF0) == 0xE0)
            {
                int c2 = UnderlyingStream.ReadByte();
                if (c2 == -1)
                    return -1;

                int c3 = UnderlyingStream.ReadByte();
                if (c3 == -1)
                    return -1;

                return (((c & 0x0F) << 12) | (c2 & 0x3F) << 6 | (c3 & 0x3F));
            }
            else if ((c & 0xF8) == 0xF0)
            {
                int c2 = UnderlyingStream.ReadByte();
                if (c2 == -1)
                    return -1;

                int c3 = UnderlyingStream.ReadByte();
                if (c3 == -1)
                    return -1;

                int c4 = UnderlyingStream.ReadByte();
                if (c4 == -1)
                    return -1;

                return (((c & 0x0F) << 18) | (c2 & 0x3F) << 12 | (c3 & 0x3F) << 6 | (c4 & 0x3F));
            }
            else
            {
                return 0xFFFD;
            }
        }
    }
}
