/*
 * One distinct term, serialized as element text with its occurrence count as an attribute.
 */
using System.Xml.Serialization;

namespace Rallavik.Preprocessor.DataMembers
{
    public class Term
    {
        [XmlText]
        public string Name { get; set; }

        [XmlAttribute]
        public int Count { get; set; }
    }
}
