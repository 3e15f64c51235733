/*
 * Converts GitHub issues read from JSON into PreprocessedIssues. Each issue's title and body go
 * through the shared plain-text preprocessing and are tallied separately, and the issue number is
 * kept.
 */
using Rallavik.GitHub.Serialization;
using Rallavik.Logging;
using Rallavik.Preprocessor.DataMembers;
using System.Collections.Generic;
using System.Linq;
using Issue = Rallavik.GitHub.Serialization.Issue;

namespace Rallavik.Preprocessor
{
    class IssuePreprocessor : BasePreprocessor<Issue, PreprocessedIssues>
    {
        public IssuePreprocessor(string projectName)
            : base(projectName)
        { }

        public override PreprocessedIssues Preprocess(IEnumerable<Issue> issues)
        {
            Logger.LogStart("Preprocessing issues...");
            // The query is deferred; building the List below runs it once, so the issues are
            // preprocessed only then, in input order.
            IEnumerable<DataMembers.Issue> query =
                from issue in issues
                select new DataMembers.Issue
                {
                    Number = issue.Number,
                    Title = Count(Text.Preprocessing.PreprocessPlainText(issue.Title)),
                    Body = Count(Text.Preprocessing.PreprocessPlainText(issue.Body))
                };
            var result = new PreprocessedIssues
            {
                Name = ProjectName,
                Issues = new List<DataMembers.Issue>(query)
            };
            Logger.LogStop("Done preprocessing issues.");
            // TermCount sums every title and body tally; two issues with 5 and 7 terms report 12.
            Logger.LogInfo("Project {0}: {1} terms in {2} issues.", result.Name, result.TermCount, result.IssueCount);
            return result;
        }
    }
}
