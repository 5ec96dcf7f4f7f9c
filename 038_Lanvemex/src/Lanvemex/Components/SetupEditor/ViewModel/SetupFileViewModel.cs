#nullable enable
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.SetupEditor.SetupProject;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.ViewModel
{
    /// <summary>
    /// The setup file open in the setup editor's main window (declared nowhere; written from the
    /// main window view model's calls): the setup read from a setup file (.setx, the setup element
    /// as XML) or from the .setx entry of a zip archive, saved back as a setup file or, for a file
    /// read from a zip archive, into the archive with its other entries kept.
    /// </summary>
    public class SetupFileViewModel : ViewModelBase
    {
        /// <summary>
        /// The root element as read, without its sections: its attributes (the machine the setup is
        /// for) are written back with the saved sections.
        /// </summary>
        private readonly XElement? root;

        public SetupFileViewModel(string fileName)
        {
            FileName = fileName;
            SupportZipFormat = string.Equals(Path.GetExtension(fileName), ".zip", StringComparison.OrdinalIgnoreCase);

            try
            {
                XElement? setupElement = SupportZipFormat ? ReadZipSetup(fileName) : XDocument.Load(fileName).Root;
                if (setupElement != null)
                {
                    root = new XElement(setupElement.Name, setupElement.Attributes());
                    LoadSuccess = SetupProjectData.Load(setupElement);
                }
            }
            catch (Exception e) when (e is IOException or XmlException or InvalidDataException or UnauthorizedAccessException)
            {
                LoadSuccess = false;
            }
        }

        public string FileName { get; }

        public SetupProjectData SetupProjectData { get; } = new SetupProjectData();

        public bool LoadSuccess { get; }

        /// <summary>
        /// Only a setup read from a zip archive can be saved as one: the archive's other entries
        /// (the measuring wheel files) are taken over from it.
        /// </summary>
        public bool SupportZipFormat { get; }

        /// <summary>
        /// Writes the setup to the file; a ".zip" target gets the archive read at load with its
        /// setup entry replaced. Afterwards the setup counts as unchanged.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            var document = SetupProjectData.SaveAll(new XElement(root ?? new XElement("Setup")));

            if (SupportZipFormat && string.Equals(Path.GetExtension(fileName), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.Equals(Path.GetFullPath(fileName), Path.GetFullPath(FileName), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(FileName, fileName, true);
                }

                using ZipArchive archive = ZipFile.Open(fileName, ZipArchiveMode.Update);
                var setupEntry = archive.Entries.FirstOrDefault(IsSetupEntry);
                string entryName = setupEntry?.FullName ?? Path.GetFileNameWithoutExtension(fileName) + ".setx";
                setupEntry?.Delete();
                using Stream stream = archive.CreateEntry(entryName).Open();
                document.Save(stream);
            }
            else
            {
                document.Save(fileName);
            }

            SetupProjectData.SetSaved();
        }

        private static XElement? ReadZipSetup(string fileName)
        {
            using ZipArchive archive = ZipFile.OpenRead(fileName);
            var setupEntry = archive.Entries.FirstOrDefault(IsSetupEntry);
            if (setupEntry == null)
            {
                return null;
            }

            using Stream stream = setupEntry.Open();
            return XDocument.Load(stream).Root;
        }

        private static bool IsSetupEntry(ZipArchiveEntry entry)
            => string.Equals(Path.GetExtension(entry.Name), ".setx", StringComparison.OrdinalIgnoreCase);
    }
}
