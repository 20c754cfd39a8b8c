// Stand-in for the Silverlight / Windows Phone markup compiler: the part that writes X.g.cs for
// each page XAML. For every .xaml (AdditionalFiles) whose root has x:Class it writes the partial
// class: base = the root element's type, one internal field per x:Name (typed from its element),
// and InitializeComponent() that calls Application.LoadComponent(this, uri) and FindName per field.
//
// Resource naming convention (shared with Phone.Generator.targets and Application.LoadComponent):
// each XAML is embedded with LogicalName = its component path, the path relative to the XAML folder
// (src/) with '/' separators, e.g. "Views/FeedbackPageView.xaml" or "App.xaml". The generated
// URI is "/<AssemblyName>;component/<component path>", so the resource name is the URI's part
// after ";component/", looked up in the assembly named before it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;

namespace Phone.Generator
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlClassGenerator : IIncrementalGenerator
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string CompatibilityNamespace = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        private const string ComponentPathKey = "build_metadata.AdditionalFiles.PhoneComponentPath";

        /// <summary>The CLR namespaces the presentation xmlns stands for.</summary>
        private static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows",
            "System.Windows.Controls",
            "System.Windows.Controls.Primitives",
            "System.Windows.Shapes",
            "System.Windows.Media",
            "System.Windows.Media.Animation",
            "System.Windows.Media.Imaging",
            "System.Windows.Media.Effects",
            "System.Windows.Documents",
            "System.Windows.Data",
            "System.Windows.Input",
            "System.Windows.Navigation",
            "System.Windows.Automation",
            "System.Windows.Ink",
        };

        /// <summary>Elements whose content is built later, per use: their names are no fields of the class.</summary>
        private static readonly HashSet<string> Templates = new HashSet<string> { "DataTemplate", "ControlTemplate", "ItemsPanelTemplate" };

        private static readonly DiagnosticDescriptor UnresolvedType = new DiagnosticDescriptor(
            "PHONEXAML001", "XAML element type not found",
            "The type of element '{0}' was not found (looked for {1})",
            "PhoneXaml", DiagnosticSeverity.Warning, true);

        private static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor(
            "PHONEXAML002", "XAML not well formed",
            "{0}",
            "PhoneXaml", DiagnosticSeverity.Error, true);

        private static readonly DiagnosticDescriptor DuplicateName = new DiagnosticDescriptor(
            "PHONEXAML003", "Duplicate x:Name",
            "The name '{0}' is already used in this XAML",
            "PhoneXaml", DiagnosticSeverity.Error, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            IncrementalValuesProvider<(AdditionalText File, string ComponentPath)> xamls = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((pair, cancel) => (pair.Left, ComponentPath(pair.Left, pair.Right)));

            context.RegisterSourceOutput(xamls.Combine(context.CompilationProvider),
                (output, pair) => Generate(output, pair.Left.File, pair.Left.ComponentPath, pair.Right));
        }

        private static string ComponentPath(AdditionalText file, AnalyzerConfigOptionsProvider options)
        {
            string path;
            if (!options.GetOptions(file).TryGetValue(ComponentPathKey, out path) || string.IsNullOrEmpty(path))
            {
                path = Path.GetFileName(file.Path);
            }
            return path.Replace('\\', '/').TrimStart('/');
        }

        private static void Generate(SourceProductionContext output, AdditionalText file, string componentPath, Compilation compilation)
        {
            SourceText text = file.GetText(output.CancellationToken);
            if (text == null)
            {
                return;
            }

            XDocument document;
            try
            {
                document = XDocument.Parse(text.ToString(), LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                output.ReportDiagnostic(Diagnostic.Create(BadXaml, At(file, text, e.LineNumber, e.LinePosition), e.Message));
                return;
            }

            XElement root = document.Root;
            XAttribute classAttribute = root.Attribute(XName.Get("Class", XamlNamespace));
            if (classAttribute == null)
            {
                return;
            }

            var ignorable = new HashSet<string>();
            XAttribute ignorableAttribute = root.Attribute(XName.Get("Ignorable", CompatibilityNamespace));
            if (ignorableAttribute != null)
            {
                foreach (string prefix in ignorableAttribute.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    XNamespace prefixed = root.GetNamespaceOfPrefix(prefix);
                    if (prefixed != null)
                    {
                        ignorable.Add(prefixed.NamespaceName);
                    }
                }
            }

            var fields = new List<KeyValuePair<string, string>>();
            var names = new HashSet<string>();
            foreach (XElement child in root.Elements())
            {
                CollectFields(output, file, text, compilation, child, ignorable, fields, names);
            }

            string fullName = classAttribute.Value.Trim();
            int dot = fullName.LastIndexOf('.');
            string ns = dot < 0 ? null : fullName.Substring(0, dot);
            string className = fullName.Substring(dot + 1);
            string baseType = TypeOf(output, file, text, compilation, root);
            string uri = "/" + compilation.AssemblyName + ";component/" + componentPath;

            var code = new StringBuilder();
            code.AppendLine("// <auto-generated>");
            code.AppendLine("// Written by stubs/Phone.Generator, the stand-in of the Windows Phone markup compiler, from " + componentPath + ".");
            code.AppendLine("// </auto-generated>");
            string indent = "";
            if (ns != null)
            {
                code.AppendLine("namespace " + ns);
                code.AppendLine("{");
                indent = "    ";
            }
            code.AppendLine(indent + "partial class " + className + " : " + baseType);
            code.AppendLine(indent + "{");
            foreach (KeyValuePair<string, string> field in fields)
            {
                code.AppendLine(indent + "    internal " + field.Value + " " + field.Key + ";");
                code.AppendLine();
            }
            code.AppendLine(indent + "    private bool _contentLoaded;");
            code.AppendLine();
            code.AppendLine(indent + "    /// <summary>");
            code.AppendLine(indent + "    /// InitializeComponent");
            code.AppendLine(indent + "    /// </summary>");
            code.AppendLine(indent + "    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]");
            code.AppendLine(indent + "    public void InitializeComponent()");
            code.AppendLine(indent + "    {");
            code.AppendLine(indent + "        if (_contentLoaded)");
            code.AppendLine(indent + "        {");
            code.AppendLine(indent + "            return;");
            code.AppendLine(indent + "        }");
            code.AppendLine(indent + "        _contentLoaded = true;");
            code.AppendLine(indent + "        global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"" + uri + "\", global::System.UriKind.Relative));");
            foreach (KeyValuePair<string, string> field in fields)
            {
                code.AppendLine(indent + "        this." + field.Key + " = ((" + field.Value + ")(this.FindName(\"" + field.Key + "\")));");
            }
            code.AppendLine(indent + "    }");
            code.AppendLine(indent + "}");
            if (ns != null)
            {
                code.AppendLine("}");
            }
            output.AddSource(fullName + ".g.cs", SourceText.From(code.ToString(), Encoding.UTF8));
        }

        /// <summary>
        /// Adds a field for the element's x:Name and walks its children: property elements are
        /// walked through, template content and design-time (mc:Ignorable) elements are not.
        /// </summary>
        private static void CollectFields(SourceProductionContext output, AdditionalText file, SourceText text, Compilation compilation,
            XElement element, HashSet<string> ignorable, List<KeyValuePair<string, string>> fields, HashSet<string> names)
        {
            if (ignorable.Contains(element.Name.NamespaceName))
            {
                return;
            }
            bool propertyElement = element.Name.LocalName.Contains(".");
            XAttribute nameAttribute = element.Attribute(XName.Get("Name", XamlNamespace));
            if (!propertyElement && nameAttribute != null)
            {
                string name = nameAttribute.Value.Trim();
                if (!names.Add(name))
                {
                    output.ReportDiagnostic(Diagnostic.Create(DuplicateName, At(file, text, element), name));
                }
                else
                {
                    fields.Add(new KeyValuePair<string, string>(name, TypeOf(output, file, text, compilation, element)));
                }
            }
            if (!propertyElement && Templates.Contains(element.Name.LocalName))
            {
                return;
            }
            foreach (XElement child in element.Elements())
            {
                CollectFields(output, file, text, compilation, child, ignorable, fields, names);
            }
        }

        /// <summary>
        /// The fully qualified C# name of an element's type. When the compilation has no such type a
        /// warning is reported and the computed name is used all the same, so the compile error names it.
        /// </summary>
        private static string TypeOf(SourceProductionContext output, AdditionalText file, SourceText text, Compilation compilation, XElement element)
        {
            string ns = element.Name.NamespaceName;
            string local = element.Name.LocalName;
            string[] candidates;
            if (ns == PresentationNamespace)
            {
                candidates = PresentationClrNamespaces.Select(clr => clr + "." + local).ToArray();
            }
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string clr = ns.Substring("clr-namespace:".Length);
                int semicolon = clr.IndexOf(';');
                candidates = new[] { (semicolon < 0 ? clr : clr.Substring(0, semicolon)).Trim() + "." + local };
            }
            else
            {
                output.ReportDiagnostic(Diagnostic.Create(UnresolvedType, At(file, text, element), element.Name.ToString(), "no CLR namespace for xmlns " + ns));
                return "global::System.Object";
            }

            foreach (string candidate in candidates)
            {
                INamedTypeSymbol type = compilation.GetTypeByMetadataName(candidate);
                if (type != null)
                {
                    return type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                }
            }
            output.ReportDiagnostic(Diagnostic.Create(UnresolvedType, At(file, text, element), local, string.Join(", ", candidates)));
            // The presentation xmlns mostly names controls: the error then names System.Windows.Controls.X.
            return "global::" + (candidates.Length > 1 ? candidates[1] : candidates[0]);
        }

        private static Location At(AdditionalText file, SourceText text, XElement element)
        {
            var info = (IXmlLineInfo)element;
            return At(file, text, info.LineNumber, info.LinePosition);
        }

        private static Location At(AdditionalText file, SourceText text, int line, int column)
        {
            if (line < 1 || line > text.Lines.Count)
            {
                return Location.None;
            }
            TextLine textLine = text.Lines[line - 1];
            int position = Math.Min(textLine.Start + Math.Max(column - 1, 0), textLine.End);
            var start = new LinePosition(line - 1, position - textLine.Start);
            return Location.Create(file.Path, new TextSpan(position, 0), new LinePositionSpan(start, start));
        }
    }
}
