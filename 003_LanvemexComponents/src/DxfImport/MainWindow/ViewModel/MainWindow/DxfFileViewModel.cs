using System;
using System.IO;
using System.Xml.Linq;
using ActiproSoftware.Windows.DocumentManagement;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.DxfImport;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.DxfImport.MainWindow.ViewModel.MainWindow
{
    /// <summary>
    /// Contains all information about one dxf file
    /// </summary>
    public class DxfFileViewModel : BindingBase, ICleanup
    {
        #region Interface

        #region Ctrs

        /// <summary>
        /// Initializes a new instance of the <see cref="DxfFileViewModel"/> class.
        /// </summary>
        /// <param name="path">Path to the dxf file</param>
        /// <param name="patternProjectDataViewModel">Pattern project data context</param>
        public DxfFileViewModel(string path, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Assigned before loading because the working directory for the copy comes from the
            // project data.
            PatternDataProjectViewModel = patternProjectDataViewModel;
            FilePath = path;
            LoadDxfFile();
        }

        #endregion

        #region Properties

        public IPatternProjectDataViewModel PatternDataProjectViewModel { get; }

        /// <summary>
        /// Gets the working directory.
        /// </summary>
        /// <value>The working directory.</value>
        public string WorkingDirectory
        {
            get
            {
                // With no project data this is empty, and the work file name then has no directory
                // part.
                if (PatternDataProjectViewModel != null)
                {
                    return PatternDataProjectViewModel.WorkingDirectory;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the dxf file.
        /// </summary>
        /// <value>The dxf file.</value>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets the file extension.
        /// </summary>
        /// <value>The file extension.</value>
        public string FileExtension { get { return Path.GetExtension(FilePath); } }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get { return Path.GetFileName(FilePath); } }

        /// <summary>
        /// Gets the temporary file name.
        /// </summary>
        /// <value>The temporary file name.</value>
        public string WorkFileName { get; set; }

        private DxfImportViewModel dxfImportViewModel;
        /// <summary>
        /// Gets the dxf import view model.
        /// </summary>
        /// <value>The dxf import view model.</value>
        public DxfImportViewModel DxfImportViewModel
        {
            get
            {
                return dxfImportViewModel;
            }
            set
            {
                if (DxfImportViewModel != value)
                {
                    dxfImportViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is imported.
        /// </summary>
        /// <value><c>true</c> if this instance is imported; otherwise, <c>false</c>.</value>
        public bool ImportSuccess { get; private set; }

        /// <summary>
        /// Gets or sets the copy of the dxf file which is loaded in the eyeshot viewer
        /// </summary>
        public string InternalDxfFile { get; set; }

        #endregion

        #region Methods

        public void Cleanup()
        {
            DxfImportViewModel?.Cleanup();
        }

        /// <summary>
        /// Copies the file to the working directory and loads it as dxf via eyeshot
        /// </summary>
        private void LoadDxfFile()
        {
            // The name depends only on the extension, so each load replaces the previous copy:
            // working directory C:\W\ and a.dxf give C:\W\Temp.dxf. The working directory is
            // expected to end with a separator.
            WorkFileName = WorkingDirectory + "Temp" + FileExtension;
            if (File.Exists(WorkFileName))
                File.Delete(WorkFileName);
            // If the source is missing this throws, so the constructor fails before the file
            // reaches the recent list.
            File.Copy(FilePath, WorkFileName);
            InternalDxfFile = WorkFileName;

            // The original path is recorded, not the working copy.
            this.AddToRecentFiles(new Uri(FilePath));

            DxfImportViewModel = new DxfImportViewModel(PatternDataProjectViewModel, true, WorkFileName);

            // Only reached when copying and creating the import view model did not throw.
            this.ImportSuccess = true;
        }

        /// <summary>
        /// Adds to list of recent files
        /// </summary>
        /// <param name="location">Location of the file</param>
        private void AddToRecentFiles(Uri location)
        {
            XElement xml = this.InterProcessData.GetRecentFileListDxfImportV2();
            RecentDocumentManager documentManager = new RecentDocumentManager();
            // A missing stored list, or one that fails to parse, is ignored and a fresh list is
            // started.
            if (xml != null && XmlHelper.TryParseXElement(xml.ToString(), out _))
            {
                documentManager.Deserialize(xml.ToString());
            }
            IDocumentReference recentDoc = documentManager.NotifyDocumentOpened(location);
            recentDoc.Tag = "File";

            // The whole list is written back after every open.
            this.InterProcessData.SetRecentFileListDxfImportV2(XElement.Parse(documentManager.Serialize()));
        }

        #endregion

        #endregion
    }
}
