/*
 * Root of the source XML, also a Project element with one File child per source file. FileCount
 * and TermCount are recomputed from Files on every read, and their empty setters exist only so
 * XmlSerializer emits them as attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SourceFile = Rallavik.Preprocessor.DataMembers.SourceFile;

namespace Rallavik.Preprocessor.DataMembers
{
    [XmlRoot("Project")]
    public class PreprocessedSourceFiles
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int FileCount
        {
            get { return Files.Count(); }
            set { }
        }

        [XmlAttribute]
        public int TermCount
        {
            get { return Files.Sum(f => f.TermCount); }
            set { }
        }

        [XmlElement("File")]
        public List<SourceFile> Files { get; set; }
    }
}
