// Part of the example, which stands in for SharePoint: the web application's global resources,
// read from <classKey>[.<culture>].resx files anywhere below App_GlobalResources, walking the
// culture to its parent and to the neutral file (Mono compiles only the top-level files).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Web;
using System.Web.Compilation;

/// <summary>
/// Supplies the web application's global resources to ASP.NET, while any request for local
/// resources throws. Every GetObject call searches all files named for the class key and the
/// current culture below App_GlobalResources, including subfolders. It walks up to each parent
/// culture and ends at the neutral file. The first entry whose key matches wins. Nothing is cached,
/// and a missing folder or key gives null.
/// </summary>
public class ResxResourceProviderFactory : ResourceProviderFactory
{
    public override IResourceProvider CreateGlobalResourceProvider(string classKey)
    {
        // The "Resources." prefix is stripped, so "Resources.Strings" looks for Strings*.resx
        // files.
        return new ResxResourceProvider(classKey.StartsWith("Resources.", StringComparison.Ordinal) ? classKey.Substring("Resources.".Length) : classKey);
    }

    public override IResourceProvider CreateLocalResourceProvider(string virtualPath)
    {
        throw new NotSupportedException("The web application has no local resources.");
    }

    private class ResxResourceProvider : IResourceProvider
    {
        private readonly string _classKey;

        public ResxResourceProvider(string classKey)
        {
            _classKey = classKey;
        }

        public IResourceReader ResourceReader
        {
            get { return null; }
        }

        public object GetObject(string resourceKey, CultureInfo culture)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_GlobalResources");
            if (!Directory.Exists(folder))
                return null;
            // With no culture given, the current UI culture is used. For fr-CA the search tries
            // Strings.fr-CA.resx, then Strings.fr.resx, then Strings.resx.
            for (CultureInfo current = culture ?? CultureInfo.CurrentUICulture; ; current = current.Parent)
            {
                string fileName = _classKey + (current.Name.Length > 0 ? "." + current.Name : string.Empty) + ".resx";
                foreach (string file in Directory.GetFiles(folder, fileName, SearchOption.AllDirectories))
                    using (ResXResourceReader reader = new ResXResourceReader(file))
                        foreach (DictionaryEntry entry in reader)
                            if ((string)entry.Key == resourceKey)
                                return entry.Value;
                // The invariant culture is its own parent, so the loop must stop here or it would
                // never end.
                if (current.Name.Length == 0)
                    return null;
            }
        }
    }
}
