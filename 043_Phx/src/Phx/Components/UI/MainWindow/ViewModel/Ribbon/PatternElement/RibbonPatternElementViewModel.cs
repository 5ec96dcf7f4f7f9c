/*
 * Drives the ribbon tab shown while one pattern element is open in the main window: it sets up the
 * ribbon commands and overrides Save and Save As for the element held by
 * PatternElementLocalViewModel. Save As always asks for a path and a schema version. It checks the
 * chosen path against a named mutex, warns before writing a schema older than the one loaded, and
 * on success moves the window's file lock mutex to the new path. Save writes back either to the
 * repository entry the element came from or to its file, and asks for a path only when no file
 * exists on disk. Except for McJacquard exports, Save raises the element's variant and strips
 * Diamond data before writing. The other commands act on the parent view model's tool windows, on
 * the global drawing attributes and on the active drawing view.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.PatternElement;

using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Core;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.ScalingView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.PatternElement;
using Phx.Components.UI.MainWindow.View.PatternElement;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.UI.VmControls.KeyFormValidationTexts;
using Phx.Components.UI.VmControls.PatternElement.PatternProject.Repository.CollectionControl;
using Phx.Components.UI.VmControls.PatternElement.PatternElementProperties;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using ViewModelFactory;
using ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Point = System.Windows.Point;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

/// <summary>Represents a key element ribbon tab view model type.</summary>
public class RibbonPatternElementViewModel : RibbonViewModelBase
{
    /// <summary>Initializes a new instance of the <see cref="RibbonPatternElementViewModel" /> class.</summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="patternElementLocalViewModel">The <see cref="IPatternElementLocalViewModel" />.</param>
    public RibbonPatternElementViewModel(
        MainWindowPatternElementViewModel parentViewModel,
        IPatternElementLocalViewModel patternElementLocalViewModel)
        : this(parentViewModel)
    {
        // The chained constructor has already created every command, and this one adds the
        // element-specific state. Save and Save As read PatternElementLocalViewModel, and Save
        // also casts ParentViewModel to MainWindowPatternElementViewModel. Both therefore depend
        // on an instance built through this constructor, because the one-argument constructor
        // leaves both properties null.
        this.PatternElementLocalViewModel = patternElementLocalViewModel;

        // This is built after the assignment above so that it receives the local view model that
        // was passed in rather than null.
        this.PatternElementPropertiesViewModel = new PatternElementPropertiesViewModel(
            this.PatternElementLocalViewModel,
            false,
            null);
    }

    /// <summary>Initializes a new instance of the <see cref="RibbonPatternElementViewModel" /> class.</summary>
    /// <param name="parentViewModel">The parent view model.</param>
    public RibbonPatternElementViewModel(MainWindowViewModelBase parentViewModel)
        : base(parentViewModel)
    {
        // Each test command is bound to its handler once, here at construction. The properties
        // have public setters, so a binding sees a different command only if one is assigned
        // later.
        this.TestMethodPatternElement1Command = new ActionCommand(this.OnTestMethodPatternElement1CommandExecute);
        this.TestMethodPatternElement2Command = new ActionCommand(this.OnTestMethodPatternElement2CommandExecute);
        this.TestMethodPatternElement3Command = new ActionCommand(this.OnTestMethodPatternElement3CommandExecute);
        this.TestMethodPatternElement4Command = new ActionCommand(this.OnTestMethodPatternElement4CommandExecute);
        this.TestMethodPatternElement5Command = new ActionCommand(this.OnTestMethodPatternElement5CommandExecute);
        this.TestMethodPatternElement6Command = new ActionCommand(this.OnTestMethodPatternElement6CommandExecute);
        this.TestMethodPatternElement7Command = new ActionCommand(this.OnTestMethodPatternElement7CommandExecute);
        this.TestMethodPatternElement8Command = new ActionCommand(this.OnTestMethodPatternElement8CommandExecute);
        this.TestMethodPatternElement9Command = new ActionCommand(this.OnTestMethodPatternElement9CommandExecute);
        this.TestMethodPatternElement10Command = new ActionCommand(this.OnTestMethodPatternElement10CommandExecute);
        this.TestMethodPatternElement11Command = new ActionCommand(this.OnTestMethodPatternElement11CommandExecute);

        // Unlike the test commands, this one has a can-execute callback, so its enabled state
        // follows whether the active document window can build a colour arrangement from its
        // selection. The keys name translation entries for the label and screen tip, and the same
        // image key serves for both the small and the large icon.
        this.CreateCaFromSelectionCommand = new ActionRibbonCommand(
            this.OnCreateCaFromSelectionCommandExecute,
            this.OnCreateCaFromSelectionCommandCanExecute)
        {
            LabelTranslationKey = "CaSelectCreateViewsContextMenu",
            ScreenTipDescriptionTranslationKey = "CaSelectCreateViewsContextMenuTooltip",
            ScreenTipHeaderTranslationKey = "CaSelectCreateViewsContextMenuTooltipHeader",
            ImageSourceSmallKey = "CreateCaFromSelection16",
            ImageSourceLargeKey = "CreateCaFromSelection16",
        };
    }

    /// <summary>Gets the pattern element local view model.</summary>
    /// <value>
    ///     <see cref="IPatternElementLocalViewModel" />.
    /// </value>
    public IPatternElementLocalViewModel PatternElementLocalViewModel { get; }

    /// <summary>Gets the input view model.</summary>
    /// <value>
    ///     <see cref="PatternElementPropertiesViewModel" />
    /// </value>
    public PatternElementPropertiesViewModel PatternElementPropertiesViewModel { get; }

    /// <summary>Gets or sets the #10 command.</summary>
    /// <value>The #10 command.</value>
    public ActionCommand TestMethodPatternElement10Command { get; set; }

    /// <summary>Gets or sets the #11 command.</summary>
    /// <value>The #11 command.</value>
    public ActionCommand TestMethodPatternElement11Command { get; set; }

    /// <summary>Gets or sets the #1 command.</summary>
    /// <value>The #1 command.</value>
    public ActionCommand TestMethodPatternElement1Command { get; set; }

    /// <summary>Gets or sets the #2 command.</summary>
    /// <value>The #2 command.</value>
    public ActionCommand TestMethodPatternElement2Command { get; set; }

    /// <summary>Gets or sets the #3 command.</summary>
    /// <value>The #3 command.</value>
    public ActionCommand TestMethodPatternElement3Command { get; set; }

    /// <summary>Gets the create ca from selection command.</summary>
    /// <value>The create ca from selection command.</value>
    public ActionRibbonCommand CreateCaFromSelectionCommand { get; }

    /// <summary>Gets or sets the #4 command.</summary>
    /// <value>The #4 command.</value>
    public ActionCommand TestMethodPatternElement4Command { get; set; }

    /// <summary>Gets or sets the #5 command.</summary>
    /// <value>The #5 command.</value>
    public ActionCommand TestMethodPatternElement5Command { get; set; }

    /// <summary>Gets or sets the #6 command.</summary>
    /// <value>The #6 command.</value>
    public ActionCommand TestMethodPatternElement6Command { get; set; }

    /// <summary>Gets or sets the #7 command.</summary>
    /// <value>The #7 command.</value>
    public ActionCommand TestMethodPatternElement7Command { get; set; }

    /// <summary>Gets or sets the #8 command.</summary>
    /// <value>The #8 command.</value>
    public ActionCommand TestMethodPatternElement8Command { get; set; }

    /// <summary>Gets or sets the #9 command.</summary>
    /// <value>The #9 command.</value>
    public ActionCommand TestMethodPatternElement9Command { get; set; }

    /// <summary>Saves as command execute.</summary>
    protected override void OnSaveAsCommandExecute()
    {
        // Save As works on the element loaded in the local view model and on its owning pattern
        // project, whose schema data decides which file versions can be offered below.
        var patternElementData = this.PatternElementLocalViewModel.PatternElementData;
        var patternProject = patternElementData.PatternProject;

        // DefaultFileName is set here and set again in both branches of the file path check below,
        // so the later assignment is the one the dialog shows.
        var saveFileDialog = new CommonSaveFileDialog
        {
            DefaultFileName = patternElementData.MetaData.Name,
        };
        if (true /* other version: patternElementData.MetaData.Source != PatternElementSource.Jacquard (no such source here) */)
        {
            var filterText = this.Translation["MainWindow_CommonSaveFileDialog_WindowPatternElementTextPatternElement"].ToString();
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(filterText, "*.spef"));
            saveFileDialog.DefaultExtension = ".spef";
        }
        else
        {
            var filterText = this.Translation["ComponentControls_CommonSaveFileDialog_PatternElementRasterForm"].ToString();
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(filterText, "*.sprf"));
            saveFileDialog.DefaultExtension = ".sprf";
        }

        // When the element already has a file path, the dialog opens next to that file with its
        // base name. Otherwise it opens in the last directory used for pattern elements, read
        // through InterProcessData, with the element's name.
        if (!string.IsNullOrEmpty(patternElementData.MetaData.FilePath))
        {
            saveFileDialog.DefaultFileName = Path.GetFileNameWithoutExtension(patternElementData.MetaData.FilePath);
            saveFileDialog.DefaultDirectory = Path.GetDirectoryName(patternElementData.MetaData.FilePath);
            saveFileDialog.InitialDirectory = saveFileDialog.DefaultDirectory;
        }
        else
        {
            saveFileDialog.DefaultFileName = patternElementData.MetaData.Name;
            saveFileDialog.DefaultDirectory = this.InterProcessData.GetLastDirectoryForPatternElements();
            saveFileDialog.InitialDirectory = saveFileDialog.DefaultDirectory;
        }

        // The personal pattern element folder is added to the top of the dialog's places only when
        // that directory exists on disk.
        if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
        {
            var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
            saveFileDialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
        }

        // Schemas are sorted by their numeric version and then reversed, so the list runs from
        // newest to oldest; for example, versions 1.0, 2.0 and 3.0 come out as 3.0, 2.0, 1.0.
        var possibleSchemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas()
            .OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();

        // The project narrows the list to the schemas it can be saved in. The combo box is filled
        // from this filtered list in the same order, so a combo index maps directly to an entry
        // here.
        var availableList = patternProject.FilterSupportedSchemasToSave(possibleSchemas);

        // The schema chooser is added to the dialog as a group box holding one combo box, and its
        // selected index is read back after the dialog closes.
        var customGroupBox = new CommonFileDialogGroupBox("grp", this.Translation["CommonDialogs_FileVersion"].ToString());
        var cb1 = new CommonFileDialogComboBox("cb1");
        foreach (var item in availableList)
        {
            // Each item shows the schema version, followed by its title in brackets when the title
            // is not empty.
            cb1.Items.Add(
                string.IsNullOrEmpty(item.SchemaTitle)
                    ? new CommonFileDialogComboBoxItem(item.SchemaVersion)
                    : new CommonFileDialogComboBoxItem(item.SchemaVersion + " (" + item.SchemaTitle + ")"));
        }

        // Index 0 preselects the newest schema the project supports.
        cb1.SelectedIndex = 0;

        customGroupBox.Items.Add(cb1);

        saveFileDialog.Controls.Add(customGroupBox);

        // The dialog is modal to the application's main window. Only Cancel stops here, and
        // nothing on the element has been changed at that point.
        var result = saveFileDialog.ShowDialog(Application.Current.MainWindow);

        if (result == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // Any leftover "*." from the filter pattern is removed. An extension is appended only when
        // the result equals its own base name, that is, when it has neither a directory part nor
        // an extension: "Knit" becomes "Knit.spef", while C:\Data\Knit is left as it is.
        var newFilePath = saveFileDialog.FileName.Replace("*.", string.Empty);
        if (newFilePath == Path.GetFileNameWithoutExtension(newFilePath))
        {
            newFilePath += true /* other version: patternElementData.MetaData.Source != PatternElementSource.Jacquard (no such source here) */ ? ".spef" : ".sprf";
        }

        // A named mutex serves as a cross-process marker that the file is in use. Its name is the
        // path lowercased with backslashes turned into underscores, so C:\Data\Knit.spef gives
        // c:_data_knit.spef. When the target differs from the current path (compared without case)
        // and a mutex with that name already exists, the save is refused. This probe mutex lives
        // only for this block; the lasting lock is taken after a successful write.
        if (string.CompareOrdinal(patternElementData.MetaData.FilePath.ToLower(), newFilePath.ToLower()) != 0)
        {
            using var m = new Mutex(true, newFilePath.Replace("\\", "_").ToLower(), out var isNew);
            if (!isNew)
            {
                var text = this.Translation["IO_MsgBox_FilenameInUse"].ToString();
                var title = this.Translation["Error"].ToString();
                PhxMessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        // The combo index picks the schema from the filtered list, in the same order in which the
        // items were added.
        var selectedSchema = availableList[cb1.SelectedIndex];

        // Both version strings are parsed with the invariant culture, allowing only a leading sign
        // and a decimal point, so "2.1" reads as 2.1 under any system locale. Choosing 2.1 for a
        // project loaded as 3.0 gives 2.1 < 3.0 and asks for confirmation, and Cancel returns with
        // the element unchanged.
        var outSchemaVersion2 = double.Parse(selectedSchema.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
        var outSchemaVersion = double.Parse(patternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

        if (outSchemaVersion2 < outSchemaVersion)
        {
            var text = this.Translation["IO_MsgBox_SaveAsOldSchema"].ToString();
            var title = this.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
            if (PhxMessageBox.Show(text, title, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
            {
                return;
            }
        }

        // From here the save goes ahead. The last directory is stored first, then the element's
        // identity, name and path are changed before the write, and these changes are not undone
        // if SaveFile returns false.
        this.InterProcessData.SetLastDirectoryForPatternElements(Path.GetDirectoryName(newFilePath) ?? string.Empty);

        patternElementData.ChangeIdentity(true);
        patternElementData.MetaData.Name = Path.GetFileNameWithoutExtension(newFilePath);
        patternElementData.MetaData.FilePath = newFilePath;

        // The wait cursor covers only the write and is set back to the arrow after either outcome.
        Mouse.SetCursor(Cursors.Wait);

        if (!patternElementData.SaveFile(newFilePath, selectedSchema))
        {
            var text = this.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
            var title = this.Translation["Error"].ToString();
            PhxMessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            // On success the file joins the recent list and the window's file lock moves. The old
            // mutex is released and disposed, then a new one, named from the new path by the same
            // rule as the probe, is created with initial ownership and stored with its name in
            // MainWindowService.FileLockMutex.
            RecentFileService.Add(new Uri(newFilePath));
            if (MainWindowService.FileLockMutex.Item2 != null)
            {
                MainWindowService.FileLockMutex.Item2.ReleaseMutex();
                MainWindowService.FileLockMutex.Item2.Dispose();
            }

            MainWindowService.FileLockMutex = (newFilePath.Replace("\\", "_").ToLower(), new Mutex(true, newFilePath.Replace("\\", "_").ToLower(), out _));
        }

        Mouse.SetCursor(Cursors.Arrow);
    }

    /// <summary>Saves command execute.</summary>
    protected override void OnSaveCommandExecute()
    {
        // isSaved collects the outcome of whichever branch runs, so the project's modified flag is
        // reset in one place at the end.
        var patternElementData = this.PatternElementLocalViewModel.PatternElementData;
        var patternProject = patternElementData.PatternProject;
        var isSaved = false;

        // Elements opened from the repository are written back to it rather than to a file.
        // IPECheck receives the element and runs its check before the repository entry is looked
        // up.
        if (((MainWindowPatternElementViewModel)this.ParentViewModel).IsLoadedFromRepository)
        {
            var instance = DependencyInjectionFactory.GetInstance<IPECheck>();
            instance.PatternElement = patternElementData;
            instance.Check();

            // The entry is fetched by the element's Id. If nothing is found, or the item is not a
            // repository pattern element, an error is shown and nothing is written.
            if (this.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(patternElementData.Id) is not IRepositoryPatternElement element)
            {
                var text = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                var title = TranslationManager.Translation["Error"];
                PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else
            {
                // The variant count goes up before the write and stays raised even when the
                // repository rejects it. Elements whose source is Diamond also lose their Diamond
                // data before they are stored.
                patternElementData.MetaData.Variant++;

                if (patternElementData.MetaData.Source == PatternElementSource.Diamond)
                {
                    patternElementData.RemoveDiamondData();
                }

                // Firmware elements and read-only entries are not overwritten; a copy is added to
                // the same repository directory instead. The copy gets a new identity, a name with
                // a translated suffix formatted with the current time, and an empty file path, and
                // the directory's current item count is passed along when it is added.
                if (patternElementData.MetaData.IsFirmware || element.IsReadOnly)
                {
                    patternElementData.ChangeIdentity(true);
                    patternElementData.MetaData.Name += string.Format(this.Translation["MainWindow_KeCopy_Name"].ToString(), DateTime.Now);
                    patternElementData.MetaData.FilePath = string.Empty;
                    var result = element.Directory.AddPatternElement(patternElementData, (uint)element.Directory.Items.Count, out _);

                    // Each result maps to a message: out of sync and access denied each show their
                    // own error, any other failure shows the generic save error, and success shows
                    // an information box about the copy. Only success sets isSaved.
                    switch (result)
                    {
                        case RepositoryProviderResult.Offline_OutOfSync:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"];
                            var title = TranslationManager.Translation["Error"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }

                        case RepositoryProviderResult.AccessDenied:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"];
                            var title = TranslationManager.Translation["Error"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }

                        case RepositoryProviderResult.Success:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveDbCopyWarning_MsgBox"];
                            var title = TranslationManager.Translation["Warning"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            isSaved = true;
                            break;
                        }

                        default:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                            var title = TranslationManager.Translation["Error"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }
                    }
                }
                else
                {
                    // Writable entries are overwritten in place. A new 64 by 64 thumbnail is
                    // rendered from the element's state data and stored in the metadata first, so
                    // the repository receives a preview that matches the content being saved.
                    patternElementData.MetaData.Thumbnail.ThumbnailData = patternElementData.StateData.CreateThumbnail(new(64, 64)).ToByteArray();

                    // Success is silent here, unlike the copy path, while the three kinds of
                    // failure each show their own error.
                    switch (element.SetPatternElementData(patternElementData))
                    {
                        case RepositoryProviderResult.Success:
                            isSaved = true;
                            break;

                        case RepositoryProviderResult.AccessDenied:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"];
                            var title = TranslationManager.Translation["Error"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }

                        case RepositoryProviderResult.Offline_OutOfSync:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"];
                            var title = TranslationManager.Translation["Error"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }

                        default:
                        {
                            var text = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                            var title = TranslationManager.Translation["Error"];
                            PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // inSchema and outFilePath are set by exactly one of the two branches below: through a
            // dialog when there is no usable file, or from the existing file together with the
            // latest schema.
            IStorageSchema inSchema;
            string outFilePath;

            // A dialog is needed when the element has no path or its file no longer exists on
            // disk.
            if (string.IsNullOrEmpty(patternElementData.MetaData.FilePath) || !File.Exists(patternElementData.MetaData.FilePath))
            {
                var saveFileDialog = new CommonSaveFileDialog
                {
                    DefaultFileName = patternElementData.MetaData.Name,
                };
                if (true /* other version: patternElementData.MetaData.Source != PatternElementSource.Jacquard (no such source here) */)
                {
                    var filterText = this.Translation["MainWindow_CommonSaveFileDialog_WindowPatternElementTextPatternElement"].ToString();
                    saveFileDialog.Filters.Add(new CommonFileDialogFilter(filterText, "*.spef"));
                    saveFileDialog.DefaultExtension = ".spef";
                }
                else
                {
                    var filterText = this.Translation["ComponentControls_CommonSaveFileDialog_PatternElementRasterForm"].ToString();
                    saveFileDialog.Filters.Add(new CommonFileDialogFilter(filterText, "*.sprf"));
                    saveFileDialog.DefaultExtension = ".sprf";
                }

                // Only InitialDirectory is set, from the last directory used for pattern elements;
                // the element's name was already set as the default file name above.
                saveFileDialog.InitialDirectory = this.InterProcessData.GetLastDirectoryForPatternElements();

                if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
                {
                    var folder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                    saveFileDialog.AddPlace(folder, FileDialogAddPlaceLocation.Top);
                }

                // Unlike Save As, every possible schema is offered here, newest first, without
                // filtering by the project.
                var possibleSchemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas()
                    .OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();

                var customGroupBox = new CommonFileDialogGroupBox("grp", this.Translation["CommonDialogs_FileVersion"].ToString());
                var cb1 = new CommonFileDialogComboBox("cb1");
                foreach (var item in possibleSchemas)
                {
                    cb1.Items.Add(
                        string.IsNullOrEmpty(item.SchemaTitle)
                            ? new CommonFileDialogComboBoxItem(item.SchemaVersion)
                            : new CommonFileDialogComboBoxItem(item.SchemaVersion + " (" + item.SchemaTitle + ")"));
                }

                cb1.SelectedIndex = 0;

                customGroupBox.Items.Add(cb1);

                saveFileDialog.Controls.Add(customGroupBox);

                var result = saveFileDialog.ShowDialog(Application.Current.MainWindow);

                if (result == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                // The extension and mutex handling is the same as in Save As: an extension is
                // added only to a bare name, and a target other than the current path is refused
                // when its named mutex already exists.
                outFilePath = saveFileDialog.FileName.Replace("*.", string.Empty);
                if (outFilePath == Path.GetFileNameWithoutExtension(outFilePath))
                {
                    outFilePath += true /* other version: patternElementData.MetaData.Source != PatternElementSource.Jacquard (no such source here) */ ? ".spef" : ".sprf";
                }

                if (string.CompareOrdinal(patternElementData.MetaData.FilePath.ToLower(), outFilePath.ToLower()) != 0)
                {
                    using var m = new Mutex(true, outFilePath.Replace("\\", "_").ToLower(), out var isNew);
                    if (!isNew)
                    {
                        var text = this.Translation["IO_MsgBox_FilenameInUse"].ToString();
                        var title = this.Translation["Error"].ToString();
                        PhxMessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // The element takes the chosen name and path, and the schema is read from the
                // unfiltered list by the combo index.
                patternElementData.MetaData.Name = Path.GetFileNameWithoutExtension(outFilePath);
                patternElementData.MetaData.FilePath = outFilePath;

                inSchema = possibleSchemas[cb1.SelectedIndex];

                this.InterProcessData.SetLastDirectoryForPatternElements(Path.GetDirectoryName(outFilePath) ?? string.Empty);

                // The window's file lock moves to the new path here, before SaveFile runs, whereas
                // Save As moves it only after a successful write.
                if (MainWindowService.FileLockMutex.Item2 != null)
                {
                    MainWindowService.FileLockMutex.Item2.ReleaseMutex();
                    MainWindowService.FileLockMutex.Item2.Dispose();
                }

                MainWindowService.FileLockMutex = (outFilePath.Replace("\\", "_").ToLower(), new Mutex(true, outFilePath.Replace("\\", "_").ToLower(), out _));
            }
            else
            {
                // McJacquard elements that have a file are exported through IMcJacImportExport to
                // their existing path instead of being saved as a pattern element file. The early
                // return skips the variant, identity and Diamond steps below as well as the final
                // reset, and only the parent's project data is marked unmodified.
                if (!string.IsNullOrEmpty(patternElementData.MetaData.FilePath) && patternElementData.IsMcJacquard)
                {
                    DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ExportMcJac(patternElementData.StateData, patternElementData.MetaData.FilePath, false);

                    this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
                    return;
                }

                // An existing file is always rewritten in the latest schema. If the project was
                // loaded in a different version, compared as strings, the user must confirm the
                // upgrade, and Cancel returns before anything is changed.
                outFilePath = patternElementData.MetaData.FilePath;
                if (!string.IsNullOrEmpty(patternProject.MetaData.LoadedSchemaVersion))
                {
                    inSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    inSchema.LoadLatestSchema();

                    if (patternProject.MetaData.LoadedSchemaVersion != inSchema.LatestSchemaVersion)
                    {
                        var text = this.Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                        var title = this.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                        if (PhxMessageBox.Show(text, title, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // When no loaded schema version is recorded, the upgrade warning is shown on
                    // every save.
                    inSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    inSchema.LoadLatestSchema();

                    var text = this.Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                    var title = this.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                    if (PhxMessageBox.Show(text, title, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // The variant goes up on each file save. Here the identity changes only for
            // non-firmware elements, whereas the repository branch changes it only for firmware or
            // read-only entries.
            patternElementData.MetaData.Variant++;

            if (!patternElementData.MetaData.IsFirmware)
            {
                patternElementData.ChangeIdentity(true);
            }

            if (patternElementData.MetaData.Source == PatternElementSource.Diamond)
            {
                patternElementData.RemoveDiamondData();
            }

            Mouse.SetCursor(Cursors.Wait);

            // SaveFile reports failure by returning false, in which case an error is shown,
            // isSaved stays false, and the metadata and variant changes made above remain. On
            // success the file joins the recent list and the parent's project data is marked
            // unmodified.
            if (!patternElementData.SaveFile(outFilePath, inSchema))
            {
                var text = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"];
                var title = TranslationManager.Translation["Error"];
                PhxMessageBox.Show(text.ToString(), title.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                RecentFileService.Add(new Uri(outFilePath));
                this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
                isSaved = true;
            }

            Mouse.SetCursor(Cursors.Arrow);
        }

        // This is reached after both branches unless an early return was taken; the flag is
        // reset only when the repository or the file took the element.
        if (isSaved)
        {
            patternElementData.PatternProject.ResetModify();
        }
    }

    /// <summary>
    /// Returns false when the active document window is not a drawing view window or has no drawing
    /// view, which disables the button for other windows. Otherwise the drawing view decides from
    /// its current selection.
    /// </summary>
    private bool OnCreateCaFromSelectionCommandCanExecute(object obj)
    {
        return (this.ParentViewModel.CurrentActiveDocumentWindow as DocumentWindowDrawingViewViewModelBase)?.DrawingViewViewModelBase?
            .CanCreateColorArrangementFromSelection() ?? false;
    }

    /// <summary>
    /// Repeats the same lookup as the can-execute check, so a call made while no drawing view is
    /// active does nothing.
    /// </summary>
    private void OnCreateCaFromSelectionCommandExecute()
    {
        (this.ParentViewModel.CurrentActiveDocumentWindow as DocumentWindowDrawingViewViewModelBase)?.DrawingViewViewModelBase?
                .CreateColorArrangementFromSelection(true, true);
    }

    /// <summary>Called when the #10 command is executed.</summary>
    private void OnTestMethodPatternElement10CommandExecute()
    {
    }

    /// <summary>Called when the #11 command is executed.</summary>
    private void OnTestMethodPatternElement11CommandExecute()
    {
    }

    /// <summary>
    /// Writes the current tool window layout as XML. The file name is joined to
    /// ApplicationDirectory by plain concatenation, so that path must end with a directory
    /// separator for the file to be placed inside it.
    /// </summary>
    private void OnTestMethodPatternElement1CommandExecute()
    {
        this.ParentViewModel.GetToolWindowLayout().Save(
            ApplicationSettings.Directories.ApplicationDirectory + "ToolWindowLayout.xml");
    }

    /// <summary>Called when the #2 command is executed.</summary>
    private void OnTestMethodPatternElement2CommandExecute()
    {
        // Sets IsOpen on every tool window item of the parent, which opens all of them at once.
        this.ParentViewModel.ToolWindowItems.ForEach(itm => { itm.IsOpen = true; });
    }

    /// <summary>Called when the #3 command is executed.</summary>
    private void OnTestMethodPatternElement3CommandExecute()
    {
        // The global status container and a transparency drawing attribute instance are both
        // resolved from the dependency injection factory.
        var container = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        var clrt0 = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeNdTransparency>();
        // This registers a transparency drawing attribute in the global status under
        // NdTransparency.
        container.DrawingAttributes.Add(DrawingAttributeKind.NdTransparency, clrt0);
    }

    /// <summary>Called when the #4 command is executed.</summary>
    private void OnTestMethodPatternElement4CommandExecute()
    {
    }

    /// <summary>Called when the #5 command is executed.</summary>
    private void OnTestMethodPatternElement5CommandExecute()
    {
    }

    /// <summary>Called when the #6 command is executed.</summary>
    private void OnTestMethodPatternElement6CommandExecute()
    {
    }

    /// <summary>Called when the #7 command is executed.</summary>
    private void OnTestMethodPatternElement7CommandExecute()
    {
    }

    /// <summary>Called when the #8 command is executed.</summary>
    private void OnTestMethodPatternElement8CommandExecute()
    {
    }

    /// <summary>Called when the #9 command is executed.</summary>
    private void OnTestMethodPatternElement9CommandExecute()
    {
    }
}
