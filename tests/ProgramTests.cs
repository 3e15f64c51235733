/*
 * Checks the preprocessor end to end by calling Program.Main through reflection with argument
 * arrays, then asserting on exit codes, captured console text and the XML and log files produced.
 * Each test gets a new temporary folder, created with the instance and deleted with its contents
 * in Dispose, so inputs and outputs of different tests do not meet. Run swaps the process-wide
 * console writers for string writers and always puts the old ones back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

// Program changes the current directory and the Logger is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rallavik.Preprocessor.Tests
{
    /// <summary>
    /// Runs the program's jobs through Program.Main, on inputs written to a temporary folder.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("preprocessor").FullName;
        private string output;
        private string errors;

        public void Dispose()
        {
            // Recursive delete removes the inputs together with out.xml and any log files written
            // into the folder.
            Directory.Delete(dir, true);
        }

        private string PathOf(string name)
        {
            return Path.Combine(dir, name);
        }

        private string Write(string name, string content)
        {
            // For "src/Sub/B.cs" this creates src/Sub first; CreateDirectory does nothing when the
            // folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(name)));
            File.WriteAllText(PathOf(name), content);
            return PathOf(name);
        }

        private int Run(params string[] args)
        {
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            var newOut = new StringWriter();
            var newError = new StringWriter();
            Console.SetOut(newOut);
            Console.SetError(newError);
            try
            {
                // Only a non-public static Main is found here; args is wrapped in an object array
                // so Invoke passes the whole string array as the single parameter.
                MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                return (int)main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
                // Set in finally so a test can still read what was printed when Main throws.
                output = newOut.ToString();
                errors = newError.ToString();
            }
        }

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            // With no arguments the usage is printed and the exit code is still 0.
            Assert.Equal(0, Run());
            Assert.Contains("-p, --project-name", output);
        }

        [Fact]
        public void MissingProjectNameIsAnError()
        {
            Assert.Equal(1, Run("-s", dir));
            Assert.Contains("Error parsing arguments.", errors);
            // Splitting into lines makes sure the option name and "missing" stand on the same
            // error line.
            Assert.Contains(errors.Split('\n'), line => line.Contains("project-name") && line.Contains("missing"));
        }

        [Fact]
        public void ValidateRefusesMissingInputs()
        {
            // Neither input, an absent issue file and an absent source folder each give exit code
            // 1, with the message on standard output rather than standard error.
            Assert.Equal(1, Run("-p", "Demo"));
            Assert.Contains("Either issue file or source directory must be informed.", output);
            Assert.Equal(1, Run("-p", "Demo", "-i", PathOf("none.json")));
            Assert.Contains("Issue file not found", output);
            Assert.Equal(1, Run("-p", "Demo", "-s", PathOf("none")));
            Assert.Contains("Source directory not found", output);
        }

        [Fact]
        public void IssuesToXml()
        {
            // The extra "user" field must be ignored and the null body of issue 8 accepted.
            string issues = Write("issues.json",
                "[{\"number\": 7, \"title\": \"Crash on start\", \"body\": \"It crashes, crashes at once.\", \"user\": {\"login\": \"a\"}},"
                + " {\"number\": 8, \"title\": \"Add docs\", \"body\": null}]");
            Assert.Equal(0, Run("-p", "Demo", "-i", issues, "--issue-output", PathOf("out.xml")));

            XElement project = XElement.Load(PathOf("out.xml"));
            Assert.Equal("Demo", (string)project.Attribute("Name"));
            Assert.Equal(new[] { "7", "8" }, project.Elements("Issue").Select(i => (string)i.Attribute("Number")));
            // "crashes" occurs twice in the body of issue 7, so its term carries Count 2.
            XElement crashes = project.Element("Issue").Element("Body").Elements("Term").Single(t => t.Value == "crashes");
            Assert.Equal("2", (string)crashes.Attribute("Count"));
            Assert.Empty(project.Elements("Issue").Last().Element("Body").Elements());

            // An empty issue array fails with exit code 1 and writes no output file.
            Assert.Equal(1, Run("-p", "Demo", "-i", Write("empty.json", "[]"), "--issue-output", PathOf("empty.xml")));
            Assert.Contains("No valid issues found", output);
            Assert.False(File.Exists(PathOf("empty.xml")));
        }

        [Fact]
        public void SourcesToXml()
        {
            Write("src/WordCounter.cs", "// Counts the words\nclass WordCounter { }\n");
            Write("src/Sub/B.cs", "class B { string s = \"Hello world\"; }\n");
            Assert.Equal(0, Run("-p", "Demo", "-s", PathOf("src"), "--source-output", PathOf("out.xml")));

            XElement project = XElement.Load(PathOf("out.xml"));
            // Both files are counted, including the one in the Sub subfolder.
            Assert.Equal("2", (string)project.Attribute("FileCount"));
            XElement counter = project.Elements("File").Single(f => (string)f.Attribute("Name") == "WordCounter.cs");
            Assert.Equal(new[] { "word", "counter" }, counter.Element("ClassNames").Elements("Term").Select(t => t.Value));
            Assert.Equal(new[] { "counts", "the", "words" }, counter.Element("Comments").Elements("Term").Select(t => t.Value));
            // The file name is expected relative to the source folder, written with a forward
            // slash.
            XElement sub = project.Elements("File").Single(f => (string)f.Attribute("Name") == "Sub/B.cs");
            Assert.Equal(new[] { "hello", "world" }, sub.Element("StringLiterals").Elements("Term").Select(t => t.Value));

            // A file that the extractor was not given is still read.
            var extractor = new Rallavik.Code.CSharp.IdentifierExtractor(new[] { PathOf("src/Sub/B.cs") });
            // ClassNames holds the name as declared, before it is split into terms.
            Assert.Equal(new[] { "WordCounter" }, extractor.ExtractIdentifiersFrom(PathOf("src/WordCounter.cs")).ClassNames);

            Directory.CreateDirectory(PathOf("empty"));
            Assert.Equal(1, Run("-p", "Demo", "-s", PathOf("empty")));
            Assert.Contains("No .cs file found", output);
        }

        [Fact]
        public void ShortAndCompleteLogs()
        {
            Write("src/A.cs", "class A { }\n");
            Assert.Equal(0, Run("-p", "Demo", "-s", PathOf("src"), "--source-output", PathOf("out.xml"),
                "--short-log-filename", PathOf("s.log"), "--complete-log-filename", PathOf("c.log")));
            // The per-file extraction message reaches the complete log but is left out of the
            // short one.
            Assert.Contains("Identifiers from A.cs extracted", File.ReadAllText(PathOf("c.log")));
            string[] shortLog = File.ReadAllLines(PathOf("s.log"));
            Assert.DoesNotContain(shortLog, line => line.Contains("Identifiers from"));
            Assert.EndsWith("Program finished successfully.", shortLog.Last());

            // With only one of the two names, both logs go under the default names.
            foreach (string log in Directory.GetFiles(AppContext.BaseDirectory, "Preprocessor_*.log"))
            {
                // Earlier default-named logs in the shared base folder are removed so the Single
                // checks count only this run's files.
                File.Delete(log);
            }
            Assert.Equal(0, Run("-p", "Demo", "-s", PathOf("src"), "--source-output", PathOf("out.xml"),
                "--short-log-filename", PathOf("only.log")));
            // The single given name is not used for the short log.
            Assert.False(File.Exists(PathOf("only.log")));
            Assert.Single(Directory.GetFiles(AppContext.BaseDirectory, "Preprocessor_*_Short.log"));
            Assert.Single(Directory.GetFiles(AppContext.BaseDirectory, "Preprocessor_*_Complete.log"));
        }
    }
}
