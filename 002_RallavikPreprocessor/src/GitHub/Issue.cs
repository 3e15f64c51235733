using System.Runtime.Serialization;

namespace Rallavik.GitHub.Serialization
{
    /// <summary>
    /// One issue of the JSON array that GitHub's REST API gives for a repository's issues; the
    /// other fields of that JSON are ignored.
    /// </summary>
    [DataContract]
    public class Issue
    {
        [DataMember(Name = "number")]
        public int Number { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// GitHub gives null for an empty body.
        /// </summary>
        [DataMember(Name = "body")]
        public string Body { get; set; }
    }
}
