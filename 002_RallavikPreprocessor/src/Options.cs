/*
 * Command-line options filled in by the CommandLine parser. They cover a required project name, an
 * optional issue JSON file and source directory, output paths with defaults, and optional log file
 * paths. The two Informed properties tell Program which inputs to process, and GetUsage builds the
 * help text.
 */
using CommandLine;
using CommandLine.Text;

namespace Rallavik.Preprocessor
{
    class Options
    {
        #region Properties mapped to command-line arguments

        [Option('p', "project-name", Required = true,
            HelpText = "Name of the project being preprocessed.")]
        public string ProjectName { get; set; }

        [Option('i', "issue-input", Required = false,
            HelpText = "JSON file containing issue information.")]
        public string IssueInputFile { get; set; }

        [Option("issue-output", Required = false, DefaultValue = "preprocessed_issues.xml",
            HelpText = "Path and name of the file containing the preprocessed issues.")]
        public string IssueOutputFile { get; set; }

        [Option('s', "source-input", Required = false,
            HelpText = "Directory containing source code files (processed recursively).")]
        public string SourceInputDir { get; set; }

        [Option("source-output", Required = false, DefaultValue = "preprocessed_source.xml",
            HelpText = "Path and name of the file containing the preprocessed source code.")]
        public string SourceOutputFile { get; set; }

        /// <summary>
        /// When either log path is left out, Program ignores both and lets the logger pick its
        /// default names.
        /// </summary>
        [Option("short-log-filename", Required = false,
            HelpText = "Path and name for the short log file. Default: <executable dir>\\Preprocessor_yyyymmdd_hhmmss_Short.log.")]
        public string ShortLogFileName { get; set; }

        [Option("complete-log-filename", Required = false,
            HelpText = "Path and name for the complete log file. Default: <executable dir>\\Preprocessor_yyyymmdd_hhmmss_Complete.log.")]
        public string CompleteLogFileName { get; set; }
        #endregion

        /// <summary>
        /// Empty or whitespace-only paths count as not given, so such a value skips issue
        /// processing instead of failing in Validate.
        /// </summary>
        public bool IssueFileInformed {
            get {
               return !string.IsNullOrWhiteSpace(IssueInputFile);
            }
        }

        public bool SourceDirInformed
        {
            get
            {
                return !string.IsNullOrWhiteSpace(SourceInputDir);
            }
        }

        /// <summary>
        /// Marked as the help option so the parser can call it for help requests. Passing
        /// DefaultParsingErrorsHandler adds any parse errors to the text, which Program prints
        /// after a failed parse.
        /// </summary>
        [HelpOption]
        public string GetUsage()
        {
            var help = HelpText.AutoBuild(this, current => HelpText.DefaultParsingErrorsHandler(this, current));
            help.Heading = "Preprocessor - Tool for preprocessing GitHub issues and C# source code.";
            return help.ToString();
        }
    }
}
