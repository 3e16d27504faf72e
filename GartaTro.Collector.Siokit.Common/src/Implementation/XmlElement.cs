using System;
using System.Collections.Generic;
using System.Text;
using GartaTro.Collector.Common.Core;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    // Used to parse Xml:
    // - Supports attributes
    // - Supports tags and data between tags.
    // - Supports comments, but data is ignored.
    public class XmlElement
    {
        public readonly ElementType ElementType;
        public readonly string Name;

        private  Dictionary<string, XmlAttribute> _attributes = null;

        // Ignoring comments for now.
        private XmlElement(ElementType elementType)
        {
            this.Name = string.Empty;
            this.ElementType = elementType;
            this._attributes = null;
        }

        private XmlElement(ElementType elementType, string name, List<XmlAttribute> attributes)
        {
            this.ElementType = elementType;
            this.Name = name;

            if (attributes != null)
            {
                _attributes = new Dictionary<string, XmlAttribute>();
                foreach (var attribute in attributes)
                {
                    _attributes[attribute.Name] = attribute;
                }
            }
        }

        // After comment is read in, the reader is positioned at the first byte after the comment.
        private static XmlElement ConstructFromComment(Utf8Reader reader)
        {
            int c = reader.Read(); // first dash
            if (c != '-') { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.CurrentLine)); }

            c = reader.Read(); // second dash
            if (c != '-') { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.CurrentLine)); }

            int hyphenCount = 0;
            while(true)
            {
                c = reader.Read();
                if (c < 0) { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.CurrentLine)); }

                // After two dashes in a row, only '>' ends the comment; any other character resets
                // the count.
                if (hyphenCount == 0 || hyphenCount == 1) // Only want to count sequential hyphens.
                {
                    if (c == '-') { hyphenCount++; }
                    else { hyphenCount = 0; }
                    continue;
                }
                else
                {
                    if (c == '>') { return new XmlElement(ElementType.CommentTag); }
                    else { hyphenCount = 0; }
                }
            }
        }

        // Rules:
        //  - XML Header tags (e.g. <?xml version="1.0"?>) must be on their own line
        //  - If a tag has > 1 attribute, then each attribute must be on its own line.
        //  - Tag attributes must have a value.
        //  - Values must be written inside double quotes (single quotes not supported)

        // -- There are two fundamental types of XML parsing -- Streaming parsers (like SAX parsers) which don't hold a
        // full XML file in memory, and DOM parsers where the entire tree is held in memory.
        // Since Iokit XML files can be pretty big, we're using a streaming parser.
        public static XmlElement ReadFrom(Utf8Reader reader)
        {
            return ReadFrom(reader, new StringBuilder(64), new StringBuilder(32), new StringBuilder(32));
        }

        // This version let's you avoid allocates because you pre-declare the StringBuilders and then pass them in each call.
        // This is useful if you will be processing a lot of XmlElements to reduce the number of GC calls.
        public static XmlElement ReadFrom(Utf8Reader reader, StringBuilder tagName, StringBuilder attributeName, StringBuilder attributeValue)
        {
            var elementType = ElementType.Unset;

            tagName.Length = 0;
            List<XmlAttribute> attributes = null;

            // Scan for the beginning of the element
            int state;
            int c;
            do
            {
                c = reader.Read();
                if (c < 0)
                {
                    // End of stream before a tag starts is reported as a parse error, not as a
                    // normal end, so callers must stop once they have seen the last close tag.
                    throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                }

            } while(char.IsWhiteSpace((char)c));

            if ((char)c != '<')
            { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine())); }

            // In the name loop, state counts the characters of the tag name; 0 means nothing has
            // been read since '<'.
            state = 0; // Start;

            // Tag processing
            while (true)
            {
                c = reader.Read();
                if (c < 0)
                {
                    throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                }

                // Whitespace right after '<' is an error; after the name, it ends the name and
                // moves on to attributes.
                if (char.IsWhiteSpace((char)c))
                {
                    if (state == 0)
                    {
                        throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                    }
                    break; // If we are already reading a tag, then any whitespace is to terminate the tag.
                }
                else
                {
                    if (state == 0)
                    {
                        // '?' and '/' only set the type before any name character, so "</a>" is a
                        // close tag and "<?xml" is a header.
                        if (c == '!')
                        {
                            return ConstructFromComment(reader);
                        }
                        else if (elementType == ElementType.Unset && c =='?')
                        {
                            elementType = ElementType.XmlHeaderTag;
                            continue;
                        }
                        else if (elementType == ElementType.Unset && c == '/')
                        {
                            elementType = ElementType.CloseTag;
                            continue;
                        }
                    }

                    if (!char.IsLetterOrDigit((char)c))
                    {
                        // A '/' after the name, as in "<a/>", turns an open tag into an empty tag
                        // without adding to the name.
                        if (c == '/')
                        {
                            if (elementType == ElementType.OpenTag)
                            {
                                elementType = ElementType.EmptyTag;
                            }
                            else if (elementType == ElementType.CloseTag)
                            {
                                throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                            }
                            continue;
                        }
                        else if (c == '>')
                        {
                            if (state == 0)
                            {
                                throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                            }

                            if (tagName == null)
                            {
                                throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                            }
                            return new XmlElement(elementType, tagName.ToString(), attributes);
                        }
                        else
                        {
                            throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.CurrentLine));
                        }
                    }
                    else
                    {
                        if (elementType == ElementType.Unset)
                        {
                            elementType = ElementType.OpenTag;
                        }
                    }

                    state++;
                    tagName.Append((char)c);
                }
            }

            if (tagName == null)
            {
                throw new IokitReaderException("Xml parsing error. No tagName specified before end of stream.");
            }


            // Attribute processing
            // Gows either:
            //  Open Tag end:
            //     <out/>
            // Attributes
            //     <out attribute="3"/>
            // Value
            //     <out>3</out>
            while (true)
            {
                state = 0;
                bool hasWhiteSpaced = false;

                do // Attempt to get the beginning of an attribute name (sep from while(true) above).
                {
                    c = reader.Read();
                    if (c < 0) 
                    { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected end of file line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine())); }

                    if (char.IsWhiteSpace((char)c))
                    {
                        hasWhiteSpaced = true;
                        continue;
                    }

                    // A '/' anywhere among the attributes marks the element empty; a '?' is only
                    // allowed in a header tag.
                    if (c == '/')
                    {
                        if (elementType == ElementType.XmlHeaderTag)
                        {
                            throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                        }
                        else if (elementType == ElementType.OpenTag)
                        {
                            elementType = ElementType.EmptyTag;
                        }
                        else if (elementType == ElementType.CloseTag)
                        {
                            throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                        }


                        continue;
                    }
                    else if (c == '?')
                    {
                        if (elementType == ElementType.XmlHeaderTag)
                        {
                            continue;
                        }
                        throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                    }

                    break;
                } while(true);

                if (c == '>')
                {
                    return new XmlElement(elementType, tagName.ToString(), attributes);
                }
                else if(!char.IsLetterOrDigit((char)c))
                {
                    throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                }

                attributeName.Length = 0;
                attributeName.Append((char)c);
                if (attributes != null)
                {
                    // If an attribute already exists, we need to have gotten white space to get the next one.
                    if (!hasWhiteSpaced)
                    { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine())); }
                }

                // Read up to the '='
                bool nameEnded = false;
                while (true)
                {
                    state++;
                    c = reader.Read();
                    if (c == -1) { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine())); }
                    else if (!char.IsLetterOrDigit((char)c) && c == '=')
                    {
                        break;
                    }

                    // Whitespace ends the attribute name; only = may follow it.
                    if (char.IsWhiteSpace((char)c)) { nameEnded = true; continue; }
                    if (nameEnded || c == '>' || c == '/' || c == '<')
                    { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine())); }

                    attributeName.Append((char)c);
                }

                // Definition: For for this parser -> all string values must be enclosed in double quotes (").
                do { c = reader.Read(); } while (c >= 0 && char.IsWhiteSpace((char)c));
                if (c != '"')
                {
                    throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine()));
                }
                attributeValue.Length = 0;
                state = 0;
                while (true)
                {
                    c = reader.Read();
                    if (c < 0) { throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected character line: {0}. {1}", reader.LineNumber, reader.ReadFullCurrentLine())); }
                    if (c == '"')
                    {
                        break;
                    }
                    if (c > 0xFFFF && c <= 0x10FFFF) { attributeValue.Append(char.ConvertFromUtf32(c)); }
                    else { attributeValue.Append((char)c); }
                }

                if (attributes == null) { attributes = new List<XmlAttribute>(); }

                // A duplicate attribute name is kept in the list; when the dictionary is built,
                // the last occurrence wins.
                attributes.Add(new XmlAttribute(attributeName.ToString(), attributeValue.ToString()));
            }
        }

        /// <summary>
        /// Returns null when the element has no attributes or lacks this name, so callers must
        /// check for null before calling the Get methods.
        /// </summary>
        public XmlAttribute GetAttribute(string name)
        {
            if (name == null) { throw new ArgumentNullException(nameof(name)); }

            if (_attributes == null)
            {
                return null;
            }
            XmlAttribute attribute = null;
            if (_attributes.TryGetValue(name, out attribute))
            {
                return attribute;
            }
            return null;
        }
    }
}
