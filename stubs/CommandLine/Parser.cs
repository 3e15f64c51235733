// Stand-in for the 1.9 API of the NuGet package CommandLineParser, which is not served here:
// only the members that the Preprocessor calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CommandLine
{
    /// <summary>
    /// Sets the [Option] properties of an options object from the command-line arguments.
    /// </summary>
    public class Parser : IDisposable
    {
        /// <summary>
        /// The errors of the last parse of each options object, for the help text.
        /// </summary>
        internal static readonly ConditionalWeakTable<object, List<string>> LastErrors =
            new ConditionalWeakTable<object, List<string>>();

        /// <summary>
        /// Reads "-x VALUE" and "--long-name VALUE" in order, then gives each option not given its
        /// DefaultValue. False on an unknown option, an option with no value, or a missing
        /// Required option.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var errors = new List<string>();
            var all = OptionAttribute.Of(options).ToList();
            var notGiven = new List<KeyValuePair<PropertyInfo, OptionAttribute>>(all);
            for (int i = 0; i < args.Length; i++)
            {
                var match = all.FirstOrDefault(o => args[i] == "--" + o.Value.LongName
                    || (o.Value.ShortName != null && args[i] == "-" + o.Value.ShortName));
                if (match.Key == null)
                {
                    errors.Add(string.Format("Option '{0}' is unknown.", args[i]));
                }
                else if (i + 1 == args.Length)
                {
                    errors.Add(string.Format("Option '{0}' has no value.", match.Value.Names));
                }
                else
                {
                    match.Key.SetValue(options, args[++i]);
                    notGiven.Remove(match);
                }
            }
            foreach (var option in notGiven)
            {
                if (option.Value.Required)
                {
                    errors.Add(string.Format("Required option '{0}' is missing.", option.Value.Names));
                }
                else
                {
                    option.Key.SetValue(options, option.Value.DefaultValue);
                }
            }
            LastErrors.AddOrUpdate(options, errors);
            return errors.Count == 0;
        }

        public void Dispose()
        {
        }
    }
}
