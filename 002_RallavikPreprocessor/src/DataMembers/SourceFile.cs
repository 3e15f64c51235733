/*
 * Term tallies for one C# file, split into twelve Documents by where the words came from: each
 * kind of declared name, comments and string literals. Name is written as an attribute, and each
 * Document as a child element named after its property.
 */
using System.Xml.Serialization;

namespace Rallavik.Preprocessor.DataMembers
{
    public class SourceFile
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int TermCount
        {
            get
            {
                // Sums all twelve Documents, so every one must be non-null. Preprocess sets each
                // of them, even when a category has no words.
                return ClassNames.TermCount + Comments.TermCount + EnumNames.TermCount + FieldNames.TermCount +
                    InterfaceNames.TermCount + MethodNames.TermCount + NamespaceNames.TermCount +
                    ParameterNames.TermCount + PropertyNames.TermCount + StringLiterals.TermCount +
                    StructNames.TermCount + VariableNames.TermCount;
            }
            set { }
        }


        public Document ClassNames { get; set; }

        public Document Comments { get; set; }

        public Document EnumNames { get; set; }

        public Document FieldNames { get; set; }

        public Document InterfaceNames { get; set; }

        public Document MethodNames { get; set; }

        public Document NamespaceNames { get; set; }

        public Document ParameterNames { get; set; }

        public Document PropertyNames { get; set; }

        public Document StringLiterals { get; set; }

        public Document StructNames { get; set; }

        public Document VariableNames { get; set; }
    }
}
