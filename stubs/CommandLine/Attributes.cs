// Stand-in for the 1.9 API of the NuGet package CommandLineParser, which is not served here:
// only the members that the Preprocessor calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CommandLine
{
    /// <summary>
    /// Maps a string property to the command-line option -x or --long-name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName.ToString();
            LongName = longName;
        }

        public OptionAttribute(string longName)
        {
            LongName = longName;
        }

        public string ShortName { get; private set; }

        public string LongName { get; private set; }

        public bool Required { get; set; }

        public string HelpText { get; set; }

        public object DefaultValue { get; set; }

        /// <summary>
        /// "-p, --project-name", or "--issue-output" where there is no short name.
        /// </summary>
        internal string Names
        {
            get { return ShortName == null ? "--" + LongName : "-" + ShortName + ", --" + LongName; }
        }

        /// <summary>
        /// The options of a type's properties, in the order they are declared.
        /// </summary>
        internal static IEnumerable<KeyValuePair<PropertyInfo, OptionAttribute>> Of(object options)
        {
            return from property in options.GetType().GetProperties()
                   let option = property.GetCustomAttribute<OptionAttribute>()
                   where option != null
                   orderby property.MetadataToken
                   select new KeyValuePair<PropertyInfo, OptionAttribute>(property, option);
        }
    }

    /// <summary>
    /// Marks the method that gives the help text; it changes nothing in parsing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : Attribute
    {
    }
}
