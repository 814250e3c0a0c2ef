// Stand-in for SharePoint's object model (Microsoft.SharePoint): sites, webs, files, lists,
// features and the request context, kept in the farm file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private readonly DataRow _row;

        /// <summary>The site whose url the given url starts with (longest match).</summary>
        public SPSite(string requestUrl)
        {
            _row = FarmFile.Table("Sites").Rows.Cast<DataRow>()
                .Where(row => (requestUrl.TrimEnd('/') + "/").StartsWith(((string)row["Url"]).TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(row => ((string)row["Url"]).Length).FirstOrDefault();
            if (_row == null)
                throw new FileNotFoundException("The site " + requestUrl + " could not be found in the Web application.");
        }

        public SPSite(Guid id)
        {
            _row = FarmFile.Rows("Sites", "Id", id).FirstOrDefault();
            if (_row == null)
                throw new FileNotFoundException("The site " + id + " could not be found.");
        }

        /// <summary>
        /// The user token is ignored here; SharePoint opens the site with that user's identity.
        /// </summary>
        public SPSite(Guid id, SPUserToken userToken) : this(id)
        {
        }

        public Guid ID { get { return (Guid)_row["Id"]; } }

        public string Url { get { return ((string)_row["Url"]).TrimEnd('/'); } }

        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }

        public bool AllowUnsafeUpdates { get; set; }

        public bool CatchAccessDeniedException { get; set; }

        public SPUser SystemAccount { get { return new SPUser(); } }

        public SPWebApplication WebApplication
        {
            get { return SPWebApplication.Load(_row["WebApplicationId"]); }
        }

        public SPFeatureCollection Features
        {
            get { return new SPFeatureCollection(FarmFile.Rows("SiteFeatures", "SiteId", ID).Select(row => new SPFeature(this, (Guid)row["FeatureId"]))); }
        }

        /// <summary>The site's top web, which the site owns.</summary>
        public SPWeb RootWeb { get { return OpenWeb(); } }

        public SPWeb OpenWeb()
        {
            return new SPWeb(this, (Guid)_row["WebId"]);
        }

        public SPWeb OpenWeb(Guid webId)
        {
            // Only the site's root web can be opened here, whereas SharePoint opens any web of the
            // site collection by its id.
            if (webId != (Guid)_row["WebId"])
                throw new FileNotFoundException("The web " + webId + " could not be found.");
            return OpenWeb();
        }

        /// <summary>
        /// The catalog type is ignored, so this always gives the site's web part gallery rows,
        /// unlike SharePoint, which gives the catalog of the requested type.
        /// </summary>
        public SPList GetCatalog(SPListTemplateType typeCatalog)
        {
            return new SPList("WebPartGallery", ID);
        }

        /// <summary>
        /// Releases nothing here; SharePoint's SPSite.Dispose closes the site and frees its
        /// resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly SPSite _site;
        private SPPropertyBag _properties;

        internal SPWeb(SPSite site, Guid id)
        {
            _site = site;
            ID = id;
        }

        public Guid ID { get; private set; }

        public string Url { get { return _site.Url; } }

        public bool AllowUnsafeUpdates { get; set; }

        public SPPropertyBag Properties
        {
            get { return _properties ?? (_properties = new SPPropertyBag(ID)); }
        }

        public SPList SiteUserInfoList { get { return new SPList("UserInformation", _site.ID); } }

        /// <summary>The file at that url's server-relative path under the web application's IIS folder.</summary>
        public SPFile GetFile(string strUrl)
        {
            string path = Uri.IsWellFormedUriString(strUrl, UriKind.Absolute) ? new Uri(strUrl).AbsolutePath : "/" + strUrl.TrimStart('/');
            // Reads the file from disk under the IIS folder, where SharePoint looks it up in the
            // site's content.
            return new SPFile(path, _site.WebApplication.IisSettings[SPUrlZone.Default].Path.FullName + path, _site);
        }

        public void Update()
        {
            FarmFile.Save();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A web's property bag.</summary>
    public class SPPropertyBag : StringDictionary
    {
        private readonly Guid _webId;

        internal SPPropertyBag(Guid webId)
        {
            _webId = webId;
            foreach (DataRow row in FarmFile.Rows("WebProperties", "WebId", webId))
                Add((string)row["Key"], row["Value"] as string);
        }

        public void Update()
        {
            foreach (DataRow row in FarmFile.Rows("WebProperties", "WebId", _webId))
                row.Delete();
            foreach (DictionaryEntry entry in this)
                FarmFile.Table("WebProperties").Rows.Add(_webId, entry.Key, entry.Value);
            FarmFile.Save();
        }
    }

    public class SPFile
    {
        private readonly string _physicalPath;
        private readonly SPSite _site;

        internal SPFile(string serverRelativeUrl, string physicalPath, SPSite site)
        {
            ServerRelativeUrl = serverRelativeUrl;
            _physicalPath = physicalPath;
            _site = site;
        }

        internal string ServerRelativeUrl { get; private set; }

        public bool Exists { get { return File.Exists(_physicalPath); } }

        public Stream OpenBinaryStream()
        {
            return File.OpenRead(_physicalPath);
        }

        /// <summary>
        /// The scope is ignored here; SharePoint gives a manager for the requested personalization
        /// scope.
        /// </summary>
        public SPLimitedWebPartManager GetLimitedWebPartManager(PersonalizationScope scope)
        {
            return new SPLimitedWebPartManager(ServerRelativeUrl, _site.OpenWeb());
        }
    }

    /// <summary>A list: the rows of one farm table that belong to a site.</summary>
    public class SPList
    {
        private readonly string _table;
        private readonly Guid _siteId;

        internal SPList(string table, Guid siteId)
        {
            _table = table;
            _siteId = siteId;
        }

        public int ItemCount { get { return Items.Count; } }

        public SPListItemCollection Items { get { return new SPListItemCollection(FarmFile.Rows(_table, "SiteId", _siteId)); } }

        /// <summary>Evaluates the query's &lt;Where&gt;&lt;Eq&gt;&lt;FieldRef Name=.../&gt;&lt;Value&gt;...&lt;/Value&gt;&lt;/Eq&gt;&lt;/Where&gt;.</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            // Only a single Eq inside Where is understood, unlike SharePoint's CAML, which
            // supports other operators and combinations.
            XElement eq = XElement.Parse("<Query>" + query.Query + "</Query>").Element("Where").Element("Eq");
            string field = (string)eq.Element("FieldRef").Attribute("Name");
            string value = (string)eq.Element("Value");
            return new SPListItemCollection(FarmFile.Rows(_table, "SiteId", _siteId).Where(row => Convert.ToString(row[field]) == value).ToArray());
        }
    }

    public class SPListItemCollection
    {
        private readonly DataRow[] _rows;

        internal SPListItemCollection(DataRow[] rows)
        {
            _rows = rows;
        }

        public int Count { get { return _rows.Length; } }

        public SPListItem this[int index] { get { return new SPListItem(_rows[index]); } }
    }

    public class SPListItem
    {
        private readonly DataRow _row;

        internal SPListItem(DataRow row)
        {
            _row = row;
        }

        public object this[string fieldName]
        {
            // A field the list lacks gives null here, while SharePoint throws an
            // ArgumentException.
            get { return _row.Table.Columns.Contains(fieldName) && _row[fieldName] != DBNull.Value ? _row[fieldName] : null; }
        }

        public string Name { get { return this["Name"] as string; } }

        public void Delete()
        {
            _row.Delete();
            FarmFile.Save();
        }
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public enum SPListTemplateType
    {
        WebPartCatalog = 113
    }

    /// <summary>The site and web of the current request: the site whose url the request's url starts with.</summary>
    public class SPContext
    {
        private SPContext(SPSite site)
        {
            Site = site;
            Web = site.OpenWeb();
        }

        public static SPContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context != null)
                    return new SPContext(new SPSite(context.Request.Url.ToString()));
                // Without an HTTP request this falls back to the farm's first site, where
                // SharePoint gives a null context. A new context is also built on every read.
                return new SPContext(new SPSite((Guid)FarmFile.Table("Sites").Rows[0]["Id"]));
            }
        }

        public SPSite Site { get; private set; }

        public SPWeb Web { get; private set; }
    }

    public class SPUser
    {
        public SPUserToken UserToken { get { return new SPUserToken(); } }
    }

    public class SPUserToken
    {
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// The code runs with the caller's identity here, not as the application pool account as in
        /// SharePoint.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public class SPFeature
    {
        internal SPFeature(object parent, Guid definitionId)
        {
            Parent = parent;
            DefinitionId = definitionId;
        }

        public object Parent { get; private set; }

        public Guid DefinitionId { get; private set; }
    }

    public class SPFeatureCollection : IEnumerable<SPFeature>
    {
        private readonly List<SPFeature> _features;

        internal SPFeatureCollection(IEnumerable<SPFeature> features)
        {
            _features = features.ToList();
        }

        public IEnumerator<SPFeature> GetEnumerator()
        {
            return _features.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPFeatureDefinition
    {
        internal SPFeatureDefinition(Guid solutionId)
        {
            SolutionId = solutionId;
        }

        public Guid SolutionId { get; private set; }
    }

    public class SPFeatureReceiverProperties
    {
        internal SPFeatureReceiverProperties(SPFeature feature, SPFeatureDefinition definition)
        {
            Feature = feature;
            Definition = definition;
        }

        public SPFeature Feature { get; private set; }

        public SPFeatureDefinition Definition { get; private set; }
    }

    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);

        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);

        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);

        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }
}
