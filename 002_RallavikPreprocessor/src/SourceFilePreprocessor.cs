/*
 * Finds C# files under a directory, has an identifier extractor pull names, comments and string
 * literals from each, and turns those into per-category term tallies. Program calls three steps in
 * order: AcquireSourceFiles for full paths, ExtractIdentifiersFrom, which works on paths relative
 * to the source directory, then Preprocess. Both later steps handle files in parallel and gather
 * results in ConcurrentBag collections, so the output order of files has no defined link to the
 * input order.
 */
using Rallavik.Code.CSharp;
using Rallavik.Logging;
using Rallavik.Preprocessor.DataMembers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SourceFile = Rallavik.Preprocessor.DataMembers.SourceFile;

namespace Rallavik.Preprocessor
{
    class SourceFilePreprocessor : BasePreprocessor<Rallavik.Code.CSharp.SourceFile, PreprocessedSourceFiles>
    {
        public SourceFilePreprocessor(string projectName)
            : base(projectName)
        { }

        public static IEnumerable<string> AcquireSourceFiles(string sourceDir)
        {
            Logger.LogInfo("Source file directory: {0}.", sourceDir);
            Logger.LogStart("Acquiring .cs files...");
            // Searches every subdirectory. The returned paths begin with sourceDir exactly as
            // given, which ExtractIdentifiersFrom relies on when it strips that prefix.
            string[] sourceFilePaths = Directory.GetFiles(sourceDir, "*.cs", SearchOption.AllDirectories);
            var sourceFileNames = new List<string>(sourceFilePaths);
            Logger.LogStop("Done acquiring .cs files.");
            Logger.LogInfo("{0} C# source files (.cs) found.", sourceFilePaths.Length);
            return sourceFileNames;
        }

        public static IEnumerable<Rallavik.Code.CSharp.SourceFile> ExtractIdentifiersFrom(string baseDir, IEnumerable<string> sourceFileNames)
        {
            Logger.LogStart("Extracting identifiers from source files...");

            // The process-wide current directory is switched to baseDir so the relative names
            // below resolve against it, and it is restored after the parallel loop. Any other code
            // reading the current directory meanwhile sees baseDir.
            string oldCurrentDir = Directory.GetCurrentDirectory();
            Logger.LogDebug("Switching to directory {0}...", baseDir);
            Directory.SetCurrentDirectory(baseDir);
            // Prefix length plus one separator. For baseDir C:\src\ the trimmed C:\src has 6
            // characters, so 7 are removed and C:\src\a\b.cs becomes a\b.cs. Trimming first makes
            // baseDir with or without a trailing separator give the same count.
            int charsToRemove = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1;
            // The query is lazy and runs again each time it is enumerated.
            var shortSourceFileNames = from fileName in sourceFileNames
                                       select fileName.Remove(0, charsToRemove);

            int filesProcessed = 0;
            int totalIdentifiers = 0;
            int totalComments = 0;
            int totalStringLiterals = 0;

            // Counted once up front so each progress message can show the number done out of the
            // total.
            int fileCount = sourceFileNames.Count();
            var sourceFiles = new ConcurrentBag<Rallavik.Code.CSharp.SourceFile>();
            var identifierExtractor = new IdentifierExtractor(shortSourceFileNames);
            Parallel.ForEach(shortSourceFileNames, fileName =>
            {
                Rallavik.Code.CSharp.SourceFile sourceFile = identifierExtractor.ExtractIdentifiersFrom(fileName);
                sourceFiles.Add(sourceFile);
                // The shared counters use Interlocked because several loop bodies run at once. The
                // count passed to logging and ShowProgress is read after the increment and may
                // already include other threads' files.
                Interlocked.Increment(ref filesProcessed);
                Interlocked.Add(ref totalIdentifiers, sourceFile.Identifiers.Count());
                Interlocked.Add(ref totalComments, sourceFile.Comments.Count());
                Interlocked.Add(ref totalStringLiterals, sourceFile.StringLiterals.Count());
                Logger.LogDebug("Identifiers from {0} extracted ({1}/{2} done).", fileName, filesProcessed, fileCount);
                ShowProgress(filesProcessed, fileCount);
            });

            Logger.LogDebug("Switching back to directory {0}...", oldCurrentDir);
            Directory.SetCurrentDirectory(oldCurrentDir);
            Logger.LogStop("Done extracting identifiers from source files.");
            Logger.LogInfo("{0} files: {1} identifiers; {2} comments; {3} string literals.",
                fileCount, totalIdentifiers, totalComments, totalStringLiterals);
            return sourceFiles;
        }

        public override PreprocessedSourceFiles Preprocess(IEnumerable<Rallavik.Code.CSharp.SourceFile> sourceFiles)
        {
            Logger.LogStart("Preprocessing source files...");
            int filesProcessed = 0;
            int fileCount = sourceFiles.Count();
            var preprocessedSourceFiles = new ConcurrentBag<SourceFile>();
            // Each file is handled on its own, so the bag and the progress counter are the only
            // shared state.
            Parallel.ForEach(sourceFiles, sourceFile =>
            {
                // Comments and string literals are free text, so each entry goes through
                // plain-text preprocessing and the words of all entries are pooled into one tally
                // per category. The declared names go through identifier preprocessing instead.
                var commentWords = new List<string>();
                foreach (string comment in sourceFile.Comments)
                {
                    commentWords.AddRange(Text.Preprocessing.PreprocessPlainText(comment));
                }
                var stringLiteralWords = new List<string>();
                foreach (string stringLiteral in sourceFile.StringLiterals)
                {
                    stringLiteralWords.AddRange(Text.Preprocessing.PreprocessPlainText(stringLiteral));
                }
                var preprocessedSourceFile = new SourceFile
                {
                    Name = sourceFile.Path,
                    ClassNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.ClassNames)),
                    Comments = Count(commentWords),
                    EnumNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.EnumNames)),
                    FieldNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.FieldNames)),
                    InterfaceNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.InterfaceNames)),
                    MethodNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.MethodNames)),
                    NamespaceNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.NamespaceNames)),
                    ParameterNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.ParameterNames)),
                    PropertyNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.PropertyNames)),
                    StringLiterals = Count(stringLiteralWords),
                    StructNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.StructNames)),
                    VariableNames = Count(Text.Preprocessing.PreprocessIdentifiers(sourceFile.VariableNames))
                };
                preprocessedSourceFiles.Add(preprocessedSourceFile);
                Interlocked.Increment(ref filesProcessed);
                Logger.LogDebug("File {0} preprocessed ({1}/{2} done).", sourceFile.FileName, filesProcessed, fileCount);
                ShowProgress(filesProcessed, fileCount);
            });
            // Copying the bag into a List fixes one order for serialization, but that order has no
            // defined relation to the input order.
            var result = new PreprocessedSourceFiles
            {
                Name = ProjectName,
                Files = new List<SourceFile>(preprocessedSourceFiles)
            };
            Logger.LogStop("Done preprocessing source files.");
            Logger.LogInfo("Project {0}: {1} terms in {2} source files.", result.Name, result.TermCount, fileCount);
            return result;
        }
    }
}
