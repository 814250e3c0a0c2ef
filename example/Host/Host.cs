// Stand-in for SharePoint's own part: the web front end that serves the web application's pages
// in-process through ASP.NET, and the admin commands that activate features and run timer jobs.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

/// <summary>
/// Runs one web request or admin command given on the command line and reports the outcome through
/// its exit code: 0 on success, 1 when any step throws, 2 for an unknown command. For get and post,
/// Main looks up the IIS folder of the web application that owns the URL and starts an ASP.NET host
/// rooted there. It then calls ProcessRequest on that host, which feeds a Request through
/// HttpRuntime and waits for it to end before the body is printed. Feature changes read
/// feature.xml, call the declared receiver and then record the change in FarmFile. Job runs load
/// each due definition from FarmFile, execute it and delete it.
/// </summary>
public class Host : MarshalByRefObject
{
    private const string Usage = "Host get <url> | post <url> <form data> | activatefeature <feature folder> <site url> | deactivatefeature <feature folder> <site url> | execadmsvcjobs";

    public static int Main(string[] args)
    {
        try
        {
            // No arguments give the empty string and so the usage error with exit code 2. A known
            // command with too few arguments throws on the index, and the catch turns that into
            // exit code 1.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "get":
                case "post":
                    // Only the Default zone's folder is used, and it becomes the physical root of
                    // the hosted application, so page paths resolve against it.
                    string iisFolder = new SPSite(args[1]).WebApplication.IisSettings[SPUrlZone.Default].Path.FullName;
                    // The host object lives in the new application domain and is reached through a
                    // proxy, which is why Host derives from MarshalByRefObject.
                    Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", iisFolder);
                    // A null form body makes Request answer GET; post passes args[2] as the body.
                    Console.Write(host.ProcessRequest(args[1], args[0] == "post" ? args[2] : null));
                    return 0;
                case "activatefeature":
                case "deactivatefeature":
                    ChangeFeature(args[1], args[2], args[0] == "activatefeature");
                    return 0;
                case "execadmsvcjobs":
                    RunJobs();
                    return 0;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }
        catch (Exception exception)
        {
            // Only the message is printed, without the stack trace.
            Console.Error.WriteLine(exception.Message);
            return 1;
        }
    }

    /// <summary>Serves one request in this hosted domain and gives the response body.</summary>
    public string ProcessRequest(string url, string formData)
    {
        Uri uri = new Uri(url);
        StringWriter output = new StringWriter();
        Request request = new Request(uri, output, formData);
        // The runtime may finish the request after this call returns, so the output is read only
        // once EndOfRequest has set Done.
        HttpRuntime.ProcessRequest(request);
        request.Done.WaitOne();
        return output.ToString();
    }

    /// <summary>Marks the feature (de)activated on the site and calls its receiver, as SharePoint does.</summary>
    private static void ChangeFeature(string folder, string siteUrl, bool activate)
    {
        // The feature folder name selects <setup path>\template\features\<folder>\feature.xml.
        XElement feature = XElement.Load(Path.Combine(SPUtility.GetGenericSetupPath(@"template\features"), folder, "feature.xml"));
        Guid featureId = new Guid((string)feature.Attribute("Id"));
        SPSite site = new SPSite(siteUrl);
        // A feature that no solution lists gets a definition whose solution id is Guid.Empty.
        DataRow solution = FarmFile.Rows("SolutionFeatures", "Feature", folder).FirstOrDefault();
        SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties(new SPFeature(site, featureId),
            new SPFeatureDefinition(solution == null ? Guid.Empty : (Guid)solution["SolutionId"]));
        // The receiver type is looked up as "<ReceiverClass>, <ReceiverAssembly>", which throws if
        // it cannot be loaded, and it needs a parameterless constructor.
        SPFeatureReceiver receiver = (SPFeatureReceiver)Activator.CreateInstance(
            Type.GetType((string)feature.Attribute("ReceiverClass") + ", " + (string)feature.Attribute("ReceiverAssembly"), true));

        // The receiver runs before the SiteFeatures rows change, so if it throws, the exception
        // reaches Main and nothing is saved.
        if (activate)
        {
            receiver.FeatureActivated(properties);
            FarmFile.Table("SiteFeatures").Rows.Add(site.ID, featureId);
        }
        else
        {
            receiver.FeatureDeactivating(properties);
            foreach (DataRow row in FarmFile.Rows("SiteFeatures", "SiteId", site.ID).Where(row => (Guid)row["FeatureId"] == featureId))
                row.Delete();
        }
        FarmFile.Save();
        Console.WriteLine("Feature " + folder + (activate ? " activated on " : " deactivated on ") + site.Url);
    }

    /// <summary>Runs the timer jobs that are due, then drops them: all of them are one-time jobs.</summary>
    private static void RunJobs()
    {
        // Select() gives an array, so the loop is not disturbed when job.Delete removes rows from
        // the same table. A job is due when its Time is now or earlier.
        foreach (DataRow row in FarmFile.Table("JobDefinitions").Select().Where(row => (DateTime)row["Time"] <= DateTime.Now))
        {
            SPJobDefinition job = SPJobDefinition.Load(row);
            // Delete follows Execute, so a job that throws stays stored, and the jobs after it do
            // not run in this call.
            job.Execute(Guid.Empty);
            job.Delete();
            Console.WriteLine("Ran timer job " + job.Name + " on " + job.WebApplication.DisplayName);
        }
    }

    /// <summary>A GET, or with form data a POST, whose end can be waited for.</summary>
    private class Request : SimpleWorkerRequest
    {
        private readonly Uri _uri;
        private readonly byte[] _body;

        /// <summary>
        /// The base gets the path without its leading slash and the query without its '?', so
        /// "/sites/a/page.aspx?x=1" gives "sites/a/page.aspx" and "x=1".
        /// </summary>
        public Request(Uri uri, TextWriter output, string formData) : base(uri.AbsolutePath.TrimStart('/'), uri.Query.TrimStart('?'), output)
        {
            _uri = uri;
            // An empty form string still yields a zero-length body, so the request stays a POST.
            _body = formData == null ? null : Encoding.UTF8.GetBytes(formData);
        }

        public ManualResetEvent Done = new ManualResetEvent(false);

        public override string GetHttpVerbName()
        {
            return _body == null ? "GET" : "POST";
        }

        public override string GetUriPath()
        {
            return _uri.AbsolutePath;
        }

        public override string GetFilePath()
        {
            return _uri.AbsolutePath;
        }

        /// <summary>
        /// With no path info, the whole absolute path is taken as the file path.
        /// </summary>
        public override string GetPathInfo()
        {
            return string.Empty;
        }

        public override string GetFilePathTranslated()
        {
            // The leading slash is trimmed because Path.Combine would otherwise drop the
            // application root and return the rooted path as it stands.
            return Path.Combine(HttpRuntime.AppDomainAppPath, _uri.AbsolutePath.TrimStart('/'));
        }

        public override string GetServerName()
        {
            return _uri.Host;
        }

        public override string GetKnownRequestHeader(int index)
        {
            // Authority includes a non-default port, so the Host header matches the requested URL.
            if (index == HeaderHost)
                return _uri.Authority;
            // The form content type lets ASP.NET parse the body into Request.Form.
            if (_body != null && index == HeaderContentType)
                return "application/x-www-form-urlencoded";
            // The length counts UTF-8 bytes, not characters: "a=é" is 3 characters but 4 bytes.
            if (_body != null && index == HeaderContentLength)
                return _body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return _body;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            // The whole body is handed over by GetPreloadedEntityBody, so ASP.NET has nothing more
            // to read.
            return true;
        }

        public override void EndOfRequest()
        {
            // Done is set only after the base has ended the request, so the waiting ProcessRequest
            // reads the output last.
            base.EndOfRequest();
            Done.Set();
        }
    }
}
