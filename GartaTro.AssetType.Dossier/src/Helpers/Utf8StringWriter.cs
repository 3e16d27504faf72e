/*
 * A StringWriter whose Encoding reports UTF-8, so serialized XML declares utf-8.
 */
using System.IO;
using System.Text;

namespace GartaTro.AssetType.Dossier.Helpers
{
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;      
    }
}
