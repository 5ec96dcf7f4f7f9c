/*
 * Presents and edits the properties of one pattern element: name, color, firmware flag, fabric
 * type, size, modification history and two thumbnails. The PatternElementLocalViewModel setter is
 * the hub: it moves subscriptions to the element's state data and metadata, refills the history
 * and refreshes the thumbnails, and the constructor sets it first because the later steps read the
 * fields it fills. Size changes reported by the state data are brought onto the UI thread and
 * refresh Rows and Needles, while metadata color changes refresh PatternElementColor. Commands
 * open color and image dialogs and write their results straight into the metadata. Cleanup
 * detaches both event handlers.
 */
using System;
using System.Linq;

using ActiproSoftware.Windows.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.MonoCarriage.JacquardSymbols;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Patterns;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Common.Base.Extensions;
using static Phx.Components.Infrastructure.Log;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Extensions.Graphics;
using Phx.Extensions.UI;
using Phx.Extensions.Utility;
using System.Windows.Media.Imaging;
using Phx.Components.ViewModelFactory;
using System.IO;
using Phx;
using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;

namespace Phx.Components.UI.VmControls.PatternElement.PatternElementProperties
{
  
    /// <summary>
    /// The attribute ties this view model to the printing pattern properties help topic.
    /// </summary>
    [HelpTopic(HelpTopicId.PrintingPatternProperties)]
    public class PatternElementPropertiesViewModel : ViewModelBase, ICleanup
    {
        /// <summary>
        /// Backing field for ThumbnailData; it holds either the stored thumbnail or a freshly
        /// rendered one.
        /// </summary>
        private byte[] thumbnailData;
        /// <summary>
        /// Created at field initialization, so it already exists when the constructor assigns
        /// PatternElementLocalViewModel, whose setter clears and refills its History.
        /// </summary>
        public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new ModificationHistoryControlViewModel();

        /// <summary>
        /// The element must be assigned first, because its setter fills patternElement,
        /// patternElementMetaData and stateData, which UpdateThumbnail, the command checks and the
        /// history loop below all read.
        /// </summary>
        public PatternElementPropertiesViewModel(IPatternElementLocalViewModel patternElementLocalViewModel, bool isReadOnly, IRepositoryItemBase repositoryItemBase)
        {
            PatternElementLocalViewModel = patternElementLocalViewModel;
            IsReadOnly = isReadOnly;
            // May be null; IsReadOnlyVisible and IsRepoItemReadOnly then report false and ignore
            // writes.
            this.repositoryItemBase = repositoryItemBase;
            // The reset commands' can-execute checks read the metadata's Thumbnail, which the
            // element setter has already made available.
            ThumbnailResetCommand = new ActionCommand(OnThumbnailResetCommandExecute, OnThumbnailResetCommandCanExecute, true);
            ThumbnailBrowseCommand = new ActionCommand(OnThumbnailBrowseCommandExecute, null, true);
            FabricThumbnailResetCommand = new ActionCommand(OnFabricThumbnailResetCommandExecute, OnFabricThumbnailResetCommandCanExecute, true);
            FabricThumbnailBrowseCommand = new ActionCommand(OnFabricThumbnailBrowseCommandExecute, null, true);
            UpdateThumbnail();
            ColorBrowseCommand = new ActionCommand(OnColorBrowseCommandExecute, null, true);
            ResetColorCommand = new ActionCommand(OnResetColorCommandExecute, null, true);
            // The setter has already filled History from the metadata view model, so this loop
            // adds the raw history items only when that left it empty.
            if (ModificationHistoryControlViewModel.History.Count == 0)
            {
                // Each raw item is cast to IDataContract, so an item that does not implement it
                // throws InvalidCastException here.
                foreach (IModificationHistoryItem historyItem in patternElement.MetaData.ModificationHistory)
                {
                    ModificationHistoryControlViewModel.History.Add((IDataContract)historyItem);
                }
            }
            // Removing the handler before adding it leaves exactly one handler attached, although
            // the setter has already subscribed it; a plain += would attach it twice and raise
            // every color change twice.
            if (null != patternElementMetaData)
            {
                patternElementMetaData.Changed -= OnPatternElementMetaDataChanged;
                patternElementMetaData.Changed += OnPatternElementMetaDataChanged;
            }
        }

        /// <summary>
        /// Detaches both handlers and nulls the fields so a second call does nothing; the element
        /// and the local view model references are kept.
        /// </summary>
        public override void Cleanup()
        {
            if (null != stateData)
            {
                stateData.Changed -= OnStateDataChanged;
                stateData = null;
            }
            if (null != patternElementMetaData)
            {
                patternElementMetaData.Changed -= OnPatternElementMetaDataChanged;
                patternElementMetaData = null;
            }
            base.Cleanup();
        }

        private byte[] thumbnailDataFabric;
        /// <summary>
        /// The setter raises a notice on every assignment, even when the same array is assigned
        /// again.
        /// </summary>
        public byte[] ThumbnailDataFabric
        {
            get => thumbnailDataFabric;
            set
            {
                thumbnailDataFabric = value;
                OnPropertyChanged(() => ThumbnailDataFabric);
            }
        }

        /// <summary>
        /// Like ThumbnailDataFabric, the setter does not compare values, so each UpdateThumbnail
        /// call refreshes the binding.
        /// </summary>
        public byte[] ThumbnailData
        {
            get => thumbnailData;
            set
            {
                thumbnailData = value;
                OnAutoPropertyChanged();
            }
        }


        public ActionCommand ResetColorCommand { get; }

        private bool isReadOnly;
        /// <summary>
        /// The notice is raised only when the value actually changes.
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (IsReadOnly != value)
                {
                    isReadOnly = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Computed on each read from the element's metadata; nothing here raises a notice when the
        /// fabric type changes.
        /// </summary>
        public bool IsKw
        {
            get => patternElement.MetaData.FabricType == FabricType.Kw;
        }

        private readonly IRepositoryItemBase repositoryItemBase;

        /// <summary>
        /// Reads and writes go straight to the repository item; without one the getter returns
        /// false.
        /// </summary>
        public bool IsRepoItemReadOnly
        {
            get { return repositoryItemBase?.IsReadOnly ?? false; }
            set
            {
                if (IsRepoItemReadOnly != value)
                {
                    // With no repository item the write is dropped silently and no notice is
                    // raised.
                    if (null != repositoryItemBase)
                    {
                        repositoryItemBase.SetReadOnly(value);
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The read-only toggle is shown only when a repository item was passed to the constructor.
        /// </summary>
        public bool IsReadOnlyVisible => null != repositoryItemBase;

        public ActionCommand ColorBrowseCommand { get; }
        public ActionCommand ThumbnailBrowseCommand { get; }
        public ActionCommand FabricThumbnailBrowseCommand { get; }
        public ActionCommand FabricThumbnailResetCommand { get; }
        public ActionCommand ThumbnailResetCommand { get; }

        #region IPageTextContainer
        /// <summary>
        /// A fixed span of three columns for the data properties layout.
        /// </summary>
        public int ColumnSpanControlDataProperties => 3;
        #endregion IPageTextContainer


        /// <summary>
        /// Each read builds a new list from the factory's fabric type view model, so repeated reads
        /// return different list instances.
        /// </summary>
        public System.Collections.Generic.IList<IFabricTypeItemViewModel> FabricTypesItems
        {
            get => ViewModel.Factory.GetFabricTypeViewModel().Items.ToList();
        }

        public IFabricTypeItemViewModel SelectedFabricType
        {
            get
            {
                // First throws InvalidOperationException when no item matches the metadata's
                // fabric type.
                return FabricTypesItems.First(x => x.Value == PatternElementLocalViewModel.MetaDataViewModel.FabricType);
            }
        }



        /// <summary>
        /// Together with the next three fields, this caches what the element setter derives from
        /// the local view model; patternElementMetaData and stateData are the objects whose Changed
        /// events are subscribed.
        /// </summary>
        private IPatternElementLocalViewModel patternElementLocalViewModel;
        private IPatternElementMetaData patternElementMetaData;
        private IPatternElementData patternElement;
        private IStateDataBase stateData;

        public IPatternElementLocalViewModel PatternElementLocalViewModel
        {
            get { return patternElementLocalViewModel; }
            set
            {
                // Switching elements moves the state and metadata subscriptions to the new one.
                if (patternElementLocalViewModel != value)
                {
                    // The old subscriptions are removed before the fields are reassigned, since
                    // the old objects cannot be reached afterwards.
                    if (null != stateData)
                    {
                        stateData.Changed -= OnStateDataChanged;
                        stateData = null;
                    }
                    if (null != patternElementMetaData)
                    {
                        patternElementMetaData.Changed -= OnPatternElementMetaDataChanged;
                    }

                    patternElementLocalViewModel = value;
                    // The value must be non-null and carry element data, because both are
                    // dereferenced here.
                    patternElement = value.PatternElementData;
                    patternElementMetaData = patternElement.MetaData;
                    // Metadata may be null and is then not subscribed, but the state data below is
                    // subscribed without a check and must exist.
                    if (null != patternElementMetaData)
                    {
                        patternElementMetaData.Changed += OnPatternElementMetaDataChanged;
                    }
                    stateData = patternElement.StateData;
                    stateData.Changed += OnStateDataChanged;
                    // History is rebuilt from the metadata view model, so entries from the
                    // previous element do not carry over.
                    ModificationHistoryControlViewModel.History.Clear();
                    ModificationHistoryControlViewModel.History.AddRange(PatternElementLocalViewModel.MetaDataViewModel.ModificationHistory);
                    UpdateThumbnail();
                    // Needles and Rows read stateData, which was just replaced, so bindings must
                    // be told to re-read them.
                    OnPropertyChanged(() => Needles);
                    OnPropertyChanged(() => Rows);


                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Empty when no element is set; otherwise the element Id's text in upper case.
        /// </summary>
        public string Id
        {
            get => patternElement?.Id.ToString().ToUpper() ?? string.Empty;
        }

        /// <summary>
        /// Returns false when there is no metadata.
        /// </summary>
        public bool IsFirmware
        {
            get => patternElementMetaData?.IsFirmware ?? false;
            // Writes are ignored without metadata; after a write the thumbnails are refreshed from
            // the metadata.
            set
            {
                if (patternElementMetaData != null)
                {
                    patternElementMetaData.IsFirmware = value;
                    OnAutoPropertyChanged();
                    UpdateThumbnail();
                }
            }
        }

        /// <summary>
        /// Checked against the access rights on every read, and likewise for the element GUID
        /// visibility below.
        /// </summary>
        public bool IsFirmwareCheckboxVisible => AccessSecurity.IsRightGranted(SecurityRights.IsFirmwareCheckBoxEnabled);

        public bool IsFromDb => patternElementMetaData?.IsFromDb ?? false;

        public bool IsShowPatterElementGuid => AccessSecurity.IsRightGranted(SecurityRights.ShowPatterElementGuid);

        /// <summary>
        /// Both values are read live from the state data; OnStateDataChanged raises their notices
        /// on size changes.
        /// </summary>
        public int Needles => stateData.NrOfNeedles;

        public int Rows => stateData.NrOfRows;

        public string Name
        {
            // Empty when the metadata does not implement IKnittingElementMetaBaseData.
            get => (patternElementMetaData as IKnittingElementMetaBaseData)?.Name ?? string.Empty;
            set
            {
                // Rename runs only when metadata exists and the name differs, so writing the same
                // name opens no transaction.
                if (null != patternElementMetaData && patternElementMetaData.Name != value)
                {
                    // The identity change and the rename run inside one rename transaction, so
                    // they are recorded as one operation.
                    TransactionManagerHelper.UseTransaction(TransactionId.PatternElementRename, () =>
                    {
                        // only change the id if the element is local attached, but imported from the db (has a different id with db)
                        if (patternElement.IsLocalAndAttached && patternElement.MetaData.IsFromDb)
                        {
                            patternElement.ChangeIdentity(true);
                        }
                        // The lambda returns the assigned name as the transaction's result.
                        return patternElementMetaData.Name = value as string;
                    });
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Change messages may arrive on any thread, while property notices must be raised on the
        /// UI dispatcher.
        /// </summary>
        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Invoke is synchronous: the calling thread waits while the handler runs again on
                // the UI thread, where CheckAccess then succeeds.
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { OnStateDataChanged(sender, e); }));
                return;
            }

            // Only size changes matter here; every other change kind is ignored.
            if (e.Argument.Kind == StateDataChangedMessage.ChangeKind.SizeChanged)
            {
                OnPropertyChanged(() => Rows);
                OnPropertyChanged(() => Needles);
            }
        }

        private void OnColorBrowseCommandExecute()
        {
            if (null != patternElementMetaData)
            {
                // The dialog starts on the current color and is shown modally, owned by the main
                // window.
                var cd = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
                cd.SelectedColor = patternElementMetaData.Color.Color;
                cd.DoModal(System.Windows.Application.Current.MainWindow, true);
                // Only an Ok exit writes the color; cancelling leaves the metadata unchanged, and
                // the dialog is cleaned up either way.
                if (cd.ExitState == BasicControls.Enums.DialogExitState.Ok)
                {
                    patternElementMetaData.Color = new DataColor(cd.SelectedColor);
                }
                cd.Cleanup();
            }
        }

        private void OnResetColorCommandExecute()
        {
            if (null != patternElementMetaData)
            {
                // The default color is derived from the element Id, so a reset always gives the
                // same color for the same element.
                patternElementMetaData.Color = patternElement.Id.ToColor();
            }
        }

        /// <summary>
        /// Reads the metadata without a null check, so it must not be read before an element is
        /// set.
        /// </summary>
        public System.Windows.Media.Color PatternElementColor => patternElementMetaData.Color.Color;

        public void UpdateThumbnail()
        {
            // A stored thumbnail takes priority; otherwise one is rendered, and only for display,
            // since the rendered bytes are not written back here.
            ThumbnailData = patternElementMetaData.Thumbnail.ThumbnailData ?? CreatePatternElementThumbnail();
            // The fabric thumbnail is never rendered, so it stays null when none is stored.
            ThumbnailDataFabric = patternElementMetaData.Thumbnail.ThumbnailDataFabric;
        }

        /// <summary>
        /// Renders the element's state data to a 64 by 64 image and encodes it as an interlaced
        /// PNG; returns null when the state data produces no image.
        /// </summary>
        private byte[] CreatePatternElementThumbnail()
        {
            var tr = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            // The template for the project's table color is loaded before rendering, so it is in
            // place when CreateThumbnail runs.
            tr.LoadSpezificTemplate(patternElement.PatternProject.TableColor);
            BitmapSource image = stateData.CreateThumbnail(new Dimension<int>(64, 64));
            byte[] imageBytes;
            if (image != null)
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Interlace = PngInterlaceOption.On;
                encoder.Frames.Add(BitmapFrame.Create(image));
                using (var ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    imageBytes = ms.GetBuffer();
                }
            }
            else
            {
                return null;
            }

            return imageBytes;
        }


        /// <summary>
        /// Reset is enabled when the user chose a thumbnail or none is stored yet.
        /// </summary>
        private bool OnThumbnailResetCommandCanExecute(object obj)
        {
            return patternElementMetaData.Thumbnail.IsUserDefined || patternElementMetaData.Thumbnail.ThumbnailData == null;
        }

        /// <summary>
        /// Regenerates the thumbnail, stores it in the metadata, marks it as not user defined, then
        /// refreshes the bound properties.
        /// </summary>
        private void OnThumbnailResetCommandExecute()
        {
            if (null != patternElementMetaData)
            {
                patternElementMetaData.Thumbnail.ThumbnailData = CreatePatternElementThumbnail();
                patternElementMetaData.Thumbnail.IsUserDefined = false;
            }
            UpdateThumbnail();
        }

        private void OnThumbnailBrowseCommandExecute()
        {
            BrowseThumbnail(false);
        }

        /// <summary>
        /// Enabled under the same rule as the main reset, using the fabric flag and the fabric
        /// data.
        /// </summary>
        private bool OnFabricThumbnailResetCommandCanExecute(object obj)
        {
            return patternElementMetaData.Thumbnail.IsUserDefinedFabric || patternElementMetaData.Thumbnail.ThumbnailDataFabric == null;
        }

        private void OnFabricThumbnailResetCommandExecute()
        {
            if (null != patternElementMetaData)
            {
                // The fabric thumbnail is restored from the kept original copy rather than
                // re-rendered.
                patternElementMetaData.Thumbnail.ThumbnailDataFabric = patternElementMetaData.Thumbnail.ThumbnailDataFabricOriginal;
                patternElementMetaData.Thumbnail.IsUserDefinedFabric = false;
            }
            UpdateThumbnail();
        }

        private void OnFabricThumbnailBrowseCommandExecute()
        {
            BrowseThumbnail(true);
        }

        /// <summary>
        /// Only a Color change raises a notice, for PatternElementColor; other metadata properties
        /// are ignored here.
        /// </summary>
        private void OnPatternElementMetaDataChanged(object sender, EventArgs<PatternElementMetaDataProperties> e)
        {
            switch (e.Argument)
            {
                // case PatternElementMetaDataProperties.Id: (other version: the meta data reports no Id change here)
                    // // An Id change is answered by refreshing Name.
                    // OnPropertyChanged(() => Name);
                    // break;
                case PatternElementMetaDataProperties.Color:
                    OnPropertyChanged(() => PatternElementColor);
                    break;
            }
        }

        /// <summary>
        /// Loads an image file chosen by the user as either the fabric thumbnail or the main
        /// thumbnail; a cancelled dialog changes nothing.
        /// </summary>
        private void BrowseThumbnail(bool isFabricThumbnail)
        {
            string typeName = Translation["Properties_Pictures"].ToString();
            // One filter entry lists all accepted extensions, labelled with the translated
            // pictures text.
            string filter =
                "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif";
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            openFileDialog.Filters.Add(new CommonFileDialogFilter(typeName, filter));
            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                try
                {
                    // The file is loaded at the requested 64 by 64 size and converted to bytes
                    // before anything is written to the metadata.
                    byte[] imageDataArray = BitmapSourceExtension.LoadSizedImage(openFileDialog.FileName, 64, 64).ToByteArray();
                    // The flag chooses the target, and the matching user-defined flag is set so
                    // the reset command becomes enabled.
                    if (isFabricThumbnail)
                    {
                        patternElementMetaData.Thumbnail.ThumbnailDataFabric = imageDataArray;
                        patternElementMetaData.Thumbnail.IsUserDefinedFabric = true;
                    }
                    else
                    {
                        patternElementMetaData.Thumbnail.ThumbnailData = imageDataArray;
                        patternElementMetaData.Thumbnail.IsUserDefined = true;
                    }
                    UpdateThumbnail();
                }
                catch (NotSupportedException)
                {
                    // An unsupported image format is reported through an error message box; any
                    // other exception is not caught here.
                    EventAggregator.Publish(new MessageBoxMessage
                    {
                        Title = Translation[nameof(Translation.NotSupportedImageFormatImageImportMessage)].ToString(),
                        Text = Translation[nameof(Translation.ImageImport_MessageBoxText_NotSupportedImageFormat)].ToString(),
                        Image = MessageBoxMessageImage.Error
                    }, propertyName: nameof(BrowseThumbnail));
                }
            }
        }
    }
}
