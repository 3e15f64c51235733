/*
 * One preprocessed issue. TermCount adds the title and body totals, so both Documents must be set
 * before it is read or serialized.
 */
using System.Xml.Serialization;

namespace Rallavik.Preprocessor.DataMembers
{
    public class Issue
    {
        [XmlAttribute]
        public int Number { get; set; }

        [XmlAttribute]
        public int TermCount
        {
            get { return Title.TermCount + Body.TermCount; }
            set { }
        }

        public Document Title { get; set; }

        public Document Body { get; set; }
    }
}
