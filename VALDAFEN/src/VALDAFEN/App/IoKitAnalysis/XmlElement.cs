using System;
using System.Collections.Generic;
using System.Text;

namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// Describes the type of element tag encountered.
    /// </summary>
    public enum ElementType
    {
        Unset = 0,
        CommentTag,
        OpenTag,
        CloseTag,
        EmptyTag,
        XmlHeaderTag
    }

    /// <summary>
    /// The low-level XML element return type. This class stores
    /// the information about an Open/Close/Empty/CommentTag.
    /// </summary>
    public class XmlElement
    {
        /// <summary>
        /// The type of element this object represents.
        /// </summary>
        public readonly ElementType ElementType;

        /// <summary>
        /// The name of the element in the XML, if the element is an OpenTag
        /// or EmptyTag. Empty string otherwise.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Caches the associated dictionary of XML attributes for this element.
        ///
        /// May be null.
        /// </summary>
        private Dictionary<string, XmlAttribute> _attributes;

        /// <summary>
        /// A private constructor for elements that couldn't be parsed, or have attributes.
        /// </summary>
        /// <param name="elementType">The type of element to represent.</param>
        private XmlElement(ElementType elementType)
        {
            Name = string.Empty;
            ElementType = elementType;
            _attributes = null;
        }

        /// <summary>
        /// Private constructor for creating an element with an optional set of attributes.
        /// </summary>
        /// <param name="elementType">The element type this object represents.</param>
        /// <param name="name">The element tag name.</param>
        /// <param name="attributes">The list of attributes in this element.</param>
        private XmlElement(ElementType elementType, string name, List<XmlAttribute> attributes)
        {
            ElementType = elementType;
            Name = name;

            if (attributes != null)
            {
                _attributes = new Dictionary<string, XmlAttribute>();

                foreach (XmlAttribute attribute in attributes)
                {
                    _attributes[attribute.Name] = attribute;
                }
            }
        }

        /// <summary>
        /// Parse a comment XML tag, ignoring the comment text.
        /// </summary>
        /// <param name="reader">The UTF-8 file reader to parse from.</param>
        /// <returns>An element of the parsed XML comment data.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the comment XML appears malformed.</exception>
        private static XmlElement ConstructFromComment(Utf8Reader reader)
        {
            // Comments start with <!--
            int ch = reader.Read();
            if (ch != '-')
            {
                throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.CurrentLine}");
            }

            ch = reader.Read();
            if (ch != '-')
            {
                throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.CurrentLine}");
            }

            // Read characters until the end of the comment is encountered --> 
            // Note that we reject technically valid XML such as "<!----------------->"
            // because it's a hand-coded file and we can assume that the triple dash
            // should never be hit in the characters. If it is, we'll fail to find the
            // end of the element and throw an exception.
            int state = 0;

            while (true)
            {
                ch = reader.Read();
                if (ch < 0)
                {
                    throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.CurrentLine}");
                }
                // Handle the end of the comment.
                else if (state == 0 || state == 1)
                {
                    if (ch == '-')
                    {
                        ++state;
                    }
                    else
                    {
                        state = 0;
                    }
                }
                else if (ch == '>')
                {
                    return new XmlElement(ElementType.CommentTag);
                }
                else
                {
                    state = 0;
                }
            }
        }

        /// <summary>
        /// Read an element from the file, with a new StringBuilder instance.
        /// </summary>
        /// <param name="reader">The File to parse from.</param>
        /// <returns>The parsed XmlElement.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">If the element is malformed.</exception>
        public static XmlElement ReadFrom(Utf8Reader reader)
        {
            return ReadFrom(reader,
                            new StringBuilder(64),
                            new StringBuilder(32),
                            new StringBuilder(32));
        }

        /// <summary>
        /// Read an element from the file. This function takes string builder instances created
        /// outside the call stack so we only allocate one instance of each string builder once
        /// while parsing a file.
        /// </summary>
        /// <param name="reader">The File to be parsing from.</param>
        /// <param name="tagName">The tag name values created by this function, or assigned
        /// outside of it.</param>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns>The created XmlElement instance of the parsed file element.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the XML appears malformed.</exception>
        public static XmlElement ReadFrom(Utf8Reader reader, StringBuilder tagName, StringBuilder attributeName, StringBuilder attributeValue)
        {
            ElementType elementType = ElementType.Unset;
            int ch;

            // Just in case something went wrong elsewhere, clean up the tagName StringBuilder.
            tagName.Length = 0;

            // Read to consume white space until we see a non-whitespace character.
            do
            {
                ch = reader.Read();
                if (ch < 0)
                {
                    throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                }
            }
            while (char.IsWhiteSpace((char)ch));

            // Make sure the first non-whitespace character is <
            if ((char)ch != '<')
            {
                throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
            }

            // Now read the tag name.

            // For count of how many characters we've read thus far.
            int chCount = 0;

            // We store attributes as a list until we're finished parsing the tag, then construct
            // a dictonary based on the attribute names.
            List<XmlAttribute> attributeList = null;

            while (true)
            {
                ch = reader.Read();

                if (ch < 0)
                {
                    throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                }

                // All attributes/comments/whatever XML stuff has to start with a letter so
                // terminate the tag when a space is encountered.
                if (char.IsWhiteSpace((char)ch))
                {
                    if (chCount == 0)
                    {
                        throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                    }

                    break;
                }
                else if (chCount == 0)
                {
                    // When we see a ! it must indicate the start of a comment. Comments may not have a
                    // space after the exclamation, so we process it here.
                    if ((char)ch == '!')
                    {
                        return ConstructFromComment(reader);
                    }
                    // Detect XML header and ? later
                    else if (elementType == ElementType.Unset && (char)ch == '?')
                    {
                        elementType = ElementType.XmlHeaderTag;
                        continue;
                    }
                    // Detect the beginning of a close tag for now, we'll handle other edge cases
                    // other places.
                    else if (elementType == ElementType.Unset && (char)ch == '/')
                    {
                        elementType = ElementType.CloseTag;
                        continue;
                    }
                }

                // All tag names have to start with a letter or a digit.
                if (!char.IsLetterOrDigit((char)ch))
                {
                    // If we hit a / it is either the terminator of a </closetag> and requires no further/whitespace
                    // parsing, or a terminator of a close open tag <emptytag />.
                    if ((char)ch == '/')
                    {
                        if (elementType == ElementType.OpenTag)
                        {
                            elementType = ElementType.EmptyTag;
                        }

                        // Check for a </tag> construct we did not process at the start of the
                        // tag and throw it out as invalid XML (missing space between tag and / at end
                        // of line).
                        if (elementType == ElementType.CloseTag)
                        {
                            throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                        }

                        continue;
                    }
                    // We've hit the closing character for a tag, return the unthreatened XML element with tag name and
                    // type set.
                    else if ((char)ch == '>')
                    {
                        if (chCount == 0)
                        {
                            throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                        }
                        else if (tagName == null)
                        {

                            throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                        }

                        return new XmlElement(elementType, tagName.ToString(), attributeList);
                    }
                    // We don't handle the other edge case here (where a > is hit immediately after whitespace), because
                    // we process any subsequent attribute data later which requires reading the next character. Instead
                    // we hand it off to the next initialization loop and handle it there.

                    // We hit a character we don't know, error without parsing any further.
                    else
                    {
                        throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.CurrentLine}");
                    }
                }
                else if (elementType == ElementType.Unset)
                {
                    elementType = ElementType.OpenTag;
                }

                ++chCount;
                tagName.Append((char)ch);
            }

            // At this point we know we've hit a space in the opening or closing tag. Read past the
            // whitespace until we see something which may be an attribute or ?, which suggests an XML tag.
            // ? is expected only on the last two characters of an xml header tag <? ?>
            if (tagName == null)
            {
                throw new IokitReaderException("Xml parsing error. No tagName specified before end of stream.");
            }

            while (true)
            {
                // Reading attributes is done in phases.

                // First consume white space until we encounter something that could be an attribute name
                // or the end of the tag.
                chCount = 0;
                bool hadWhitespace = false;

                while (true)
                {
                    ch = reader.Read();

                    if (ch < 0)
                    {
                        throw new IokitReaderException(string.Format("Xml parsing error.  Unexpected end of file line: {0}. {1}",
                                                                     reader.LineNumber,
                                                                     reader.ReadFullCurrentLine()));
                    }

                    // Space is not part of an attribute name here.
                    if (char.IsWhiteSpace((char)ch))
                    {
                        hadWhitespace = true;
                        continue;
                    }
                    else if ((char)ch == '/')
                    {
                        if (elementType == ElementType.XmlHeaderTag)
                        {
                            throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                        }

                        // Handle / and switch remaining open tags to EmptyTag tags to terminate early.
                        if (elementType == ElementType.OpenTag)
                        {
                            elementType = ElementType.EmptyTag;
                        }

                        // Shouldn't see a / in a close tag ever.
                        if (elementType == ElementType.CloseTag)
                        {
                            throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                        }

                        continue;
                    }
                    else if ((char)ch == '?')
                    {
                        if (elementType == ElementType.XmlHeaderTag)
                        {
                            // Occurs at the end of header tags
                            continue;
                        }

                        throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                    }

                    // Break out to handle attribute parsing.
                    break;
                }

                // If we saw the end of a tag, return early with the current parsed data.
                if ((char)ch == '>')
                {
                    return new XmlElement(elementType, tagName.ToString(), attributeList);
                }

                // Without this, stuff like the net_transport_info.xml file gets corrupted (there is a $ in there, but only $, so it just stops parsing).
                if (!char.IsLetterOrDigit((char)ch))
                {
                    throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                }

                // We've got the first character of an attribute, parse it here.
                attributeName.Length = 0;
                attributeName.Append((char)ch);

                // Check to ensure we saw whitespace before adding an attribute
                if (attributeList != null && !hadWhitespace)
                {
                    throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                }

                // Read until = on the first attribute until we've read the whole
                // attribute name.
                bool nameEnded = false;
                while (true)
                {
                    ++chCount;

                    int nonLetterCh = reader.Read();

                    if (nonLetterCh == -1)
                    {
                        throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                    }

                    if (!char.IsLetterOrDigit((char)nonLetterCh) && (char)nonLetterCh == '=')
                    {
                        break;
                    }

                    // Whitespace ends the attribute name; only = may follow it.
                    if (char.IsWhiteSpace((char)nonLetterCh))
                    {
                        nameEnded = true;
                        continue;
                    }

                    if (nameEnded || (char)nonLetterCh == '>' || (char)nonLetterCh == '/' || (char)nonLetterCh == '<')
                    {
                        throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                    }

                    attributeName.Append((char)nonLetterCh);
                }

                // Validate to ensure we have got a " to begin the attribute value.
                int quoteCh;
                do
                {
                    quoteCh = reader.Read();
                }
                while (quoteCh >= 0 && char.IsWhiteSpace((char)quoteCh));

                if (quoteCh < 0 || (char)quoteCh != '\"')
                {
                    throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                }

                attributeValue.Length = 0;

                // Keep reading the value until we find a second ".
                chCount = 0;
                while (true)
                {
                    int valueCh = reader.Read();
                    if (valueCh < 0)
                    {
                        throw new IokitReaderException($"Xml parsing error.  Unexpected character line: {reader.LineNumber}. {reader.ReadFullCurrentLine()}");
                    }
                    else if ((char)valueCh == '\"')
                    {
                        break;
                    }

                    if (valueCh > 0xFFFF && valueCh <= 0x10FFFF)
                    {
                        attributeValue.Append(char.ConvertFromUtf32(valueCh));
                    }
                    else
                    {
                        attributeValue.Append((char)valueCh);
                    }
                }

                if (attributeList == null)
                {
                    attributeList = new List<XmlAttribute>();
                }

                attributeList.Add(new XmlAttribute(attributeName.ToString(), attributeValue.ToString()));
            }
        }

        /// <summary>
        /// Retrieve an attribute from the XML tag.
        /// </summary>
        /// <param name="name">The name of the attribute from the XML file.</param>
        /// <returns>null if no such name exists.</returns>
        public XmlAttribute GetAttribute(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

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
