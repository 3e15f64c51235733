/*
 * Shared base for the two preprocessors. A subclass turns a sequence of inputs into one output
 * object in Preprocess. It uses Count to turn word lists into Document tallies and ShowProgress to
 * report progress on the console. The static Save then writes that output object to an XML file.
 */
using Rallavik.Logging;
using Rallavik.Preprocessor.DataMembers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Rallavik.Preprocessor
{
    abstract class BasePreprocessor<InputType, OutputType>
    {
        public string ProjectName { get; private set; }

        protected BasePreprocessor(string projectName)
        {
            ProjectName = projectName;
        }

        public abstract OutputType Preprocess(IEnumerable<InputType> documents);

        /// <summary>
        /// Tallies how often each distinct term occurs, using the dictionary's default
        /// case-sensitive string comparison. For ["a","b","a"] the result holds a with Count 2 and
        /// b with Count 1, so its TermCount is 3. An empty sequence still yields a non-null, empty
        /// Terms list, so TermCount reads zero instead of failing.
        /// </summary>
        protected static Document Count(IEnumerable<string> terms)
        {
            var termCounts = new Dictionary<string, int>();
            foreach (var term in terms)
            {
                if (termCounts.ContainsKey(term))
                {
                    termCounts[term]++;
                }
                else
                {
                    termCounts.Add(term, 1);
                }
            }
            IEnumerable<Term> query = from pair in termCounts
                                      select new Term { Name = pair.Key, Count = pair.Value };
            return new Document { Terms = new List<Term>(query)};
        }

        /// <summary>
        /// Prints in the console the amount of tasks already processed,
        /// but only when it changes to another 10th of all tasks.
        /// </summary>
        protected static void ShowProgress(int processedItems, int totalItems)
        {
            // Totals of 100 or fewer never print. With 250 items each tenth spans 25.0: at 25
            // processed, 25/25 gives range 1 while 24/25 gives 0, so it prints "25 of 250 (10%)".
            // At 26 both give 1 and nothing prints.
            if (totalItems > 100)
            {
                int progress = (processedItems * 100) / totalItems;
                double rangeBasis = totalItems / 10.0;
                int currentRange = (int)(processedItems / rangeBasis);
                int previousRange = (int)((processedItems - 1) / rangeBasis);
                if (currentRange != previousRange)
                {
                    Console.WriteLine("{0} of {1} ({2}%) done.", processedItems, totalItems, progress);
                }
            }

        }

        public static void Save(OutputType rootObject, string outputFile)
        {
            var serializer = new XmlSerializer(typeof(OutputType));

            // Remove default namespace from XML file
            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding its
            // usual xmlns declarations to the root element.
            namespaces.Add(string.Empty, string.Empty);

            var xmlSettings = new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8 };
            try
            {
                using (XmlWriter writer = XmlWriter.Create(outputFile, xmlSettings))
                {
                    serializer.Serialize(writer, rootObject, namespaces);
                }
                Logger.LogInfo("Saved results to {0}.", outputFile);
            }
            catch (SystemException e)
            {
                Logger.LogError("Error writing to file {0}: {1}", outputFile, e.Message);
            }
        }

    }
}
