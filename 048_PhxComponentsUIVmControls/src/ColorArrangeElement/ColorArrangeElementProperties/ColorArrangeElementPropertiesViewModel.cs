/*
 * Shows a color arrangement's metadata (name, description, color, thumbnail, firmware and warp
 * flags, read-only state) in a properties panel and writes edits back; name, description, warp
 * support and browsed color go through TransactionManagerHelper transactions, while the other
 * writes set the data directly. It subscribes to the Changed events of the metadata and the state
 * data and turns them into property change notifications for the view. The thumbnail is either the
 * stored bytes or a 128×128 PNG rendered from the state data. Owners must call Cleanup when
 * discarding the view model so both event handlers are detached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;
using Phx.Extensions.UI;

namespace Phx.Components.UI.VmControls.ColorArrangeElement.ColorArrangeElementProperties;

/// <summary>
/// Implements ICleanup so the owner can release the event subscriptions made in the constructor and
/// in the ColorArrangementData setter.
/// </summary>
public class ColorArrangeElementPropertiesViewModel : ViewModelBase, ICleanup
{
    /// <summary>
    /// Bytes shown by the view; filled only through UpdateThumbnail or the ThumbnailData setter,
    /// and may be null when no thumbnail could be rendered.
    /// </summary>
    private byte[] thumbnailData;
    private bool isReadOnly;
    private IColorArrangementData colorArrangementData;
    private IColorArrangementMetaData colorArrangementMetaData;
    /// <summary>
    /// Null when the element is not a repository item; then IsRepoItemReadOnly reads false, its
    /// setter does nothing and IsReadOnlyVisible is false.
    /// </summary>
    private readonly IRepositoryItemBase? repositoryItemBase;
    /// <summary>
    /// Kept so OnStateDataChanged can be detached later; set to null by Cleanup and by the
    /// ColorArrangementData setter.
    /// </summary>
    private IColorArrangementStateData stateData;

    #region Constructor/Destructor

    /// <summary>
    ///     Constructor of <see cref="ColorArrangeElementPropertiesViewModel" />
    /// </summary>
    /// <param name="colorArrangementData">Color arrangement to manipulate</param>
    /// <param name="isReadOnly">Flag to set true if UI should be readonly</param>
    /// <param name="repositoryItemBase">If from Repo, otherwise null</param>
    public ColorArrangeElementPropertiesViewModel(IColorArrangementData colorArrangementData, bool isReadOnly,
        IRepositoryItemBase repositoryItemBase)
    {
        // The constructor dereferences colorArrangementData, its StateData and its MetaData
        // (history loop and UpdateThumbnail), so none of these may be null here.
        this.colorArrangementData = colorArrangementData;
        colorArrangementMetaData = this.colorArrangementData.MetaData;

        stateData = colorArrangementData.StateData;
        stateData.Changed += OnStateDataChanged;

        IsReadOnly = isReadOnly;
        this.repositoryItemBase = repositoryItemBase;

        // Reset's CanExecute reads the metadata thumbnail, so the metadata must be assigned before
        // the command is queried.
        ThumbnailResetCommand = new ActionCommand(OnThumbnailResetCommandExecute, OnThumbnailResetCommandCanExecute);
        ThumbnailBrowseCommand = new ActionCommand(OnThumbnailBrowseCommandExecute);

        // Runs after stateData and colorArrangementData are assigned, because rendering a missing
        // thumbnail needs both.
        UpdateThumbnail();

        ColorBrowseCommand = new ActionCommand(OnColorBrowseCommandExecute);
        ResetColorCommand = new ActionCommand(OnResetColorCommandExecute);

        // add changes to the UI items
        foreach (var item in this.colorArrangementData.MetaData.ModificationHistory)
        {
            ModificationHistoryControlViewModel.History.Add(item);
        }

        if (colorArrangementMetaData != null)
            colorArrangementMetaData.Changed += OnColorArrangementMetaDataChanged;
    }

    /// <summary>
    /// After this both fields are null, so Needles, Rows and thumbnail members must not be used
    /// anymore.
    /// </summary>
    public override void Cleanup()
    {
        if (stateData != null)
        {
            stateData.Changed -= OnStateDataChanged;
            stateData = null;
        }

        if (colorArrangementMetaData != null)
        {
            colorArrangementMetaData.Changed -= OnColorArrangementMetaDataChanged;
            colorArrangementMetaData = null;
        }

        base.Cleanup();
    }

    #endregion

    public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new();

    #region Properties

    /// <summary>
    ///     color Arrangement Thumbnail as a <see cref="byte" /> array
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

    /// <summary>
    ///     <see cref="ActionCommand" /> for resetting the background Color
    /// </summary>
    public ActionCommand ResetColorCommand { get; }

    /// <summary>
    ///     If true UI will become readonly
    /// </summary>
    public bool IsReadOnly
    {
        get => isReadOnly;

        set
        {
            // Returns early on an unchanged value so no redundant notification is raised.
            if (IsReadOnly == value) return;
            isReadOnly = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    ///     If true the whole <see cref="IRepositoryItemBase" /> will become readOnly
    /// </summary>
    public bool IsRepoItemReadOnly
    {
        // Comparing with true maps a missing repository item (null) to false.
        get => repositoryItemBase?.IsReadOnly == true;

        set
        {
            // Writes through to the whole repository item with SetReadOnly; without a repository
            // item the value is ignored.
            if (IsRepoItemReadOnly == value || repositoryItemBase == null) return;
            repositoryItemBase.SetReadOnly(value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    ///     If true a "IsReadOnly" checkbox will be visible in the UI
    /// </summary>
    public bool IsReadOnlyVisible => repositoryItemBase != null;

    /// <summary>
    ///     <see cref="ActionCommand" /> for color selection
    /// </summary>
    public ActionCommand ColorBrowseCommand { get; }

    /// <summary>
    ///     <see cref="ActionCommand" /> for thumbnail browsing
    /// </summary>
    public ActionCommand ThumbnailBrowseCommand { get; }

    /// <summary>
    ///     <see cref="ActionCommand" /> for thumbnail reset
    /// </summary>
    public ActionCommand ThumbnailResetCommand { get; }

    /// <summary>
    ///     Available <see cref="FabricType" /> items
    /// </summary>
    public IList<IFabricTypeItemViewModel> FabricTypesItems =>
        ViewModel.Factory.GetFabricTypeViewModel().Items.ToList();

    /// <summary>
    ///     Single selected <see cref="FabricType" /> item of this <see cref="IColorArrangementData.MetaData" />
    /// </summary>
    public IFabricTypeItemViewModel SelectedFabricType =>
        FabricTypesItems.First(x => x.Value == colorArrangementMetaData.FabricType);

    /// <summary>
    ///     <see cref="IColorArrangementData" /> to manipulate
    /// </summary>
    public IColorArrangementData ColorArrangementData
    {
        get => colorArrangementData;

        set
        {
            // Assigning the same instance does nothing, which avoids detaching and re-attaching
            // the same handlers.
            if (ReferenceEquals(colorArrangementData, value)) return;

            // The old handlers are removed before the swap so the previous element no longer
            // updates this view model.
            if (stateData != null)
            {
                stateData.Changed -= OnStateDataChanged;
                stateData = null;
            }

            if (colorArrangementMetaData != null)
                colorArrangementMetaData.Changed -= OnColorArrangementMetaDataChanged;

            // The new value must be non-null, since its MetaData and StateData are dereferenced
            // right below.
            colorArrangementData = value;
            colorArrangementMetaData = colorArrangementData.MetaData;
            if (colorArrangementMetaData != null)
                colorArrangementMetaData.Changed += OnColorArrangementMetaDataChanged;

            stateData = colorArrangementData.StateData;
            stateData.Changed += OnStateDataChanged;

            // The history list is cleared first so entries of the previous element do not remain.
            ModificationHistoryControlViewModel.History.Clear();
            foreach (var item in colorArrangementData.MetaData.ModificationHistory)
            {
                ModificationHistoryControlViewModel.History.Add(item);
            }

            UpdateThumbnail();
            // An empty property name tells WPF bindings that every property may have changed.
            OnPropertyChanged(string.Empty);
        }
    }

    /// <summary>
    ///     Id of the <see cref="IColorArrangementData.MetaData" />
    /// </summary>
    public string Id => colorArrangementData != null
        ? colorArrangementData.Id.ToString().ToUpper()
        : string.Empty;

    /// <summary>
    ///     Name of the <see cref="IColorArrangementData.MetaData" />
    /// </summary>
    public string Name
    {
        get => colorArrangementMetaData?.Name ?? string.Empty;

        set
        {
            // Skips unchanged names so no empty transaction is recorded.
            if (colorArrangementMetaData == null || colorArrangementMetaData.Name == value) return;

            // ChangeIdentity runs inside the same lambda as the rename, so both happen under the
            // ElementName transaction.
            TransactionManagerHelper.UseTransaction(TransactionId.ElementName, () =>
            {
                // if reference was used from db, need to change it to a local element
                if (colorArrangementData.IsLocalAndAttached && colorArrangementMetaData.IsFromDb)
                    colorArrangementData.ChangeIdentity();

                // The assignment's value is the lambda's result, as UseTransaction here takes a
                // function.
                return colorArrangementMetaData.Name = value;
            });
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    ///     Description of the <see cref="IColorArrangementData.MetaData" />
    /// </summary>
    public string Description
    {
        // When the stored description is null or empty, the translated hint text for
        // CommentKEXPropsDiaTextBoxTip is returned instead.
        get => string.IsNullOrEmpty(colorArrangementMetaData?.Description)
            ? base.Translation[key: "CommentKEXPropsDiaTextBoxTip"].ToString()
            : colorArrangementMetaData.Description;

        set
        {
            // Unlike Name there is no equality check, so every assignment opens a transaction and
            // raises a notification.
            if (colorArrangementMetaData == null) return;

            TransactionManagerHelper.UseTransaction(TransactionId.ElementDescription,
                () => colorArrangementMetaData.Description = value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    ///     Firmware flag of the <see cref="IColorArrangementData.MetaData" />
    /// </summary>
    public bool IsFirmware
    {
        get => colorArrangementMetaData?.IsFirmware == true;
        set
        {
            if (colorArrangementMetaData == null) return;

            // Written directly, without a transaction; the thumbnail is refreshed afterwards.
            colorArrangementMetaData.IsFirmware = value;
            OnAutoPropertyChanged();
            UpdateThumbnail();
        }
    }

    /// <summary>
    /// The checkbox shows only when the PatternChangeable right is granted.
    /// </summary>
    public bool IsFirmwareCheckboxVisible => AccessSecurity.IsRightGranted(SecurityRights.PatternChangeable);

    /// <summary>
    ///     Returns true if the item comes from the local db
    /// </summary>
    public bool IsFromDb => colorArrangementMetaData?.IsFromDb == true;

    /// <summary>
    /// Shown only when the Builder right is granted.
    /// </summary>
    public bool IsShowPatterElementGuid => AccessSecurity.IsRightGranted(SecurityRights.Builder);

    /// <summary>
    ///     Return then Needles of the appropriate "stateData"
    /// </summary>
    public int Needles => stateData.NrOfNeedles;

    /// <summary>
    ///     Return then Rows of the appropriate "stateData"
    /// </summary>
    public int Rows => stateData.NrOfRows;

    /// <summary>
    ///     Gets or Sets the property 'ColorArrangementIsWarpSupported' and transforms a property
    ///     changed event
    /// </summary>
    public bool ColorArrangementIsWarpSupported
    {
        // The value lives on the data object, but the setter below is skipped when the metadata is
        // null.
        get => colorArrangementData.IsWarpSupported;
        set
        {
            if (colorArrangementMetaData == null) return;

            TransactionManagerHelper.UseTransaction(TransactionId.Common,
                () => colorArrangementData.IsWarpSupported = value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    ///     Gets the color of the <see cref="IColorArrangementData.MetaData" />
    /// </summary>
    public System.Windows.Media.Color ColorArrangementColor => colorArrangementMetaData.Color.Color;

    #endregion

    #region public methodes

    public void UpdateThumbnail()
    {
        // Stored bytes win; otherwise a thumbnail is rendered, but it is not written back to the
        // metadata, so it is rendered again on each call.
        ThumbnailData = colorArrangementMetaData.Thumbnail.ThumbnailData ?? CreateColorArrangementThumbnail();
    }

    #endregion

    #region private methodes

    private byte[] CreateColorArrangementThumbnail()
    {
        // Loads the template chosen by the project's TableColor before the state data renders
        // itself.
        var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
        templateManager.LoadSpezificTemplate(colorArrangementData.PatternProject.TableColor);

        // A null render result makes the method return null, leaving ThumbnailData null.
        var source = stateData.CreateThumbnail(new Dimension<int>(128, 128));
        if (source == null) return null;
        // Encodes the single rendered frame as an interlaced PNG into memory.
        var encoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
        encoder.Frames.Add(BitmapFrame.Create(source));
        using var stream = new MemoryStream();
        encoder.Save(stream);
        return stream.GetBuffer();
    }

    /// <summary>
    /// Enabled when the user picked an image or no bytes are stored; e.g. after a reset stores
    /// generated bytes with IsUserDefined false, it turns disabled.
    /// </summary>
    private bool OnThumbnailResetCommandCanExecute(object obj) =>
        colorArrangementMetaData.Thumbnail.IsUserDefined || colorArrangementMetaData.Thumbnail.ThumbnailData == null;

    /// <summary>
    /// Stores a freshly rendered thumbnail and clears IsUserDefined, so later UpdateThumbnail calls
    /// use these stored bytes.
    /// </summary>
    private void OnThumbnailResetCommandExecute()
    {
        if (colorArrangementMetaData != null)
        {
            colorArrangementMetaData.Thumbnail.ThumbnailData = CreateColorArrangementThumbnail();
            colorArrangementMetaData.Thumbnail.IsUserDefined = false;
        }

        UpdateThumbnail();
    }

    /// <summary>
    /// Shows a file dialog filtered to common image types; anything other than Ok leaves the
    /// thumbnail untouched.
    /// </summary>
    private void OnThumbnailBrowseCommandExecute()
    {
        var typeImage = base.Translation[key: "Properties_Pictures"].ToString();
        var endings = "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif";
        var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
        dialog.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter(typeImage, endings));
        var result = dialog.ShowDialog();

        if (result != Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            return;

        // load image
        try
        {   // read in and resize
            // Loads the chosen file scaled to 128×128; only NotSupportedException is caught, so
            // other load errors propagate.
            var img = BitmapSourceExtension.LoadSizedImage(dialog.FileName, 128, 128);
            colorArrangementData.MetaData.Thumbnail.ThumbnailData = img.ToByteArray();
            // Marking it user-defined keeps the reset command enabled so the user can revert to a
            // rendered thumbnail.
            colorArrangementData.MetaData.Thumbnail.IsUserDefined = true;

            UpdateThumbnail();

        }
        catch (NotSupportedException)
        {
            EventAggregator.Publish(new MessageBoxMessage
            {
                Title = base.Translation["NotSupportedImageFormatImageImportMessage"].ToString(),
                Text = base.Translation[key: "ImageImport_MessageBoxText_NotSupportedImageFormat"].ToString(),
                Image = MessageBoxMessageImage.Warning
            });
        }
    }

    /// <summary>
    ///     Raises the property changes belonging to a changed meta data property
    /// </summary>
    private void OnColorArrangementMetaDataChanged(object sender, EventArgs<ColorArrangementMetaDataProperties> e)
    {
        // Only Name, Description and Color are forwarded; other metadata changes raise no
        // notification here.
        switch (e.Argument)
        {
            case ColorArrangementMetaDataProperties.Name:
                OnPropertyChanged(() => Name);
                break;
            case ColorArrangementMetaDataProperties.Description:
                OnPropertyChanged(() => Description);
                break;

            case ColorArrangementMetaDataProperties.Color:
                OnPropertyChanged(() => ColorArrangementColor);
                break;
        }
    }

    private void OnColorBrowseCommandExecute()
    {
        if (colorArrangementData == null)
            return;

        // The dialog comes from dependency injection, starts at the current color and runs modally
        // over the main window.
        var dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
        dialog.SelectedColor = colorArrangementData.MetaData.Color.Color;
        dialog.DoModal(Application.Current.MainWindow);

        // Only Ok applies the color, under the ElementColor transaction; Cleanup below runs in
        // either case.
        if (dialog.ExitState == DialogExitState.Ok)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.ElementColor,
                () => colorArrangementData.MetaData.Color = new DataColor(dialog.SelectedColor));

            OnPropertyChanged(() => ColorArrangementColor);
        }

        dialog.Cleanup();
    }

    private void OnResetColorCommandExecute()
    {
        if (colorArrangementData == null)
            return;

        // Sets a color derived from the element's Id, outside any transaction and without raising
        // a notification itself; the view updates only if the metadata raises its Changed event.
        colorArrangementData.MetaData.Color = colorArrangementData.Id.ToColor();
    }

    private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
        // Off the UI thread the handler re-invokes itself synchronously on the UI dispatcher, so
        // the size check below always runs on the UI thread.
        if (!ApplicationSettings.UIDispatcher.CheckAccess())
            ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    OnStateDataChanged(sender, e);
                }));
        else if (e.Argument.Kind is StateDataChangedMessage.ChangeKind.SizeChanged)
        {
            // Only SizeChanged messages refresh Rows and Needles; other change kinds are ignored.
            OnPropertyChanged(() => Rows);
            OnPropertyChanged(() => Needles);
        }
    }

    #endregion
}
