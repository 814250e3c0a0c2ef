/*
 * Each instance sets up its own copy of the example farm in a temporary folder and runs it from
 * outside. Host runs Host.exe under mono with SHAREPOINT_FARM set to the copy's farm.xml. InDomain
 * calls a static method inside an ASP.NET application host rooted at the copy's wwwroot. Post
 * reads the form fields from a rendered page and sends them back through Host's post command, and
 * Rows and Edit then read and rewrite the farm file as plain XML. The constructor has to finish
 * copying before any of these run, and Dispose deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlogRoll.Tests
{
    /// <summary>
    /// A copy of the example farm (farm file, setup folder, IIS folder) in a folder of its own,
    /// run as SharePoint runs it: the Host's commands, or code in the web application's hosted domain.
    /// </summary>
    public sealed class ExampleFarm : IDisposable
    {
        public const string WebPartId = "7365c5ee-3ea5-4168-a1fe-59566a3503c6";
        /// <summary>
        /// The page value is the URL-encoded "/default.aspx", and the url ends on "webpartid=" with
        /// no id after it.
        /// </summary>
        public const string FeedUrl = "http://localhost/_layouts/TalraTo/Pages/FenleTra.aspx?page=%2fdefault.aspx&webpartid=";

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every instance gets a folder of
        /// its own.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "blogroll-" + Guid.NewGuid().ToString("N"));

        public ExampleFarm()
        {
            // CodeBase is a file URI, and LocalPath turns it into a path of this system.
            string tests = Path.GetDirectoryName(new Uri(typeof(ExampleFarm).Assembly.CodeBase).LocalPath);
            string example = tests;
            // Walks up from the test output until a folder holds example/farm.xml. If no ancestor
            // has one, GetDirectoryName returns null at the root and Path.Combine then throws.
            while (!File.Exists(Path.Combine(example, "example", "farm.xml")))
                example = Path.GetDirectoryName(example);
            Copy(Path.Combine(example, "example"), Root);
            // Overwrites files of the same name, so the hosted domain and Host.exe load this
            // build's assemblies. This needs wwwroot/bin to exist in the copied example.
            foreach (string assembly in Directory.GetFiles(tests, "*.dll"))
                File.Copy(assembly, Path.Combine(Root, "wwwroot", "bin", Path.GetFileName(assembly)), true);
        }

        public string FarmFile { get { return Path.Combine(Root, "farm.xml"); } }

        public string Wwwroot { get { return Path.Combine(Root, "wwwroot"); } }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            // Folders named Host are skipped at every depth, not only at the top.
            foreach (string folder in Directory.GetDirectories(from).Where(folder => Path.GetFileName(folder) != "Host"))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        /// <summary>Runs a Host command and gives what it printed; a failing command throws its error.</summary>
        public string Host(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Wwwroot, "bin", "Host.exe") + "\" " + string.Join(" ", args.Select(arg => "\"" + arg + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["SHAREPOINT_FARM"] = FarmFile;
            // Mono's MONO_IOMAP=all makes file lookups ignore case and backslash differences in
            // paths.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is read to its end, so a full stderr
                // pipe cannot stall the child while stdout is still open.
                string error = process.StandardError.ReadToEndAsync().Result;
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit code throws, with the child's stderr text as the message.
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(error);
                return output;
            }
        }

        /// <summary>Activates the farm installer and runs the jobs, so the web application's strings resolve.</summary>
        public ExampleFarm WithResources()
        {
            Host("activatefeature", "CcBlogRollFarmInstaller", "http://localhost");
            Host("execadmsvcjobs");
            return this;
        }

        /// <summary>Posts the form of a page as a browser would: its fields as they are, less and plus the given ones.</summary>
        public string Post(string url, string page, params string[] changes)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Inputs without a type count as text, and disabled inputs are skipped. Checkboxes and
            // radios are sent only when checked; a checked checkbox always sends "on", and a
            // missing value sends an empty string.
            foreach (Match input in Regex.Matches(page, "<input ([^>]*)>"))
            {
                Dictionary<string, string> attributes = Regex.Matches(input.Groups[1].Value, "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                    .ToDictionary(attribute => attribute.Groups[1].Value, attribute => HttpUtility.HtmlDecode(attribute.Groups[2].Value));
                string type = attributes.ContainsKey("type") ? attributes["type"] : "text";
                if (attributes.ContainsKey("name") && !attributes.ContainsKey("disabled") && ((type != "checkbox" && type != "radio") || attributes.ContainsKey("checked")))
                    fields[attributes["name"]] = type == "checkbox" ? "on" : attributes.ContainsKey("value") ? attributes["value"] : string.Empty;
            }
            // Takes the option marked selected="selected", but only where that attribute comes
            // before value in the markup.
            foreach (Match select in Regex.Matches(page, "<select name=\"([^\"]*)\"[^>]*>.*?selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline))
                fields[select.Groups[1].Value] = select.Groups[2].Value;
            foreach (string change in changes)
            {
                string[] nameAndValue = change.Split(new[] { '=' }, 2);
                // Every change names a field of the tool pane's first child. "Title" removes
                // ToolPane$ctl00$Title, while "Title=a=b" sets it to "a=b", because the split
                // keeps any further '='.
                string name = "ToolPane$ctl00$" + nameAndValue[0];
                if (nameAndValue.Length == 1)
                    fields.Remove(name);
                else
                    fields[name] = nameAndValue[1];
            }
            // The fields are sent as one URL-encoded body of name=value pairs joined by '&'.
            return Host("post", url, string.Join("&", fields.Select(field => HttpUtility.UrlEncode(field.Key) + "=" + HttpUtility.UrlEncode(field.Value))));
        }

        /// <summary>The farm file's table rows, each as name and value of its columns.</summary>
        public List<Dictionary<string, string>> Rows(string table)
        {
            // Each child of the root with the table's name is one row, keyed by column element
            // name. A column with no element in the file has no key.
            return XDocument.Load(FarmFile).Root.Elements(table).Select(row => row.Elements().ToDictionary(column => column.Name.LocalName, column => column.Value)).ToList();
        }

        /// <summary>Changes the farm file, as SharePoint's own administration would.</summary>
        public void Edit(Action<XElement> change)
        {
            // Reads the whole farm file, lets the change edit its root in place, and writes it all
            // back.
            XDocument farm = XDocument.Load(FarmFile);
            change(farm.Root);
            farm.Save(FarmFile);
        }

        /// <summary>Calls a public static method of this assembly inside the web application's hosted domain.</summary>
        public object InDomain(Type type, string method, params object[] args)
        {
            // The variable is process-wide, so the hosted code's FarmFile.FilePath resolves to
            // this copy.
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", FarmFile);
            // CreateApplicationHost loads Domain's assembly from wwwroot/bin, which the
            // constructor filled.
            Domain domain = (Domain)ApplicationHost.CreateApplicationHost(typeof(Domain), "/", Wwwroot);
            // The type is found by full name in this assembly only. The arguments and the result
            // cross the domain boundary, so they must be serializable or marshal by reference.
            return domain.Call(type.FullName, method, args);
        }

        public void Dispose()
        {
            // Deletes the copied farm recursively, together with any changes the tests made.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Deriving from MarshalByRefObject lets the test hold a proxy while Call runs in the hosted
    /// domain.
    /// </summary>
    public class Domain : MarshalByRefObject
    {
        public object Call(string type, string method, object[] args)
        {
            // The method is looked up by name alone, so an overloaded name throws
            // AmbiguousMatchException. A null target means only static methods work.
            return typeof(Domain).Assembly.GetType(type).GetMethod(method).Invoke(null, args);
        }
    }
}
