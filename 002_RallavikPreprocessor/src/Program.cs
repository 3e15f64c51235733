/*
 * Runs the whole tool. It parses the options, sets up logging and checks that at least one input
 * exists. It then preprocesses the issue file and the source directory in that order, saving each
 * result to its output XML file. Exit code 0 means success or that usage was printed. Exit code 1
 * means a parse, validation or empty-input failure, which can come after the issue output has
 * already been written.
 */
using Rallavik.GitHub.Serialization;
using Rallavik.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Rallavik.Preprocessor
{
    class Program
    {
        const int SUCCESS = 0;
        const int ERROR = 1;

        static int Main(string[] args)
        {
            var options = new Options();
            // With no arguments at all, the usage is printed and the run counts as a success,
            // before any logging is set up.
            if (args.Length == 0)
            {
                Console.WriteLine(options.GetUsage());
                return SUCCESS;
            }

            using (CommandLine.Parser parser = new CommandLine.Parser())
            {
                if (!parser.ParseArguments(args, options))
                {
                    Console.Error.WriteLine("Error parsing arguments.");
                    Console.Error.WriteLine(options.GetUsage());
                    return ERROR;
                }
            }

            // Custom log paths are used only when both are given. If just one is supplied, it is
            // ignored and the logger gets the default name.
            if (options.ShortLogFileName == null || options.CompleteLogFileName == null)
            {
                Logger.InitializeLogger("Preprocessor");
            }
            else
            {
                Logger.InitializeLogger(options.ShortLogFileName, options.CompleteLogFileName);
            }
            LogVersionInfo();

            try
            {
                // Validation runs after logging starts so that its ArgumentException message can
                // be logged as critical.
                Validate(options);
            }
            catch (ArgumentException e)
            {
                Logger.LogCritical(e.Message);
                return ERROR;
            }

            if (options.IssueFileInformed)
            {
                // Extract issues from the GitHub data file
                IEnumerable<Issue> issues = ExtractIssuesFrom(options.IssueInputFile);
                // A null from the reader has already been turned into no issues.
                if (issues.Count() == 0)
                {
                    Logger.LogCritical("No valid issues found in {0}.", options.IssueInputFile);
                    return ERROR;
                }

                var issuePreprocessor = new IssuePreprocessor(options.ProjectName);
                var preprocessedIssues = issuePreprocessor.Preprocess(issues);
                IssuePreprocessor.Save(preprocessedIssues, options.IssueOutputFile);
            }
            else
            {
                Logger.LogInfo("No issue file informed.");
            }

            if (options.SourceDirInformed)
            {
                // Acquire all the source files under the given directory
                IEnumerable<string> sourceFileNames = SourceFilePreprocessor.AcquireSourceFiles(options.SourceInputDir);
                // An existing directory without any .cs file is an error, even if the issue
                // results were already saved above.
                if (sourceFileNames.Count() == 0)
                {
                    Logger.LogCritical("No .cs file found under source directory {0}.", options.SourceInputDir);
                    return ERROR;
                }

                var sourceFilePreprocessor = new SourceFilePreprocessor(options.ProjectName);
                // Extraction is static and takes the source directory as its base, while
                // Preprocess needs the instance for the project name.
                IEnumerable<Rallavik.Code.CSharp.SourceFile> sourceFiles = SourceFilePreprocessor.ExtractIdentifiersFrom(options.SourceInputDir, sourceFileNames);                
                var preprocessedSourceFiles = sourceFilePreprocessor.Preprocess(sourceFiles);
                SourceFilePreprocessor.Save(preprocessedSourceFiles, options.SourceOutputFile);
            }
            else
            {
                Logger.LogInfo("No source directory informed.");
            }

            Logger.LogInfo("Program finished successfully.");
            return SUCCESS;
        }

        private static void LogVersionInfo()
        {
            Assembly executable = Assembly.GetEntryAssembly();
            AssemblyName assembly = executable.GetName();
            string productVersion = FileVersionInfo.GetVersionInfo(executable.Location).ProductVersion;
            Logger.LogInfo("Program started - {0} v{1}", assembly.Name, productVersion);

            // Derives the build time from the version parts. Build counts days from the fixed
            // start date and Revision counts two-second steps, so Build 100 and Revision 1800 give
            // 100 days plus one hour after that date.
            DateTime compileDate = new DateTime(2000, 1, 1).AddDays(assembly.Version.Build)
                .AddSeconds(assembly.Version.Revision * 2);
            Logger.LogDebug("{0} v{1}.{2}.{3}.{4} (built on {5})",
                assembly.Name, assembly.Version.Major, assembly.Version.Minor,
                assembly.Version.Build, assembly.Version.Revision, compileDate);
        }

        /// <summary>
        /// Checks in order and throws on the first problem: no input at all, then a missing issue
        /// file, then a missing source directory.
        /// </summary>
        private static void Validate (Options options)
        {
            if (!options.IssueFileInformed && !options.SourceDirInformed)
            {
                throw new ArgumentException("Either issue file or source directory must be informed.");
            }
            if (options.IssueFileInformed && !File.Exists(options.IssueInputFile))
            {
                throw new ArgumentException(string.Format("Issue file not found: {0}", options.IssueInputFile));
            }
            if (options.SourceDirInformed && !Directory.Exists(options.SourceInputDir))
            {
                throw new ArgumentException(string.Format("Source directory not found: {0}", options.SourceInputDir));
            }
        }

        /// <summary>
        /// Reads the whole JSON file at once, logs how many issues it held, and never returns null.
        /// </summary>
        private static IEnumerable<Issue> ExtractIssuesFrom(string issueInputFile)
        {
            Logger.LogInfo("Issue file: {0}.", issueInputFile);
            Logger.LogStart("Reading issues from file...");
            var reader = new IssueReader();
            IEnumerable<Issue> issues = reader.ReadFrom(issueInputFile) ?? Enumerable.Empty<Issue>();
            Logger.LogStop("Done reading issues.");
            Logger.LogInfo("{0} issues found.", issues.Count());
            return issues;
        }
    }
}
