/*
 * Root of the issues XML, written as a Project element. IssueCount and TermCount are recomputed
 * from Issues on each read, so Issues must be non-null, and their no-op setters only make
 * XmlSerializer emit them as attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Rallavik.Preprocessor.DataMembers
{
    [XmlRoot("Project")]
    public class PreprocessedIssues
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int IssueCount
        {
            get { return Issues.Count(); }
            set { }
        }

        [XmlAttribute]
        public int TermCount
        {
            get { return Issues.Sum(i => i.TermCount); }
            set { }
        }

        [XmlElement("Issue")]
        public List<Issue> Issues { get; set; }
    }
}
