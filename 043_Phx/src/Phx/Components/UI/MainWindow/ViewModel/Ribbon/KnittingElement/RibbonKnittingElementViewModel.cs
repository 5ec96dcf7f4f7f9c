/*
 * Ribbon view model for the knitting element editor window: it exposes a shape-check command,
 * eleven test commands, a properties view model built on first use, and overrides of Save and Save
 * As. Save As always shows a file dialog with a storage-schema picker. Save either writes back to
 * the repository the module was loaded from, or writes to a file, showing the same kind of dialog
 * when there is no usable path yet. Both save paths share state with the rest of the application
 * through InterProcessData, which remembers the last directory, and
 * MainWindowService.FileLockMutex, a named mutex that marks the open file as taken. On each save
 * the element is checked first, and for firmware elements a sidecar XML file is written next to
 * the saved file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

using JetBrains.Annotations;

using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;

using Phx.Components.Business;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Service;
using Phx.Components.Technic;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingElement;
using Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.KnittingElement
{
	/// <summary>
	/// Der ViewModel-Typ für das Kernelement-Ribbon.
	/// </summary>
    public class RibbonKnittingElementViewModel : RibbonViewModelBase
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="RibbonKnittingElementViewModel"/> Klasse.
        /// </summary>
        /// <param name="parentViewModel">Das ViewModel der übergeordneten Anwendung.</param>
		/// <param name="moduleLocalViewModel">Das ViewModel der Musterbaustein.</param>
		public RibbonKnittingElementViewModel([NotNull] MainWindowKnittingElementViewModel parentViewModel, [NotNull] IModuleLocalViewModel moduleLocalViewModel) : base(parentViewModel)
        {
            // Save, Save As and the properties view model all work on this module; the check
            // command reads its module from the parent's collection instead.
            this.ModuleLocalViewModel = moduleLocalViewModel;

            // The ribbon button gets its label, tooltip and 16/32 pixel images through translation
            // and image keys. Clicking it runs OnKeCheckCommandExecute.
            this.KeCheckCommand = new ActionRibbonCommand(this.OnKeCheckCommandExecute)
            {
                LabelTranslationKey = "KeCheckShapeRibbonCommand",
                ScreenTipDescriptionTranslationKey = "KeCheckShapeRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "KeCheckShapeRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "KnittingElementCheck16",
                ImageSourceLargeKey = "KnittingElementCheck32"
            };

            // Each test command is bound to the handler with the same number. The properties have
            // public setters, so a bound command can be swapped after construction.
            this.TestMethodKnittingElement1Command = new ActionCommand(this.OnTestMethodKnittingElement1CommandExecute);
            this.TestMethodKnittingElement2Command = new ActionCommand(this.OnTestMethodKnittingElement2CommandExecute);
            this.TestMethodKnittingElement3Command = new ActionCommand(this.OnTestMethodKnittingElement3CommandExecute);
            this.TestMethodKnittingElement4Command = new ActionCommand(this.OnTestMethodKnittingElement4CommandExecute);
            this.TestMethodKnittingElement5Command = new ActionCommand(this.OnTestMethodKnittingElement5CommandExecute);
            this.TestMethodKnittingElement6Command = new ActionCommand(this.OnTestMethodKnittingElement6CommandExecute);
            this.TestMethodKnittingElement7Command = new ActionCommand(this.OnTestMethodKnittingElement7CommandExecute);
            this.TestMethodKnittingElement8Command = new ActionCommand(this.OnTestMethodKnittingElement8CommandExecute);
            this.TestMethodKnittingElement9Command = new ActionCommand(this.OnTestMethodKnittingElement9CommandExecute);
            this.TestMethodKnittingElement10Command = new ActionCommand(this.OnTestMethodKnittingElement10CommandExecute);
            this.TestMethodKnittingElement11Command = new ActionCommand(this.OnTestMethodKnittingElement11CommandExecute);
        }

        /// <summary>
        /// Das Element-Befehlsobjekt für die Überprüfung der Formelemente.
        /// </summary>
        [NotNull]
        public ActionRibbonCommand KeCheckCommand { get; }

		/// <summary>
		/// Gibt den Strikmusterbausteins zurück.
		/// </summary>
		public IModuleLocalViewModel ModuleLocalViewModel { get; }

		/// <summary>
		/// Backing field for the properties view model. It stays null until the property getter
		/// runs for the first time.
		/// </summary>
		private KnittingElementPropertiesViewModel knittingElementPropertiesViewModel;

		/// <summary>
		/// Gibt den ViewModel-Typ für die Anzeige der Kernelement-Eigenschaften zurück.
		/// </summary>
		/// <value>Der ViewModel-Typ</value>
		[NotNull]
		public KnittingElementPropertiesViewModel KnittingElementPropertiesViewModel
		{
			get
			{
				// The view model is built once, on first access, from the current ModuleData with
				// null as the second argument. Every later get returns that same instance, even if
				// ModuleData is replaced afterwards.
				if (knittingElementPropertiesViewModel == null)
				{
					knittingElementPropertiesViewModel = new KnittingElementPropertiesViewModel(ModuleLocalViewModel.ModuleData, null);
				}

				return knittingElementPropertiesViewModel;
			}
		}

        /// <summary>
        /// Der Testbefehl 1.
        /// </summary>
        public ActionCommand TestMethodKnittingElement1Command { get; set; }

        /// <summary>
        /// Der Testbefehl 2.
        /// </summary>
        public ActionCommand TestMethodKnittingElement2Command { get; set; }

        /// <summary>
        /// Der Testbefehl 3.
        /// </summary>
        public ActionCommand TestMethodKnittingElement3Command { get; set; }

        /// <summary>
        /// Der Testbefehl 4.
        /// </summary>
        public ActionCommand TestMethodKnittingElement4Command { get; set; }

        /// <summary>
        /// Der Testbefehl 5.
        /// </summary>
        public ActionCommand TestMethodKnittingElement5Command { get; set; }

        /// <summary>
        /// Der Testbefehl 6.
        /// </summary>
        public ActionCommand TestMethodKnittingElement6Command { get; set; }

        /// <summary>
        /// Der Testbefehl 7.
        /// </summary>
        public ActionCommand TestMethodKnittingElement7Command { get; set; }

        /// <summary>
        /// Der Testbefehl 8.
        /// </summary>
        public ActionCommand TestMethodKnittingElement8Command { get; set; }

        /// <summary>
        /// Der Testbefehl 9.
        /// </summary>
        public ActionCommand TestMethodKnittingElement9Command { get; set; }

        /// <summary>
        /// Der Testbefehl 10.
        /// </summary>
        public ActionCommand TestMethodKnittingElement10Command { get; set; }

        /// <summary>
        /// Der Testbefehl 11.
        /// </summary>
        public ActionCommand TestMethodKnittingElement11Command { get; set; }

        /// <inheritdoc/>
        protected override void OnSaveAsCommandExecute()
        {
            // Save As works on the module of ModuleLocalViewModel. Its PatternProject supplies the
            // schema filter and the schema version the project was loaded with.
            var tpD = this.ModuleLocalViewModel.ModuleData;
            var tcProjData = tpD.PatternProject;

            var tdlgSaveAs = new CommonSaveFileDialog { DefaultFileName = tpD.MetaData.Name };
            // The only filter offered is *.smf with a translated label. DefaultExtension lets the
            // dialog add ".smf" itself.
            tdlgSaveAs.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowKnittingElementTextKnittingElement"].ToString(), "*.smf"));
            tdlgSaveAs.DefaultExtension = ".smf";
            // A known path reopens the dialog in that file's folder under its base name, for
            // example "C:\Work\Sock.smf" gives "Sock" in "C:\Work". Otherwise the dialog uses the
            // module name and the last directory stored in InterProcessData.
            if (!string.IsNullOrEmpty(tpD.MetaData.FilePath))
            {
                // Der Musterbaustein aus einer Datei geladen bzw. zuletzt gespeichert.
                tdlgSaveAs.DefaultFileName = Path.GetFileNameWithoutExtension(tpD.MetaData.FilePath);
                tdlgSaveAs.DefaultDirectory = Path.GetDirectoryName(tpD.MetaData.FilePath);
                tdlgSaveAs.InitialDirectory = tdlgSaveAs.DefaultDirectory;
            }
            else
            {
                // Der Musterbaustein wurde neu erstellt bzw. aus einer Datenbank geladen.
                tdlgSaveAs.DefaultFileName = tpD.MetaData.Name;
                tdlgSaveAs.DefaultDirectory = this.InterProcessData.GetLastDirectory();
                tdlgSaveAs.InitialDirectory = tdlgSaveAs.DefaultDirectory;
            }

            // The user's knitting element folder is pinned at the top of the dialog's places list,
            // but only when it exists on disk.
            if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
            {
                // Verzeichnis explizit hinzufügen, weil es u.U. in der Assembly nicht als Directory existiert.
                ShellContainer shellContainer = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                tdlgSaveAs.AddPlace(shellContainer, FileDialogAddPlaceLocation.Top);
            }

            // liste an Schemata holen und nach Version sortieren (neuste zuerst)
            var tSchemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();
            // The schemas are sorted newest first (OrderBy followed by Reverse), and the project
            // then filters them down to those it can save. The combo box below is filled in this
            // same order, so the selected index maps straight back into tSchemasToChoose.
            var tSchemasToChoose = tcProjData.FilterSupportedSchemasToSave(tSchemas);

            // The group box and combo box are custom controls added to the dialog, with the ids
            // "grp" and "cb1".
            CommonFileDialogGroupBox box = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            CommonFileDialogComboBox cb = new CommonFileDialogComboBox("cb1");
            foreach (var tSchema in tSchemasToChoose)
            {
                // Each item shows the schema version, plus its title in brackets when it has one.
                // For example, version "3.0" with title "Beta" gives "3.0 (Beta)".
                cb.Items.Add(string.IsNullOrEmpty(tSchema.SchemaTitle) ? new CommonFileDialogComboBoxItem(tSchema.SchemaVersion) : new CommonFileDialogComboBoxItem(tSchema.SchemaVersion + " (" + tSchema.SchemaTitle + ")"));
            }

            // Index 0 is the newest supported schema, so that schema is preselected.
            cb.SelectedIndex = 0;
            box.Items.Add(cb);
            tdlgSaveAs.Controls.Add(box);

            // Dialog anzeigen
            if (tdlgSaveAs.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Das gewählte Schema merken
            var tChosenSchema = tSchemasToChoose[cb.SelectedIndex];

            // Evtl. Nachfrage, falls in ältere Version gespeichert wird
            double tThisVersion = double.Parse(tChosenSchema.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            // Both versions are parsed with the invariant culture, so "." is the decimal separator
            // whatever the user's locale. Only a leading sign and a decimal point are accepted.
            // For example, choosing "2.1" for a project loaded as "3.0" gives 2.1 < 3.0, and the
            // downgrade warning is shown.
            var tProjectVersion = double.Parse(tcProjData.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            if (tThisVersion < tProjectVersion)
            {
                var tMessage = Translation["IO_MsgBox_SaveAsOldSchema"].ToString();
                var tCaption = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

                // Cancelling the warning leaves the module and its metadata untouched, because
                // nothing has been changed up to this point.
                if (PhxMessageBox.Show(tMessage, tCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // Any "*." left from the filter pattern is removed. ".smf" is added only when the name
            // equals its own extension-less form, which means it has neither a directory part nor
            // an extension; for example "Sock" becomes "Sock.smf".
            var snd = tdlgSaveAs.FileName.Replace("*.", string.Empty);
            if (snd == Path.GetFileNameWithoutExtension(snd))
            {
                snd += ".smf";
            }

            // The comparison is ordinal on lowercased strings, so it ignores case. Saving to the
            // module's own current path skips the in-use check.
            if (string.CompareOrdinal(tpD.MetaData.FilePath.ToLower(), snd.ToLower()) != 0)
            {
                // Prüft, ob die Datei vorhanden und somit evtl. von einer anderen Instanz geöffnet ist.
                using (new Mutex(true, snd.Replace("\\", "_").ToLower(), out var tMutexCreated))
                {
                    if (!tMutexCreated)
                    {
                        var tMessage = Translation["IO_MsgBox_FilenameInUse"].ToString();
                        var tTitle = Translation["Error"].ToString();
                        PhxMessageBox.Show(tMessage, tTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }

            // A path with no directory part, where GetDirectoryName returns null, is stored as an
            // empty string.
            this.InterProcessData.SetLastDirectory(Path.GetDirectoryName(snd) ?? string.Empty);

            // The name and path are updated before the check and the save, so the saved file
            // already carries the new name and path. A later failed save does not undo them.
            tpD.MetaData.Name = Path.GetFileNameWithoutExtension(snd);
            tpD.MetaData.FilePath = snd;

            // Überprüfung durchführen
            var ltKeCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
            // The element check runs on the module before its identity changes and before it is
            // written.
            ltKeCheck.Module = tpD;
            ltKeCheck.Check(true);

            // Save As calls ChangeIdentity every time, also for firmware elements, and does it
            // before SaveFile. The Id written into the firmware XML below is therefore the one set
            // after this change.
            tpD.ChangeIdentity();

            // The wait cursor stays until the Arrow cursor is set at the end of the method,
            // whichever way the save ends.
            Mouse.SetCursor(Cursors.Wait);

            // SaveFile receives the schema chosen in the dialog. A false return only shows an
            // error, and the recent-file list and the lock stay as they were.
            if (!tpD.SaveFile(snd, tChosenSchema))
            {
                var tMessage = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var tTitle = Translation["Error"].ToString();
                PhxMessageBox.Show(tMessage, tTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The saved path is added to the recent-files list as a file Uri.
                RecentFileService.Add(new Uri(snd));

                // The lock on the previously open file is released and disposed before the new
                // lock is taken.
                if (MainWindowService.FileLockMutex.Mutex != null)
                {
                    MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                    MainWindowService.FileLockMutex.Mutex.Dispose();
                }

                // The new lock is a named mutex, created as owned and built from the saved path in
                // the same way as the probe mutex above. It is stored together with its name in
                // FileLockMutex, and the createdNew flag is discarded.
                MainWindowService.FileLockMutex = (snd.Replace("\\", "_").ToLower(), new Mutex(true, snd.Replace("\\", "_").ToLower(), out var _));

                // Firmware elements also get a sidecar XML next to the saved file. For example,
                // "C:\Work\Sock.smf" gives "C:\Work\Sock.xml" with both name attributes set to
                // "Sock".
                if (tpD.MetaData.IsFirmware)
                {
                    var languageStrings = Path.GetFileNameWithoutExtension(snd);
                    WriteKnittingElementInfo(Path.GetDirectoryName(snd) + "\\" + languageStrings + ".xml", tpD.Id, languageStrings);
                }
            }

            Mouse.SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// The file is written only when the name ends in ".xml", checked on the lowercased string,
        /// and no file exists there yet. An existing file is never overwritten. The method returns
        /// true only when it wrote the file, and the callers shown here ignore that value.
        /// </summary>
        internal static bool WriteKnittingElementInfo([NotNull] string fullQualifiedFileName, Guid id, string languageStrings)
        {
            if (fullQualifiedFileName.ToLower().EndsWith(".xml") && !File.Exists(fullQualifiedFileName))
            {
                // The root element Module holds the Guid in its default hyphenated form, and the
                // same language string for both the German and the English name.
                var xml = new XElement
                (
                    "Module",
                    new XAttribute("Guid", id.ToString()),
                    new XAttribute("NameDeutsch", languageStrings),
                    new XAttribute("NameEnglish", languageStrings)
                );

                // DisableFormatting writes the element without indentation or line breaks.
                xml.Save(fullQualifiedFileName, SaveOptions.DisableFormatting);

                return true;
            }

            return false;
        }

        private void OnKeCheckCommandExecute()
        {
            // The command checks the first module in the parent's module collection, not
            // ModuleLocalViewModel. If the collection is empty, nothing happens.
            var moduleLocalViewModel = this.ParentViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.FirstOrDefault();
            if (moduleLocalViewModel != null)
            {
                var ltKeCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
                ltKeCheck.Module = moduleLocalViewModel.ModuleData;
                ltKeCheck.Check(true);
            }
        }

        /// <inheritdoc/>
        protected override void OnSaveCommandExecute()
        {
            // tSaved records whether any write succeeded. It is set only in the OK branches below,
            // and every early return skips the final reset of the modified flag.
            var tpD = this.ModuleLocalViewModel.ModuleData;
            var tcProjData = tpD.PatternProject;

            ResourceString tResourceString;
            var tSaved = false;

            // Modules loaded from a repository are saved back into it. All other modules go to a
            // .smf file.
            if (((MainWindowKnittingElementViewModel)this.ParentViewModel).IsLoadedFromRepository)
            {
                // Überprüfung durchführen
                var ltKeCheck1 = DependencyInjectionFactory.GetInstance<IKECheck>();
                ltKeCheck1.Module = tpD;
                ltKeCheck1.Check(true);

                // The repository entry is looked up by the module Id. If there is none, an error
                // is shown and the method returns before Variant is incremented.
                var repository = this.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(tpD.Id) as IRepositoryModule;
                if (repository == null)
                {
                    tResourceString = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                    PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Variante geht eins hoch!
                tpD.MetaData.Variant++;

                // Variant has already gone up by one at this point, for example from 4 to 5,
                // whatever the outcome below. Firmware elements and read-only entries are not
                // overwritten: they are stored as a new copy under a new identity, with the
                // translated copy suffix (formatted with DateTime.Now) added to the name and the
                // file path cleared.
                if (tpD.MetaData.IsFirmware || repository.IsReadOnly)
                {
                    tpD.ChangeIdentity();
                    tpD.MetaData.Name = tpD.MetaData.Name + string.Format(this.Translation["MainWindow_KeCopy_Name"].ToString(), DateTime.Now);
                    tpD.MetaData.FilePath = string.Empty;

                    // The copy is inserted at index Items.Count, which is the end of the
                    // directory; with three items it goes to position 3.
                    var tAddResult = repository.Directory.AddModule(tpD, (uint)repository.Directory.Items.Count, out IRepositoryModule _);

                    switch (tAddResult)
                    {
                        case RepositoryProviderResult.OK:
                            tSaved = true;
                            // On success an informational message tells the user that a copy was
                            // saved. Its caption comes from the "Warning" key.
                            tResourceString = TranslationManager.Translation["MainWindow_SaveDbCopyWarning_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                        case RepositoryProviderResult.AccessDenied:
                            tResourceString = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case RepositoryProviderResult.Offline_OutOfSync:
                            tResourceString = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        default:
                            tResourceString = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                    }
                }
                else
                {
                    // Before the entry is overwritten in place, a fresh 64×64 thumbnail is
                    // rendered from the state data and stored as bytes in the metadata.
                    tpD.MetaData.Thumbnail.ThumbnailData = tpD.StateData.CreateThumbnail(new Dimension<int>(64, 64)).ToByteArray();

                    var tDbResult = repository.SetModuleData(tpD);
                    switch (tDbResult)
                    {
                        case RepositoryProviderResult.OK:
                            tSaved = true;
                            break;
                        case RepositoryProviderResult.AccessDenied:
                            tResourceString = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case RepositoryProviderResult.Offline_OutOfSync:
                            tResourceString = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        default:
                            tResourceString = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                            PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                    }
                }
            }
            else
            {
                IStorageSchema tChosenSchema;
                string tFileName;

                // A dialog is shown when the module has no path or the file at that path no longer
                // exists. Unlike Save As, it offers every possible schema without the project's
                // filter, shows no downgrade warning, and sets only InitialDirectory.
                if (string.IsNullOrEmpty(tpD.MetaData.FilePath) || File.Exists(tpD.MetaData.FilePath) == false)
                {
                    var tSaveAsDialog = new CommonSaveFileDialog { DefaultFileName = tpD.MetaData.Name };
                    tSaveAsDialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowKnittingElementTextKnittingElement"].ToString(), "*.smf"));
                    tSaveAsDialog.DefaultExtension = ".smf";
                    tSaveAsDialog.InitialDirectory = this.InterProcessData.GetLastDirectory();

                    if (Directory.Exists(ApplicationSettings.Directories.MyKnittingElementsDirectory))
                    {
                        // Verzeichnis explizit hinzufügen, weil es u.U. in der Assembly nicht als Directory existiert.
                        ShellContainer shellContainer = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyKnittingElementsDirectory);
                        tSaveAsDialog.AddPlace(shellContainer, FileDialogAddPlaceLocation.Top);
                    }

                    // liste an Schemata holen und nach Version sortieren (neuste zuerst)
                    var schemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();

                    var box = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
                    var cb = new CommonFileDialogComboBox("cb1");
                    foreach (var tSchema in schemas)
                    {
                        cb.Items.Add(string.IsNullOrEmpty(tSchema.SchemaTitle) ? new CommonFileDialogComboBoxItem(tSchema.SchemaVersion) : new CommonFileDialogComboBoxItem(tSchema.SchemaVersion + " (" + tSchema.SchemaTitle + ")"));
                    }

                    cb.SelectedIndex = 0;
                    box.Items.Add(cb);
                    tSaveAsDialog.Controls.Add(box);

                    // Dialog anzeigen
                    if (tSaveAsDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                    {
                        return;
                    }

                    // The same "*." removal and ".smf" rule as in Save As applies here.
                    var fileName = tSaveAsDialog.FileName.Replace("*.", string.Empty);
                    if (fileName == Path.GetFileNameWithoutExtension(fileName))
                    {
                        fileName += ".smf";
                    }

                    // The same case-insensitive path comparison and named-mutex probe as in Save
                    // As guard against a file that is taken by another instance.
                    if (string.CompareOrdinal(tpD.MetaData.FilePath.ToLower(), fileName.ToLower()) != 0)
                    {
                        // Prüft, ob die Datei vorhanden und somit evtl. von einer anderen Instanz geöffnet ist.
                        using (new Mutex(true, fileName.Replace("\\", "_").ToLower(), out var tMutexCreated))
                        {
                            if (!tMutexCreated)
                            {
                                var tMessage = Translation["IO_MsgBox_FilenameInUse"].ToString();
                                var tTitle = Translation["Error"].ToString();
                                PhxMessageBox.Show(tMessage, tTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                    }

                    tpD.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
                    tpD.MetaData.FilePath = fileName;
                    tFileName = fileName;
                    // The combo box was filled from the unfiltered schemas list in the same order,
                    // so the index maps back directly.
                    tChosenSchema = schemas[cb.SelectedIndex];
                    this.InterProcessData.SetLastDirectory(Path.GetDirectoryName(fileName) ?? string.Empty);

                    // In this path the file lock is moved to the new name before SaveFile runs.
                    // The new lock is held even if writing fails.
                    if (MainWindowService.FileLockMutex.Mutex != null)
                    {
                        MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                        MainWindowService.FileLockMutex.Mutex.Dispose();
                    }

                    MainWindowService.FileLockMutex = (fileName.Replace("\\", "_").ToLower(), new Mutex(true, fileName.Replace("\\", "_").ToLower(), out var _));
                }
                else
                {
                    // An existing file is saved again at the same path with the latest schema. The
                    // loaded version is compared with LatestSchemaVersion as a string, and the
                    // user must confirm when they differ, for example when "2.1" is loaded and
                    // "3.0" is the latest.
                    tFileName = tpD.MetaData.FilePath;
                    if (!string.IsNullOrEmpty(tcProjData.MetaData.LoadedSchemaVersion))
                    {
                        tChosenSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                        tChosenSchema.LoadLatestSchema();
                        if (tcProjData.MetaData.LoadedSchemaVersion != tChosenSchema.LatestSchemaVersion)
                        {
                            var tMessage = Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                            var tCaption = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

                            if (PhxMessageBox.Show(tMessage, tCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // When the project has no loaded schema version, confirmation is always
                        // asked before saving with the latest schema.
                        tChosenSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                        tChosenSchema.LoadLatestSchema();
                        var tMessage = Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                        var tCaption = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

                        if (PhxMessageBox.Show(tMessage, tCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                        {
                            return;
                        }
                    }
                }

                // Überprüfung durchführen
                var ltKeCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
                ltKeCheck.Module = tpD;
                ltKeCheck.Check(true);

                // Variante geht eins hoch!
                tpD.MetaData.Variant++;

                // In the file path, only non-firmware elements get a new identity. A firmware
                // element keeps its Id, and that Id goes into the sidecar XML if the XML is
                // created.
                if (!tpD.MetaData.IsFirmware)
                {
                    tpD.ChangeIdentity();
                }

                Mouse.SetCursor(Cursors.Wait);

                // SaveFile failure leaves tSaved false, so the modified flag stays set. The
                // incremented Variant and any metadata changes remain.
                if (!tpD.SaveFile(tFileName, tChosenSchema))
                {
                    tResourceString = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                    PhxMessageBox.Show(tResourceString.ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    tSaved = true;
                    RecentFileService.Add(new Uri(tFileName));

                    if (tpD.MetaData.IsFirmware)
                    {
                        var languageStrings = Path.GetFileNameWithoutExtension(tFileName);
                        // As in Save As, the sidecar XML is created only if it does not exist yet.
                        WriteKnittingElementInfo(Path.GetDirectoryName(tFileName) + "\\" + languageStrings + ".xml", tpD.Id, languageStrings);
                    }
                }

                Mouse.SetCursor(Cursors.Arrow);
            }

            // The modified flag is reset only when the element was actually saved.
            if (tSaved)
            {
                // ResetModify is called on the project data, not on the module. It is reached only
                // when one of the write paths above succeeded.
                tcProjData.ResetModify();
            }
        }

        private void OnTestMethodKnittingElement10CommandExecute()
        {
        }

        private void OnTestMethodKnittingElement11CommandExecute()
        {
        }

        private void OnTestMethodKnittingElement1CommandExecute()
        {
            // The layout is written to ApplicationDirectory + "ToolWindowLayout.xml" by plain
            // concatenation, so the directory string must already end with a separator.
            ParentViewModel.GetToolWindowLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + "ToolWindowLayout.xml");
        }

        private void OnTestMethodKnittingElement2CommandExecute()
        {
            // Every tool window of the parent is opened.
            ParentViewModel.ToolWindowItems.ForEach(itm =>
            {
                itm.IsOpen = true;
            });
        }

        private void OnTestMethodKnittingElement3CommandExecute()
        {
        }

        private void OnTestMethodKnittingElement4CommandExecute()
        {
            // The predefined distortion list is toggled only when the parent has the knitting
            // element main window type.
            if (ParentViewModel is MainWindowKnittingElementViewModel tMainWindowKeViewModel)
            {
                tMainWindowKeViewModel.ToolWindowPredefinedDistortionListViewModel.Toggle();
            }
        }

        private void OnTestMethodKnittingElement5CommandExecute()
        {
        }

        private void OnTestMethodKnittingElement6CommandExecute()
        {
        }

        private void OnTestMethodKnittingElement7CommandExecute()
        {
            // The handler acts only when the active document window is a drawing view with state
            // data. Otherwise it does nothing.
            var selViewModel = this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase;

            // Das Zeichnungs-/Darstellungs-Objekt.
            var repeatThumbnailView = selViewModel?.StateData;

            if (repeatThumbnailView != null)
            {
                // The evidence messages are replaced by an empty array inside a transaction unit
                // with the DeleteDrawingEvidences id. The unit is disposed in finally, so it is
                // closed even if the assignment throws.
                var tTransactionUnit = new TransactionUnit(TransactionId.DeleteDrawingEvidences);
                try
                {
                    repeatThumbnailView.EvidenceMessages = Array.Empty<IEvidenceMessageData>();
                }
                finally
                {
                    tTransactionUnit?.Dispose();
                }
            }
        }

        private void OnTestMethodKnittingElement8CommandExecute()
        {
            var selViewModel = this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase;

            // Das Zeichnungs-/Darstellungs-Objekt.
            var repeatThumbnailView = selViewModel?.StateData;

            if (repeatThumbnailView != null)
            {
                // The current messages are copied into a list, so the new message can be appended
                // before everything is written back as one array.
                List<IEvidenceMessageData> tMessages = repeatThumbnailView.EvidenceMessages.ToList();

                // The demo message is built from an empty array of (row index, row id, control
                // data kind) tuples, and its Data object is appended to the list.
                tMessages.Add(new PER_Demo09_PinPositionInControlDataAreaMessage(new (uint?, uint, ControlDataKind?)[]
                {
                    // other version (no such control data kinds here):
                    // (default(uint?), repeatThumbnailView.GetRowByIndex(12).RowId,
                    //     (ControlDataKind?)ControlDataKind.C_F_Purl),
                    // (default(uint?), repeatThumbnailView.GetRowByIndex(17).RowId,
                    //     (ControlDataKind?)ControlDataKind.C_F_Purl),
                    // (default(uint?), repeatThumbnailView.GetRowByIndex(22).RowId,
                    //     (ControlDataKind?)ControlDataKind.C_F_Purl),
                    // (default(uint?), repeatThumbnailView.GetRowByIndex(25).RowId,
                    //     (ControlDataKind?)ControlDataKind.C_F_Echetiert)
                }).Data);

                // The combined array is assigned inside a transaction unit with the same id as in
                // the clearing command, and the unit is disposed in finally.
                var tTransactionUnit = new TransactionUnit(TransactionId.DeleteDrawingEvidences);
                try
                {
                    repeatThumbnailView.EvidenceMessages = tMessages.ToArray();
                }
                finally
                {
                    tTransactionUnit?.Dispose();
                }
            }
        }

        private void OnTestMethodKnittingElement9CommandExecute()
        {
        }
    }
}
