// Stand-in for SharePoint's configuration and content databases: the farm file.
// One XML file (its path in the environment variable SHAREPOINT_FARM) read into a DataSet
// when first used in a domain and written back where SharePoint would persist.
using System;
using System.Data;
using System.IO;

namespace Microsoft.SharePoint
{
    internal static class FarmFile
    {
        private static DataSet _data;

        private static readonly string[] Schema =
        {
            "Setup:Path",
            "FarmProperties:Key,Value",
            "WebApplications:Id:Guid,Name,IisPath",
            "Sites:Id:Guid,Url,WebApplicationId:Guid,WebId:Guid",
            "SiteFeatures:SiteId:Guid,FeatureId:Guid",
            "Solutions:Id:Guid,Name",
            "SolutionFeatures:SolutionId:Guid,Feature",
            "SolutionDeployments:SolutionId:Guid,WebApplicationId:Guid",
            "LanguagePacks:SolutionId:Guid,LocaleId:UInt32",
            "JobDefinitions:Type,Name,Title,WebApplicationId:Guid,Time:DateTime",
            "WebProperties:WebId:Guid,Key,Value",
            "UserInformation:SiteId:Guid,ID:Int32,Title,Picture,EMail,SipAddress",
            "WebPartGallery:SiteId:Guid,Name",
            "SearchIndex:title,path,author,body,postcategory,contenttype,publisheddate:DateTime,numcomments:Int32",
            "WebParts:Page,ControlId,StorageKey:Guid,Type",
            "WebPartProperties:StorageKey:Guid,Name,Value"
        };

        internal static string FilePath
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? "farm.xml"); }
        }

        internal static DataTable Table(string name)
        {
            if (_data == null)
            {
                DataSet data = new DataSet("Farm");
                foreach (string table in Schema)
                {
                    string[] parts = table.Split(new[] { ':' }, 2);
                    DataTable dataTable = data.Tables.Add(parts[0]);
                    foreach (string column in parts[1].Split(','))
                    {
                        string[] nameAndType = column.Split(':');
                        dataTable.Columns.Add(nameAndType[0], nameAndType.Length > 1 ? Type.GetType("System." + nameAndType[1]) : typeof(string));
                    }
                }
                data.ReadXml(FilePath, XmlReadMode.IgnoreSchema);
                _data = data;
            }
            return _data.Tables[name];
        }

        /// <summary>Rows of a table whose column holds the value.</summary>
        internal static DataRow[] Rows(string table, string column, object value)
        {
            return Table(table).Select(column + " = '" + Convert.ToString(value).Replace("'", "''") + "'");
        }

        /// <summary>A path in the farm file, relative to the file.</summary>
        internal static string Resolve(string relativePath)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(FilePath), relativePath));
        }

        internal static void Save()
        {
            _data.AcceptChanges();
            _data.WriteXml(FilePath);
        }
    }
}
