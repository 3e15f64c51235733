/*
 * Tally of terms from one text. TermCount sums every Term's Count, and its empty setter exists so
 * XmlSerializer writes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Rallavik.Preprocessor.DataMembers
{
    public class Document
    {
        [XmlAttribute]
        public int TermCount
        {
            get { return Terms.Sum(t => t.Count); }
            set { }
        }

        [XmlElement("Term")]
        public List<Term> Terms { get; set; }

    }
}
