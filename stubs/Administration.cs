// Stand-in for SharePoint's farm administration (Microsoft.SharePoint.Administration):
// the farm, its web applications, solutions and timer job definitions, kept in the farm file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        private static SPFarm _local;

        private SPFarm()
        {
            Properties = new Hashtable();
            foreach (DataRow row in FarmFile.Table("FarmProperties").Rows)
                Properties[row["Key"]] = row["Value"];
        }

        public static SPFarm Local { get { return _local ?? (_local = new SPFarm()); } }

        public Hashtable Properties { get; private set; }

        public SPSolutionCollection Solutions { get { return new SPSolutionCollection(); } }

        public void Update()
        {
            DataTable table = FarmFile.Table("FarmProperties");
            table.Clear();
            foreach (DictionaryEntry entry in Properties)
                table.Rows.Add(entry.Key, Convert.ToString(entry.Value));
            FarmFile.Save();
        }
    }

    public class SPSolutionCollection
    {
        internal SPSolutionCollection()
        {
        }

        public SPSolution this[Guid id]
        {
            get { return FarmFile.Rows("Solutions", "Id", id).Any() ? new SPSolution(id) : null; }
        }
    }

    public class SPSolution
    {
        private readonly Guid _id;

        internal SPSolution(Guid id)
        {
            _id = id;
        }

        public Collection<SPWebApplication> DeployedWebApplications
        {
            get
            {
                return new Collection<SPWebApplication>(FarmFile.Rows("SolutionDeployments", "SolutionId", _id)
                    .Select(row => SPWebApplication.Load(row["WebApplicationId"])).ToList());
            }
        }

        public Collection<SPSolutionLanguagePack> LanguagePacks
        {
            get
            {
                return new Collection<SPSolutionLanguagePack>(FarmFile.Rows("LanguagePacks", "SolutionId", _id)
                    .Select(row => new SPSolutionLanguagePack((uint)row["LocaleId"])).ToList());
            }
        }
    }

    public class SPSolutionLanguagePack
    {
        internal SPSolutionLanguagePack(uint localeId)
        {
            LocaleId = localeId;
        }

        public uint LocaleId { get; private set; }
    }

    /// <summary>A web application; two read from the same row are equal.</summary>
    public class SPWebApplication
    {
        private readonly DataRow _row;

        internal SPWebApplication(DataRow row)
        {
            _row = row;
        }

        /// <summary>The web application stored with that id.</summary>
        internal static SPWebApplication Load(object id)
        {
            return new SPWebApplication(FarmFile.Rows("WebApplications", "Id", id).First());
        }

        internal Guid Id { get { return (Guid)_row["Id"]; } }

        public string DisplayName { get { return (string)_row["Name"]; } }

        public SPFarm Farm { get { return SPFarm.Local; } }

        public Dictionary<SPUrlZone, SPIisSettings> IisSettings
        {
            get
            {
                return new Dictionary<SPUrlZone, SPIisSettings>
                {
                    { SPUrlZone.Default, new SPIisSettings(new DirectoryInfo(FarmFile.Resolve((string)_row["IisPath"]))) }
                };
            }
        }

        public List<SPJobDefinition> JobDefinitions
        {
            get { return FarmFile.Rows("JobDefinitions", "WebApplicationId", Id).Select(SPJobDefinition.Load).ToList(); }
        }

        public override bool Equals(object obj)
        {
            SPWebApplication other = obj as SPWebApplication;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// Only Default exists in this stub; SharePoint's SPUrlZone also has Intranet, Internet, Custom
    /// and Extranet.
    /// </summary>
    public enum SPUrlZone
    {
        Default
    }

    public class SPIisSettings
    {
        internal SPIisSettings(DirectoryInfo path)
        {
            Path = path;
        }

        public DirectoryInfo Path { get; private set; }
    }

    public class SPService
    {
    }

    public class SPServer
    {
    }

    public enum SPJobLockType
    {
        None
    }

    public abstract class SPSchedule
    {
    }

    public class SPOneTimeSchedule : SPSchedule
    {
        public SPOneTimeSchedule()
        {
        }

        public SPOneTimeSchedule(DateTime time)
        {
            Time = time;
        }

        public DateTime Time { get; set; }
    }

    /// <summary>A timer job definition, stored by name and web application.</summary>
    public class SPJobDefinition
    {
        public SPJobDefinition()
        {
        }

        /// <summary>
        /// This stub drops the service, server and lock type, while SharePoint's job definition
        /// keeps them as properties.
        /// </summary>
        public SPJobDefinition(string name, SPService service, SPServer server, SPJobLockType lockType)
        {
            Name = name;
        }

        /// <summary>
        /// The server and lock type are dropped here, unlike in SharePoint.
        /// </summary>
        public SPJobDefinition(string name, SPWebApplication webApplication, SPServer server, SPJobLockType lockType)
        {
            Name = name;
            WebApplication = webApplication;
        }

        public string Name { get; private set; }

        public string Title { get; set; }

        public SPSchedule Schedule { get; set; }

        public SPWebApplication WebApplication { get; private set; }

        /// <summary>An instance of the stored job's type, made with its parameterless constructor.</summary>
        internal static SPJobDefinition Load(DataRow row)
        {
            SPJobDefinition job = (SPJobDefinition)Activator.CreateInstance(Type.GetType((string)row["Type"], true));
            job.Name = (string)row["Name"];
            job.Title = row["Title"] as string;
            job.WebApplication = SPWebApplication.Load(row["WebApplicationId"]);
            job.Schedule = new SPOneTimeSchedule((DateTime)row["Time"]);
            return job;
        }

        public void Update()
        {
            Remove();
            SPOneTimeSchedule schedule = Schedule as SPOneTimeSchedule;
            // Only a one-time schedule's time is stored, and any other schedule is saved as due
            // now. SharePoint keeps recurring schedules, but this stub stores no recurrence.
            FarmFile.Table("JobDefinitions").Rows.Add(GetType().AssemblyQualifiedName, Name, Title, WebApplication.Id, schedule == null ? DateTime.Now : schedule.Time);
            FarmFile.Save();
        }

        public void Delete()
        {
            Remove();
            FarmFile.Save();
        }

        private void Remove()
        {
            foreach (DataRow row in FarmFile.Rows("JobDefinitions", "WebApplicationId", WebApplication.Id).Where(row => (string)row["Name"] == Name))
                row.Delete();
        }

        public virtual void Execute(Guid targetInstanceId)
        {
        }
    }
}
