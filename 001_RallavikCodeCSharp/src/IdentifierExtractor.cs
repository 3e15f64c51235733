namespace Rallavik.Code.CSharp
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.Text;
    using Rallavik.Logging;

    /// <summary>
    /// Given the path to a (C#) source file, this class extracts all variable names, method names, comments, etc.
    /// into a SourceFile object.
    /// It uses the Microsoft Roslyn Compiler in the background.
    /// </summary>
    public class IdentifierExtractor
    {
        // List a syntax tree per file:
        private readonly IDictionary<string, SyntaxTree> syntaxTrees;

        // Treat all this code as a compilable artifact:
        private CSharpCompilation compilation;
        private static MetadataReference mscorlib;
        private static MetadataReference Mscorlib
        {
            get
            {
                if (mscorlib == null)
                {
                    // The core library reference is created once, on first use, and shared by all
                    // instances.
                    mscorlib = MetadataReference.CreateFromFile(typeof(Object).Assembly.Location);
                }

                return mscorlib;
            }
        }

        /// <summary>
        /// Serves as a convenience method for loading text files into SourceText objects.
        /// </summary>
        /// <returns>The source text for.</returns>
        /// <param name="cSharpSourceFile">Path to a file with C# code in it.</param>
        private static SourceText SourceTextFrom(string cSharpSourceFile)
        {
            try
            {
                using (StreamReader reader = new StreamReader(cSharpSourceFile))
                {
                    reader.ReadToEnd();
                    return SourceText.From(reader.BaseStream);
                }
            }
            catch (IOException fex)
            {
                // I/O and permission failures are logged and turned into a null return, so callers
                // treat the file as absent instead of failing.
                Logger.LogError("Ignoring file {0}. Reason: {1}.", cSharpSourceFile, fex.Message);
            }
            catch (UnauthorizedAccessException uex)
            {
                Logger.LogError("Ignoring file {0}. Reason: {1}.", cSharpSourceFile, uex.Message);
            }

            return null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentifierExtractor"/> class.
        /// </summary>
        /// <param name="sourceFileNames">Path to all source code files.</param>
        public IdentifierExtractor(IEnumerable<string> sourceFileNames)
        {
            if (sourceFileNames == null)
            {
                this.syntaxTrees = new Dictionary<string, SyntaxTree>();
                this.compilation = null; // nothing much to compile without syntax trees.
                return;
            }
            
            // Pre-parse the code
            this.syntaxTrees = new Dictionary<string, SyntaxTree>(sourceFileNames.Count());
            foreach (string file in sourceFileNames)
            {
                SourceText text = SourceTextFrom(file);
                if (text == null)
                {
                    continue;
                }

                SyntaxTree tree = SyntaxFactory.ParseSyntaxTree(text, path: file);
                // Dictionary.Add throws ArgumentException when the same path is listed twice.
                // Files that cannot be read were skipped above and never reach the compilation.
                this.syntaxTrees.Add(file, tree);
            }

            // Compile the code
            this.compilation = CSharpCompilation.Create("ProjectAssembly", this.syntaxTrees.Values, new[] { Mscorlib });
        }

        /// <summary>
        /// Retrieve all relevant text elements from the specified source file.
        /// </summary>
        /// <param name="cSharpSourceFile">A source file in your system that's compatible with C# syntax.</param>
        /// <returns>A SourceCode object containing all identifiers and comments in the source file.</returns>
        public SourceFile ExtractIdentifiersFrom(string cSharpSourceFile)
        {
            SourceText sourceText = SourceTextFrom(cSharpSourceFile);
            if (sourceText == null)
            {
                // An unreadable file still yields a SourceFile with its path and empty lists, so
                // callers never receive null.
                return new SourceFile(cSharpSourceFile);
            }

            return this.ExtractIdentifiersFrom(sourceText, cSharpSourceFile);
        }

        public SourceFile ExtractIdentifiersFrom(SourceText sourceText, string cSharpSourceFile = "")
        {
            // Reusing the tree parsed in the constructor keeps the semantic model inside the same
            // compilation, so names declared in other files can resolve.
            SyntaxTree syntaxTree = this.syntaxTrees.ContainsKey(cSharpSourceFile) ?
                this.syntaxTrees[cSharpSourceFile] :
                SyntaxFactory.ParseSyntaxTree(sourceText, path: cSharpSourceFile);
            // A compilation is created here only when the constructor got null. It is then kept
            // and reused for every later call.
            if (this.compilation == null)
            {
                this.compilation = CSharpCompilation.Create("TemporaryAssembly", new[] { syntaxTree }, new[] { Mscorlib });
            }

            // A tree that is not in the compilation is added to a copy of it, since the semantic
            // model can only be had for a tree inside its compilation.
            CSharpCompilation treeCompilation = this.compilation.ContainsSyntaxTree(syntaxTree) ?
                this.compilation :
                this.compilation.AddSyntaxTrees(syntaxTree);
            SemanticModel model = treeCompilation.GetSemanticModel(syntaxTree);

            IdentifierWalker walker = new IdentifierWalker
            {
                SemanticModel = model
            };
            
            SyntaxNode rootNode = syntaxTree.GetRoot();
            walker.Visit(rootNode);

            return new SourceFile(
                cSharpSourceFile,
                walker.Results,
                walker.ClassNames,
                walker.EnumNames,
                walker.FieldNames,
                walker.InterfaceNames,
                walker.MethodNames,
                walker.NamespaceNames,
                walker.ParameterNames,
                walker.PropertyNames,
                walker.StructNames,
                walker.VariableNames,
                GetComments(rootNode),
                walker.StringLiterals);
        }

        /// <summary>
        /// Extracts the comments from the nodes in the provided source tree.
        /// </summary>
        /// <param name="rootNode">Root node of the syntax tree.</param>
        /// <returns>A collection of comments in the provided code.</returns>
        private static IEnumerable<string> GetComments(SyntaxNode rootNode)
        {
            // The set removes duplicate trivia, because structured documentation comments can
            // surface the same trivia more than once during the descendant walk.
            HashSet<SyntaxTrivia> commentTrivia = new HashSet<SyntaxTrivia>();

            foreach (SyntaxTrivia trivia in rootNode.DescendantTrivia().Where(t => t.IsKind(SyntaxKind.SingleLineCommentTrivia) || t.IsKind(SyntaxKind.MultiLineCommentTrivia) || t.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia) || t.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) || t.IsKind(SyntaxKind.XmlComment)))
            {
                if (!commentTrivia.Contains(trivia))
                {
                    commentTrivia.Add(trivia);
                }
            }

            return commentTrivia.Select(t => t.ToString());
        }
    }

    /// <summary>
    /// Performs extremely rudimentary identifier extraction by walking through the syntax tree.
    /// </summary>
    class IdentifierWalker : SyntaxWalker
    {
        /// <summary>
        /// Gets or sets the semantic model that contains all information about the code at hand.
        /// </summary>
        /// <value>The semantic model.</value>
        public SemanticModel SemanticModel { get; set; }

        /// <summary>
        /// Gets the results of the walk.
        /// All identifiers in the visited part of the syntax tree are provided here.
        /// </summary>
        /// <value>The results.</value>
        public string[] Results
        {
            get
            {
                return this.results.ToArray();
            }
        }

        /// <summary>
        /// Retrieves all the identifiers of a visited part of a syntax tree.
        /// </summary>
        /// <param name="node">Node.</param>
        public override void Visit(SyntaxNode node)
        {
            bool isIdentifierName = node.IsKind(SyntaxKind.IdentifierName) && node.ToString() != "var";
            bool isClassDeclaration = node.IsKind(SyntaxKind.ClassDeclaration);
            bool isEnumDeclaration = node.IsKind(SyntaxKind.EnumDeclaration);
            // A declarator's parent is its VariableDeclaration, and the grandparent decides the
            // list: a FieldDeclaration makes it a field, and any other grandparent makes it a
            // variable (see the check that follows).
            bool isFieldDeclaration = node.IsKind(SyntaxKind.VariableDeclarator) && node.Parent != null && node.Parent.Parent != null && node.Parent.Parent.IsKind(SyntaxKind.FieldDeclaration);
            bool isInterfaceDeclaration = node.IsKind(SyntaxKind.InterfaceDeclaration);
            bool isMethodDeclaration = node.IsKind(SyntaxKind.MethodDeclaration);
            // There is no syntax-level namespace check, so namespace names come only from
            // references that the semantic model resolves to a namespace symbol.
            bool isNamespaceDeclaration = false;
            bool isParameterDeclaration = node.IsKind(SyntaxKind.Parameter) || node.IsKind(SyntaxKind.TypeParameter);
            bool isPropertyDeclaration = node.IsKind(SyntaxKind.PropertyDeclaration);
            // Interpolated string text is treated like a literal, so the constant parts of $"..."
            // strings are collected too.
            bool isStringLiteral = node.IsKind(SyntaxKind.StringLiteralExpression) || node.IsKind(SyntaxKind.InterpolatedStringText);
            bool isStructDeclaration = node.IsKind(SyntaxKind.StructDeclaration);
            bool isVariableDeclaration = node.IsKind(SyntaxKind.VariableDeclarator) && node.Parent != null && node.Parent.Parent != null && !node.Parent.Parent.IsKind(SyntaxKind.FieldDeclaration);
            
            bool isResearchTarget = isClassDeclaration | isEnumDeclaration | isFieldDeclaration | isInterfaceDeclaration | isMethodDeclaration | isNamespaceDeclaration | isParameterDeclaration | isPropertyDeclaration | isStringLiteral | isStructDeclaration | isVariableDeclaration;

            // A node is examined when it is a plain name reference, one of the tracked declaration
            // or literal kinds, or directly owns an identifier token. The contextual keyword "var"
            // parses as an identifier name, so it is excluded here and below to keep it out of
            // every list.
            bool shouldBeAnalyzed = isIdentifierName || isResearchTarget || (node.ChildTokens().Count(t => t.IsKind(SyntaxKind.IdentifierToken) && t.ToString() != "var") > 0);
            if (shouldBeAnalyzed)
            {
                // Keep identifiers whose kind we know first!
                bool isType = node.IsKind(SyntaxKind.GenericName);

                if (isIdentifierName | isType)
                {
                    // Declarations keep the flags set from their syntax kind. Only references,
                    // such as a name used inside a method body, are classified through the
                    // semantic model.
                    if (!isResearchTarget)
                    {
                        ISymbol symbol = this.SemanticModel.GetSymbolInfo(node).Symbol;
                        if (symbol != null && symbol.Kind == SymbolKind.NamedType)
                        {
                            ITypeSymbol type = this.SemanticModel.GetTypeInfo(node).Type;
                            // When a type symbol resolves but its type info is null, the reference
                            // is counted as a class. Any other type kind clears the class flag.
                            isClassDeclaration = type == null || type.TypeKind == TypeKind.Class;
                            isEnumDeclaration = type != null && type.TypeKind == TypeKind.Enum;
                            isInterfaceDeclaration = type != null && type.TypeKind == TypeKind.Interface;
                            isStructDeclaration = type != null && type.TypeKind == TypeKind.Struct;
                        }
                        else
                        {
                            isFieldDeclaration = symbol != null && symbol.Kind == SymbolKind.Field;
                            isMethodDeclaration = symbol != null && symbol.Kind == SymbolKind.Method;
                            isNamespaceDeclaration = symbol != null && symbol.Kind == SymbolKind.Namespace;
                            // A null symbol leaves every flag false, and the name then goes
                            // only to Results.
                            isParameterDeclaration = symbol != null && (symbol.Kind == SymbolKind.Parameter || symbol.Kind == SymbolKind.TypeParameter);
                            isPropertyDeclaration = symbol != null && symbol.Kind == SymbolKind.Property;
                            // Range variables from query expressions are counted as variables
                            // alongside locals.
                            isVariableDeclaration = symbol != null && (symbol.Kind == SymbolKind.Local || symbol.Kind == SymbolKind.RangeVariable);
                        }
                    }
                }

                // Only direct child tokens are read, so each identifier is recorded once, by the
                // node that owns it. Nested names are reached through the recursive base.Visit at
                // the end, not here.
                foreach (var identifier in node.ChildTokens().Where(t => t.IsKind(SyntaxKind.IdentifierToken) || t.IsKind(SyntaxKind.StringLiteralToken) || t.IsKind(SyntaxKind.InterpolatedStringTextToken)))
                {
                    if (identifier.IsKind(SyntaxKind.StringLiteralToken) || identifier.IsKind(SyntaxKind.InterpolatedStringTextToken))
                    {
                        // The token text is stored as written, including quotes and escape
                        // sequences.
                        this.StringLiterals.Add(identifier.ToString());
                        continue;
                    }

                    string name = identifier.ToString();
                    // Every identifier goes into Results, even when no kind flag is set. A name
                    // can also land in more than one kind list if several flags are true.
                    this.results.Add(name);
                    if (isClassDeclaration)
                    {
                        this.ClassNames.Add(name);
                    }

                    if (isEnumDeclaration)
                    {
                        this.EnumNames.Add(name);
                    }

                    if (isFieldDeclaration)
                    {
                        this.FieldNames.Add(name);
                    }

                    if (isInterfaceDeclaration)
                    {
                        this.InterfaceNames.Add(name);
                    }

                    if (isMethodDeclaration)
                    {
                        this.MethodNames.Add(name);
                    }

                    if (isNamespaceDeclaration)
                    {
                        this.NamespaceNames.Add(name);
                    }

                    if (isParameterDeclaration)
                    {
                        this.ParameterNames.Add(name);
                    }

                    if (isPropertyDeclaration)
                    {
                        this.PropertyNames.Add(name);
                    }

                    if (isStructDeclaration)
                    {
                        this.StructNames.Add(name);
                    }

                    if (isVariableDeclaration)
                    {
                        this.VariableNames.Add(name);
                    }
                }
            }

            // Children are visited after the current node, so names are recorded in source order
            // from outer to inner.
            base.Visit(node);
        }

        readonly IList<string> results = new List<string>();

        /// <summary>
        /// The names of all classes in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> ClassNames { get; private set; } = new List<string>();
        
        /// <summary>
        /// The comments.
        /// </summary>
        /// <value>A list of comments.</value>
        public IList<string> Comments { get; private set; } = new List<string>();
        
        /// <summary>
        /// The names of all enums in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> EnumNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all Fields in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> FieldNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all interfaces in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> InterfaceNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all methods in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> MethodNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of Using statements in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> NamespaceNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all parameters of all methods in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> ParameterNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all properties in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> PropertyNames { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all structses in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value>
        public IList<string> StructNames { get; private set; } = new List<string>();

        /// <summary>
        /// All string literals.
        /// </summary>
        /// <value>A list of strings in the visited portion of the syntax tree.</value>
        public IList<string> StringLiterals { get; private set; } = new List<string>();

        /// <summary>
        /// The names of all variables in the visited portion of the syntax tree.
        /// </summary>
        /// <value>A collection of this walker's results.</value> 
        public IList<string> VariableNames { get; private set; } = new List<string>();
    }

    #region UNIT PROVIDER API

    /// <summary>
    /// A source code file in plain text format.
    /// </summary>
    public class SourceFile
    {
        public string Path { get; private set; }
        public string UnixPath
        {
            get
            {
                // Only backslashes are converted. "a\b/c.cs" becomes "a/b/c.cs".
                return this.Path.Replace('\\', '/');
            }
        }

        static string FileNameFromPath(string pathName)
        {
            char[] separators = new char[]{'\\', '/'};
            // Both separator styles are accepted, and empty segments are dropped. "src//Code\X.cs"
            // gives "X.cs", and a path made only of separators gives an empty name.
            string[] splitPath = pathName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (splitPath.Length == 0)
            {
                return string.Empty;
            }

            return splitPath[splitPath.Length - 1];
        }

        public string FileName { get { return FileNameFromPath(this.Path); } }

        public IEnumerable<string> ClassNames { get; private set; }
        public IEnumerable<string> EnumNames { get; private set; }
        public IEnumerable<string> FieldNames { get; private set; }
        public IEnumerable<string> InterfaceNames { get; private set; }
        public IEnumerable<string> MethodNames { get; private set; }
        public IEnumerable<string> NamespaceNames { get; private set; }
        public IEnumerable<string> ParameterNames { get; private set; }
        public IEnumerable<string> PropertyNames { get; private set; }
        public IEnumerable<string> StructNames { get; private set; }
        public IEnumerable<string> VariableNames { get; private set; }
        public IEnumerable<string> Comments { get; private set; }
        public IEnumerable<string> StringLiterals { get; private set; }
        public IEnumerable<string> Identifiers { get; private set; }

        /// <summary>
        /// Builds a list of strings, each one containing one identifier.
        /// </summary>
        /// <param name="path">Path to the source code file.</param>
        /// <param name="allIdentifiers">Identifiers.</param>
        /// <param name="comments">Comments.</param>
        [Obsolete]
        public SourceFile(string path, IEnumerable<string> allIdentifiers, IEnumerable<string> classNames, IEnumerable<string> methodNames, IEnumerable<string> propertyNames, IEnumerable<string> variableNames, IEnumerable<string> comments)
        {
            // This constructor is obsolete because it's deprecating. Use the one that takes in EnumNames, FieldNames, InterfaceNames, 
            // NamespaceNames, ParameterNames, and StructNames.
            this.Path = path;
            this.Identifiers = allIdentifiers;
            this.ClassNames = classNames;
            // This constructor has no data for the newer kinds, so they are set to empty lists
            // rather than left null.
            this.EnumNames = new List<string>();
            this.FieldNames = new List<string>();
            this.InterfaceNames = new List<string>();
            this.MethodNames = methodNames;
            this.NamespaceNames = new List<string>();
            this.ParameterNames = new List<string>();
            this.PropertyNames = propertyNames;
            this.StructNames = new List<string>();
            this.VariableNames = variableNames;
            this.Comments = comments;
            this.StringLiterals = new List<string>();
        }

        /// <summary>
        /// Builds a list of strings, each one containing one identifier.
        /// </summary>
        /// <param name="path">Path to the source code file.</param>
        /// <param name="allIdentifiers">Identifiers.</param>
        /// <param name="comments">Comments.</param>
        public SourceFile(string path, IEnumerable<string> allIdentifiers, IEnumerable<string> classNames, IEnumerable<string> enumNames, IEnumerable<string> fieldNames, IEnumerable<string> interfaceNames, IEnumerable<string> methodNames, IEnumerable<string> namespaceNames, IEnumerable<string> parameterNames, IEnumerable<string> propertyNames, IEnumerable<string> structNames, IEnumerable<string> variableNames, IEnumerable<string> comments, IEnumerable<string> stringLiterals)
        {
            this.Path = path;
            this.Identifiers = allIdentifiers;
            this.ClassNames = classNames;
            this.EnumNames = enumNames;
            this.FieldNames = fieldNames;
            this.InterfaceNames = interfaceNames;
            this.MethodNames = methodNames;
            this.NamespaceNames = namespaceNames;
            this.ParameterNames = parameterNames;
            this.PropertyNames = propertyNames;
            this.StructNames = structNames;
            this.VariableNames = variableNames;
            this.Comments = comments;
            this.StringLiterals = stringLiterals;
        }

        /// <summary>
        /// Every collection is an empty list, so consumers can enumerate the result without null
        /// checks.
        /// </summary>
        public SourceFile(string path) : this(path, new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>())
        {
        }
    }
    #endregion

}
