namespace Phx.Components.UI.VmControls.KnittingArrangeElement.KnittingArrangeElementProperties
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.ModificationHistory;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Components.ModuleFactory.Modules;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Enums;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.Dialogs.Common.ColorSelection;
    using Phx.Components.UI.VmControls.Common.ModificationHistory;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;
    using Phx.Extensions.UI;

    /// <summary>
    /// The view model for a knitting element.
    /// </summary>
    [HelpTopic(HelpTopicId.Dialog_KnittingArrangeElementProperties)]
    public class KnittingArrangeElementPropertiesViewModel : ViewModelBase, ICleanup
    {
        /// <summary>
        /// Encoded image bytes for the preview. They come either from the stored thumbnail or from
        /// a freshly rendered one.
        /// </summary>
        private byte[] thumbnailData;
        private bool isReadOnly;
        private IModuleArrangementData moduleArrangementData;
        private IModuleArrangementMetaData moduleArrangementMetaData;
        private IModuleArrangementStateData stateData;
        private readonly IRepositoryItemBase repositoryItemBase;

        /// <summary>
        /// Gets the modification history control view model.
        /// </summary>
        public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new ModificationHistoryControlViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="KnittingArrangeElementPropertiesViewModel"/> class.
        /// </summary>
        /// <param name="moduleArrangementData">The module arrangement data.</param>
        /// <param name="isReadOnly">Show the knit arrangement view read only.</param>
        /// <param name="repositoryItemBase">The item corresponds to this view model.</param>
        public KnittingArrangeElementPropertiesViewModel(
            IModuleArrangementData moduleArrangementData,
            bool isReadOnly,
            IRepositoryItemBase repositoryItemBase)
        {
            // The metadata and state data are cached from the arrangement here. They are
            // unsubscribed in Cleanup and in the ModuleArrangementData setter, so both fields must
            // keep referencing the objects that were subscribed to.
            this.moduleArrangementData = moduleArrangementData;
            this.moduleArrangementMetaData = this.moduleArrangementData.MetaData;
            this.stateData = moduleArrangementData.StateData;
            // State changes can arrive off the UI thread. OnStateDataChanged marshals them back to
            // the dispatcher.
            this.stateData.Changed += this.OnStateDataChanged;
            this.IsReadOnly = isReadOnly;
            this.repositoryItemBase = repositoryItemBase;
            // The reset command is only enabled while the stored thumbnail is user-defined or
            // absent.
            this.ThumbnailResetCommand = new ActionCommand(this.OnThumbnailResetCommandExecute, this.OnThumbnailResetCommandCanExecute, true);
            this.ThumbnailBrowseCommand = new ActionCommand(this.OnThumbnailBrowseCommandExecute, null, true);
            // This runs before the metadata subscription below. The thumbnail is therefore built
            // from the state at construction time.
            this.UpdateThumbnail();
            this.ColorBrowseCommand = new ActionCommand(this.OnColorBrowseCommandExecute, null, true);
            this.ResetColorCommand = new ActionCommand(this.OnResetColorCommandExecute, null, true);
            // The history is copied once. Later entries added to the metadata are not mirrored
            // into this list.
            foreach (IModificationHistoryItem modificationHistoryItem in this.moduleArrangementData.MetaData.ModificationHistory)
            {
                this.ModificationHistoryControlViewModel.History.Add(modificationHistoryItem);
            }

            if (this.moduleArrangementMetaData != null)
            {
                this.moduleArrangementMetaData.Changed += this.OnModuleArrangementMetaDataChanged;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Cleanup()
        {
            // Cleanup nulls both references, so it is safe to call twice. After cleanup,
            // properties that dereference stateData or the metadata without a null check will
            // throw.
            if (this.stateData != null)
            {
                this.stateData.Changed -= this.OnStateDataChanged;
                this.stateData = null;
            }
            if (this.moduleArrangementMetaData != null)
            {
                this.moduleArrangementMetaData.Changed -= this.OnModuleArrangementMetaDataChanged;
                this.moduleArrangementMetaData = null;
            }
            base.Cleanup();
        }

        /// <summary>
        /// Gets or sets the data of the thumbnail to display.
        /// </summary>
        public byte[] ThumbnailData
        {
            get
            {
                return this.thumbnailData;
            }

            set
            {
                this.thumbnailData = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the reset color command.
        /// </summary>
        public ActionCommand ResetColorCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the module is read only and the name for this module cannot be changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                if (this.IsReadOnly != value)
                {
                    this.isReadOnly = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the referenced project item is readonly.
        /// </summary>
        public bool IsRepoItemReadOnly
        {
            get
            {
                // Without a repository item, this reports false and the setter does nothing.
                return this.repositoryItemBase?.IsReadOnly ?? false;
            }

            set
            {
                // The change notification is raised only when a repository item exists to receive
                // the new value.
                if (this.IsRepoItemReadOnly != value)
                {
                    if (this.repositoryItemBase != null)
                    {
                        this.repositoryItemBase.SetReadOnly(value);
                        this.OnAutoPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the repository is readonly should be visible.
        /// </summary>
        public bool IsReadOnlyVisible => this.repositoryItemBase != null;

        /// <summary>
        /// Gets the ColorBrowseCommand.
        /// </summary>
        public ActionCommand ColorBrowseCommand { get; }

        /// <summary>
        /// Gets the thumbnail browse command.
        /// </summary>
        public ActionCommand ThumbnailBrowseCommand { get; }

        /// <summary>
        /// Gets the thumbnail reset command.
        /// </summary>
        public ActionCommand ThumbnailResetCommand { get; }

        /// <summary>
        /// Gets the fabric types items.
        /// </summary>
        public IList<IFabricTypeItemViewModel> FabricTypesItems
        {
            get
            {
                // A new list is built from the factory on every read.
                return ViewModel.Factory.GetFabricTypeViewModel().Items.ToList();
            }
        }

        /// <summary>
        /// Gets the selected fabric type.
        /// </summary>
        /// <value>
        /// The selected fabric type.
        /// </value>
        public IFabricTypeItemViewModel SelectedFabricType
        {
            get
            {
                // First throws if no item matches the metadata's fabric type.
                return this.FabricTypesItems.First(x => x.Value == this.moduleArrangementMetaData.FabricType);
            }
        }

        /// <summary>
        /// Gets or sets the module arrangement data.
        /// </summary>
        public IModuleArrangementData ModuleArrangementData
        {
            get
            {
                return this.moduleArrangementData;
            }

            set
            {
                // Handlers are detached from the old data before the fields are replaced.
                // Otherwise the old objects would keep this view model alive and keep raising into
                // it.
                if (!ReferenceEquals(this.moduleArrangementData, value))
                {
                    if (this.stateData != null)
                    {
                        this.stateData.Changed -= this.OnStateDataChanged;
                        this.stateData = null;
                    }

                    if (this.moduleArrangementMetaData != null)
                    {
                        this.moduleArrangementMetaData.Changed -= this.OnModuleArrangementMetaDataChanged;
                    }

                    this.moduleArrangementData = value;
                    // The new value must not be null, because MetaData and StateData are read from
                    // it unconditionally.
                    this.moduleArrangementMetaData = this.moduleArrangementData.MetaData;

                    if (this.moduleArrangementMetaData != null)
                    {
                        this.moduleArrangementMetaData.Changed += this.OnModuleArrangementMetaDataChanged;
                    }

                    this.stateData = this.moduleArrangementData.StateData;
                    this.stateData.Changed += this.OnStateDataChanged;

                    this.ModificationHistoryControlViewModel.History.Clear();
                    foreach (IModificationHistoryItem modificationHistoryItem in this.moduleArrangementData.MetaData.ModificationHistory)
                    {
                        this.ModificationHistoryControlViewModel.History.Add(modificationHistoryItem);
                    }

                    this.UpdateThumbnail();
                    // An empty property name tells bindings that every property may have changed.
                    this.OnPropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id
        {
            get
            {
                if (this.moduleArrangementData != null)
                {
                    // For example, a lowercase GUID string is shown in upper-case hex.
                    return this.moduleArrangementData.Id.ToString().ToUpper();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is firmware.
        /// </summary>
        public bool IsFirmware
        {
            get
            {
                return this.moduleArrangementMetaData?.IsFirmware == true;
            }

            set
            {
                if (this.moduleArrangementMetaData != null)
                {
                    // The firmware flag may affect the generated thumbnail, so the thumbnail is
                    // rebuilt after the change.
                    this.moduleArrangementMetaData.IsFirmware = value;

                    this.OnAutoPropertyChanged();
                    this.UpdateThumbnail();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is firmware checkbox visible.
        /// </summary>
        public bool IsFirmwareCheckboxVisible
        {
            get
            {
                return AccessSecurity.IsRightGranted(SecurityRights.CanEditFirmwareFlag);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is from DB.
        /// </summary>
        public bool IsFromDb
        {
            get
            {
                return this.moduleArrangementMetaData?.IsFromDb == true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is show patter element GUID.
        /// </summary>
        public bool IsShowPatterElementGuid
        {
            get
            {
                return AccessSecurity.IsRightGranted(SecurityRights.CanShowPatternElementUid);
            }
        }

        /// <summary>
        /// Gets the number of needles.
        /// </summary>
        public int Needles
        {
            get
            {
                return this.stateData.NrOfNeedles;
            }
        }

        /// <summary>
        /// Gets the count of rows.
        /// </summary>
        public int Rows
        {
            get
            {
                return this.stateData.NrOfRows;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.moduleArrangementMetaData?.Name ?? string.Empty;
            }

            set
            {
                if (this.moduleArrangementMetaData != null &&
                    this.moduleArrangementMetaData.Name != value)
                {
                    // The rename runs inside an undo transaction.
                    TransactionManagerHelper.UseTransaction(TransactionId.EditModuleElementName, () =>
                    {
                        // A local, attached arrangement that came from the database gets a new
                        // identity before its name changes. This keeps the renamed copy distinct
                        // from the database original.
                        if (this.moduleArrangementData.IsLocalAndAttached && this.moduleArrangementMetaData.IsFromDb)
                        {
                            this.moduleArrangementData.ChangeIdentity();
                        }

                        return this.moduleArrangementMetaData.Name = value;
                    });

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(this.moduleArrangementMetaData?.Description))
                {
                    // An empty or missing description is shown as a translated hint text. Reading
                    // it back through the setter would store that hint.
                    return this.Translation[TranslationIndex.CommentKEXPropsDiaTextBoxTip].ToString();
                }

                return this.moduleArrangementMetaData.Description;
            }

            set
            {
                if (this.moduleArrangementMetaData != null)
                {
                    // The setter writes even when the value is unchanged, so each call opens a
                    // transaction.
                    TransactionManagerHelper.UseTransaction(TransactionId.EditModuleElementDescription, () => this.moduleArrangementMetaData.Description = value);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the color of the module arrangement.
        /// </summary>
        /// <value>
        /// The color of the module arrangement.
        /// </value>
        public Color ModuleArrangementColor
        {
            get
            {
                return this.moduleArrangementMetaData.Color.Color;
            }
        }

        /// <summary>
        /// Updates the thumbnail.
        /// </summary>
        public void UpdateThumbnail()
        {
            // First try to fetch thumbnail (e.g. if new designer introduced new intarsia element or user made his own thumbnail)
            // otherwise, create a new thumbnail.
            this.ThumbnailData = this.moduleArrangementMetaData.Thumbnail.ThumbnailData ?? this.CreateModuleArrangementThumbnail();
        }

        /// <summary>
        /// Creates the module arrangement thumbnail.
        /// </summary>
        private byte[] CreateModuleArrangementThumbnail()
        {
            //// load template for knitting arrangement module
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            // The template matching the project's table colour is loaded before rendering, so the
            // thumbnail uses those colours.
            templateManager.LoadSpezificTemplate(this.moduleArrangementData.PatternProject.TableColor);

            // The thumbnail is rendered at a fixed 128 by 128 pixels. It returns null when the
            // state yields no bitmap.
            var bitmap = this.stateData.CreateThumbnail(new Dimension<int>(128, 128));
            if (bitmap != null)
            {
                var encoder = new PngBitmapEncoder
                {
                    Interlace = PngInterlaceOption.On
                };
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (MemoryStream imageStream = new MemoryStream())
                {
                    encoder.Save(imageStream);
                    return imageStream.GetBuffer();
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether the thumbnail reset command can be executed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private bool OnThumbnailResetCommandCanExecute(object obj)
        {
            // Resetting is only meaningful when the current picture is user-defined or when
            // nothing is stored yet.
            return this.moduleArrangementMetaData.Thumbnail.IsUserDefined || this.moduleArrangementMetaData.Thumbnail.ThumbnailData == null;
        }

        /// <summary>
        /// Called when the thumbnail reset command is executed.
        /// </summary>
        private void OnThumbnailResetCommandExecute()
        {
            if (this.moduleArrangementMetaData != null)
            {
                // The stored thumbnail is replaced with a freshly rendered one and marked as not
                // user-defined. This re-enables automatic regeneration semantics.
                this.moduleArrangementMetaData.Thumbnail.ThumbnailData = this.CreateModuleArrangementThumbnail();
                this.moduleArrangementMetaData.Thumbnail.IsUserDefined = false;
            }

            this.UpdateThumbnail();
        }

        /// <summary>
        /// Called when the thumbnail browse command is executed.
        /// </summary>
        private void OnThumbnailBrowseCommandExecute()
        {
            string title = this.Translation[TranslationIndex.Properties_Pictures].ToString();
            string type = @"*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif";
            CommonOpenFileDialog commonOpenFileDialog = new CommonOpenFileDialog();
            commonOpenFileDialog.Filters.Add(new CommonFileDialogFilter(title, type));

            if (commonOpenFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                try
                {
                    // The image is scaled to 128 by 128 to match generated thumbnails. Unsupported
                    // formats throw NotSupportedException, which is reported below; other
                    // exceptions propagate.
                    BitmapSource bmp = BitmapSourceExtension.LoadSizedImage(commonOpenFileDialog.FileName, 128, 128);
                    byte[] result = bmp.ToByteArray();
                    this.moduleArrangementData.MetaData.Thumbnail.ThumbnailData = result;
                    // Marking the thumbnail as user-defined enables the reset command.
                    this.moduleArrangementData.MetaData.Thumbnail.IsUserDefined = true;
                    this.UpdateThumbnail();
                }
                catch (NotSupportedException)
                {
                    EventAggregator.Publish<MessageBoxMessage>(new MessageBoxMessage
                    {
                        Title = this.Translation[TranslationIndex.NotSupportedImageFormatImageImportMessage].ToString(),
                        Text = this.Translation[TranslationIndex.ImageImport_MessageBoxText_NotSupportedImageFormat].ToString(),
                        Image = MessageBoxMessageImage.Information
                    }, false, "OnThumbnailBrowseCommandExecute");
                }
            }
        }

        /// <summary>
        /// Called when the module arrangement meta data changed.
        /// </summary>
        private void OnModuleArrangementMetaDataChanged(object sender, EventArgs<ModuleArrangementMetaDataProperties> e)
        {
            // Other metadata properties raise no view notification here.
            switch (e.Argument)
            {
                case ModuleArrangementMetaDataProperties.Name:
                {
                    this.OnPropertyChanged(() => this.Name);
                    break;
                }
                case ModuleArrangementMetaDataProperties.Description:
                {
                    this.OnPropertyChanged(() => this.Description);
                    break;
                }
                case ModuleArrangementMetaDataProperties.Color:
                {
                    this.OnPropertyChanged(() => this.ModuleArrangementColor);
                    break;
                }
            }
        }

        /// <summary>
        /// Occurs when the color browse action occurred.
        /// </summary>
        private void OnColorBrowseCommandExecute()
        {
            if (this.moduleArrangementData != null)
            {
                IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
                dialog.SelectedColor = this.moduleArrangementData.MetaData.Color.Color;

                dialog.DoModal(System.Windows.Application.Current.MainWindow, true);
                if (dialog.ExitState == DialogExitState.Positive)
                {
                    // The colour change runs in an undo transaction. The notification is raised
                    // explicitly as well as through the metadata event.
                    TransactionManagerHelper.UseTransaction(TransactionId.EditModuleElementColor, () => this.moduleArrangementMetaData.Color = new DataColor(dialog.SelectedColor));
                    this.OnPropertyChanged(() => this.ModuleArrangementColor);
                }

                // The dialog is cleaned up whether or not the user confirmed.
                dialog.Cleanup();
            }
        }

        /// <summary>
        /// Occurs when the reset color action occurred.
        /// </summary>
        private void OnResetColorCommandExecute()
        {
            if (this.moduleArrangementData != null)
            {
                // The default colour is derived from the arrangement id. This write is not wrapped
                // in a transaction.
                this.moduleArrangementMetaData.Color = this.moduleArrangementData.Id.ToColor();
            }
        }

        /// <summary>
        /// Occurs when state data changed event occurs.
        /// </summary>
        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            // If called from a worker thread, the call is re-entered synchronously on the UI
            // dispatcher, and the caller blocks until it finishes.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => this.OnStateDataChanged(sender, e)));

                return;
            }

            // Only size changes refresh the row and needle counts.
            if (e.Argument.Kind == StateDataChangedMessage.ChangeKind.SizeChanged)
            {
                this.OnPropertyChanged(() => this.Rows);
                this.OnPropertyChanged(() => this.Needles);
            }
        }
    }
}
