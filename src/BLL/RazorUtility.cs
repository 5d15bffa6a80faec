using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Razor;
using Microsoft.CSharp;

namespace GalmeZa.BLL
{
    /// <summary>
    /// The banner templates: Razor (.cshtml) files in the module's Templates folder, rendered with
    /// a dynamic model.
    /// </summary>
    public static class RazorUtility
    {
        // Compiled templates by their text, so an edited template is compiled again.
        private static readonly ConcurrentDictionary<string, Type> CompiledTemplates = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// The folder AdminTemplates edits: DesktopModules/GalmeZa/Templates under the site's root.
        /// </summary>
        private static string TemplateFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DesktopModules", "GalmeZa", "Templates"); }
        }

        /// <summary>
        /// The file names of the templates, in name order.
        /// </summary>
        public static List<string> GetAllTemplates()
        {
            return Directory.GetFiles(TemplateFolder).Select(Path.GetFileName).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static bool TemplateExists(string template)
        {
            return File.Exists(Path.Combine(TemplateFolder, template));
        }

        /// <summary>
        /// Renders the template with the model as its Model; @expressions are HTML-encoded.
        /// </summary>
        public static string RenderRazorScript(string template, dynamic model)
        {
            string source = File.ReadAllText(Path.Combine(TemplateFolder, template));
            Type templateType = CompiledTemplates.GetOrAdd(source, Compile);
            var instance = (TemplateBase)Activator.CreateInstance(templateType);
            instance.Model = model;
            instance.Execute();
            return instance.Output.ToString();
        }

        private static Type Compile(string source)
        {
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = typeof(TemplateBase).FullName,
                DefaultNamespace = "GalmeZa.CompiledTemplates",
                DefaultClassName = "Template"
            };
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Linq");
            GeneratorResults razor;
            using (var reader = new StringReader(source))
            {
                razor = new RazorTemplateEngine(host).GenerateCode(reader);
            }
            if (!razor.Success)
                throw new InvalidOperationException("Template error: " + string.Join("; ", razor.ParserErrors.Select(e => e.Message + " at " + e.Location)));

            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.Core.dll");
            parameters.ReferencedAssemblies.Add("Microsoft.CSharp.dll");
            parameters.ReferencedAssemblies.Add(typeof(TemplateBase).Assembly.Location);
            CompilerResults compiled;
            using (var provider = new CSharpCodeProvider())
            {
                compiled = provider.CompileAssemblyFromDom(parameters, razor.GeneratedCode);
            }
            if (compiled.Errors.HasErrors)
                throw new InvalidOperationException("Template error: " + string.Join("; ", compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText)));
            return compiled.CompiledAssembly.GetType("GalmeZa.CompiledTemplates.Template");
        }

        /// <summary>
        /// The base class of a compiled template: the writing methods Razor's generated code calls.
        /// </summary>
        public abstract class TemplateBase
        {
            public readonly StringBuilder Output = new StringBuilder();

            public dynamic Model { get; set; }

            public abstract void Execute();

            public void WriteLiteral(object value)
            {
                Output.Append(value);
            }

            public void Write(object value)
            {
                Output.Append(WebUtility.HtmlEncode(Convert.ToString(value)));
            }

            /// <summary>
            /// An attribute with code in its value: name="@x". A value that is null or false leaves the
            /// attribute out when it is the attribute's only value.
            /// </summary>
            public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix,
                params AttributeValue[] values)
            {
                if (values.Length == 1 && (values[0].Value == null || false.Equals(values[0].Value)))
                    return;
                Output.Append(prefix.Item1);
                foreach (var value in values)
                {
                    Output.Append(value.Prefix);
                    if (value.IsLiteral)
                        Output.Append(value.Value);
                    else
                        Write(value.Value);
                }
                Output.Append(suffix.Item1);
            }
        }

        /// <summary>
        /// One part of an attribute's value as Razor's generated code passes it: the text before
        /// it, the value, and whether the value is literal text.
        /// </summary>
        public class AttributeValue
        {
            public string Prefix;
            public object Value;
            public bool IsLiteral;

            public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<object, int>, bool> value)
            {
                return new AttributeValue { Prefix = value.Item1.Item1, Value = value.Item2.Item1, IsLiteral = value.Item3 };
            }

            public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<string, int>, bool> value)
            {
                return new AttributeValue { Prefix = value.Item1.Item1, Value = value.Item2.Item1, IsLiteral = value.Item3 };
            }
        }
    }
}
