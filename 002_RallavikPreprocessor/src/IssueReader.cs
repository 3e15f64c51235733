/*
 * Deserializes a JSON file into GitHub issue objects. When the parsed object is not a sequence of
 * issues, the as cast makes ReadFrom return null, which Program turns into an empty sequence.
 */
using Rallavik.GitHub.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Rallavik.Preprocessor
{
    class IssueReader
    {
        private DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(IEnumerable<Issue>));

        internal IEnumerable<Issue> ReadFrom(string issueFile)
        {
            IEnumerable<Issue> issues = null;
            using (FileStream inputFile = File.OpenRead(issueFile))
            {
                issues = jsonSerializer.ReadObject(inputFile) as IEnumerable<Issue>;
            }
            return issues;
        }
    }
}
