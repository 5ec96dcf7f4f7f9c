// Stand-in for DevExpress.XtraReports: the report (its layout file and data source), the report
// storage settings and the script permission setting.
using System;
using System.IO;
using DevExpress.DataAccess.ObjectBinding;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : IDisposable
    {
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        /// <summary>The layout file the report was loaded from, if any.</summary>
        public string SourceUrl { get; private set; }

        /// <summary>The report's layout as read from its file.</summary>
        public string Layout { get; private set; }

        /// <summary>The data the report was last built with.</summary>
        public object Data { get; private set; }

        public static XtraReport FromFile(string path, bool loadState)
        {
            return new XtraReport { SourceUrl = path, Layout = File.ReadAllText(path) };
        }

        /// <summary>Gets the report's data; the stand-in lays out no pages.</summary>
        public void CreateDocument(bool buildPagesInBackground = false)
        {
            if (DataSource is ObjectDataSource objectDataSource)
            {
                objectDataSource.Fill();
                Data = objectDataSource.Data;
            }
            else
            {
                Data = DataSource;
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace DevExpress.XtraReports.Configuration
{
    public class StorageOptions
    {
        public string RootDirectory { get; set; }
    }

    public class Settings
    {
        public static Settings Default { get; } = new Settings();

        public StorageOptions StorageOptions { get; } = new StorageOptions();
    }
}

namespace DevExpress.XtraReports.Security
{
    public enum ExecutionMode
    {
        Unrestricted,
        Deny,
    }

    public class ScriptPermissionManager
    {
        public ScriptPermissionManager(ExecutionMode executionMode)
        {
            ExecutionMode = executionMode;
        }

        public static ScriptPermissionManager GlobalInstance { get; set; }

        public ExecutionMode ExecutionMode { get; }
    }
}
