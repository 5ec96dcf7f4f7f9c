/*
 * Wraps one repository color arrangement item so the explorer can show, open and edit it. The
 * constructor stores the repository object and starts loading its metadata in the background; a
 * ManualResetEvent marks when that load has finished, and AreMetaDataLoaded waits on it. Most
 * properties pass straight through to the repository object, with missing dates and sizes replaced
 * by minimum values. A left double-click starts the external application on this item, and
 * EditProperties opens a modal properties dialog that writes each change back to the repository
 * while the dialog is open.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using JetBrains.Annotations;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.ColorArrangeElement.ColorArrangeElementProperties;
using Phx.Components.UI.Dialogs.Common;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace KnitExplorer.RepositoryProviderViewModels.Items;

public class RepositoryColorArrangementViewModel : RepositoryItemBaseViewModel
{
    #region Field(s)

    /// <summary>ManualResetEvent to block the MetaData read-access.</summary>
    private ManualResetEvent loadMetaDataLock;

    #endregion Field(s)

    #region Constructor(s)

    [SuppressMessage("ReSharper", "HeapView.ClosureAllocation", Justification = "Constructor")]
    public RepositoryColorArrangementViewModel(
        Phx.Components.Data.IRepositoryColorArrangement repositoryColorArrangement,
        RepositoryProviderViewModel providerViewModel)
        : base(repositoryColorArrangement, providerViewModel)
    {
        // Must be assigned before InitializeRepositoryData runs, because that method reads this
        // property before its first await.
        this.RepositoryColorArrangement = repositoryColorArrangement;
        this.InitializeRepositoryData();
    }

    #endregion Constructor(s)

    #region Properties

    public Phx.Components.Data.IRepositoryColorArrangement RepositoryColorArrangement { get; }

    /// <summary>Gets a copy of the color arrangement element.</summary>
    [CanBeNull]
    public IColorArrangementData ColorArrangeElementData
    {
        get
        {
            // When the repository returns no data, the user gets a warning naming this item and
            // the getter returns null, so every caller has to check for null.
            var data = this.RepositoryColorArrangement.ColorArrangementData;
            if (data != null)
            {
                return data;
            }

            string message = $"{this.Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{this.DisplayName}";
            var title = this.Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
            PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }
    }

    /// <summary>Gets the Module width, if this module has a fixed size.</summary>
    public int? Width
    {
        get { return this.RepositoryColorArrangement.Width; }
    }

    /// <summary>Gets the Module height, if this module has a fixed size.</summary>
    public int? Height
    {
        get { return this.RepositoryColorArrangement.Height; }
    }

    /// <summary>Gets a value indicating whether this is a knitwear module.</summary>
    public bool IsKw
    {
        // True only for the Kw fabric type.
        get { return this.RepositoryColorArrangement.FabricType == FabricType.Kw; }
    }

    public ModuleTypes ModuleType
    {
        // Always Undefined for color arrangements, whatever the repository item holds.
        get { return ModuleTypes.Undefined; }
    }

    public ModuleSubTypes ModuleSubType
    {
        get { return ModuleSubTypes.Undefined; }
    }

    /// <summary>Gets the description of the module.</summary>
    public override string Description
    {
        get
        {
            return this.RepositoryColorArrangement.Description;
        }
    }

    public override ImageSource DisplayBitmap
    {
        get { return this.RepositoryColorArrangement.Thumbnail; }
    }

    /// <summary>Gets the Modified Date.</summary>
    public override DateTime DateLastModify
    {
        get
        {
            // A missing date becomes DateTime.MinValue, so the date columns can still sort and
            // compare.
            return this.RepositoryColorArrangement.DateLastModify ?? DateTime.MinValue;
        }
    }

    /// <summary>Gets the Create Date.</summary>
    public override DateTime DateCreated
    {
        get
        {
            return this.RepositoryColorArrangement.DateCreated ?? DateTime.MinValue;
        }
    }

    /// <summary>Gets the author</summary>
    public override string Author
    {
        get
        {
            return this.RepositoryColorArrangement.Author;
        }
    }

    public string Processor
    {
        get
        {
            return this.RepositoryColorArrangement.Processor;
        }
    }

    public string AppVersion
    {
        get
        {
            return this.RepositoryColorArrangement.AppVersion;
        }
    }

    public bool IsFileVersionIncompatible
    {
        get
        {
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // A result greater than zero from CompareToCurrent marks the item's schema as
            // incompatible, and CanEditProperties then blocks editing.
            return storageSchema.CompareToCurrent(this.RepositoryColorArrangement.FileSchema) > 0;
        }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// A missing width or height becomes int.MinValue, so a module without a fixed size still gets
    /// a RepositoryObjectSize.
    /// </summary>
    public override RepositoryObjectSize ObjectSize =>
        new RepositoryObjectSize(this.Width ?? int.MinValue, this.Height ?? int.MinValue);

    public bool AreMetaDataLoaded
    {
        // Waits at most 1000 ms and returns false if the load is still running. After loading the
        // field is null, so the result is true at once.
        get { return this.loadMetaDataLock?.WaitOne(1000) ?? true; }
    }

    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left)
        {
            return;
        }

        // In design mode only a message is shown and nothing is launched.
        if (MainWindowKnitExplorerViewModel.IsDesign)
        {
            PhxMessageBox.Show(this.Translation["KnitExplorer_Label_OpenOnlyPatternElements"].ToString());
            return;
        }

        StartOptions startOption = StartOptions.ColorArrange;
        // The enum name becomes part of the argument: "-ColorArrange:" followed by this item's
        // ItemId.
        string argPhxApp = "-" + startOption + ":" + ItemId;
        ProcessStarter.StartPhxApp(argPhxApp);
    }

    public override bool CanEditProperties => !this.IsFileVersionIncompatible;

    internal void EditProperties()
    {
        var colorArrangeElementData = this.ColorArrangeElementData;
        if (colorArrangeElementData == null)
        {
            return;
        }

        // Keeps the current cursor override so it can be put back before the dialog opens, so the
        // wait cursor covers only the setup.
        var watch = Mouse.OverrideCursor;

        Mouse.OverrideCursor = Cursors.Wait;

        // Firmware items are always read-only. Share items are also read-only while the share is
        // offline or needs to be synchronized.
        bool isReadOnly = this.IsFirmware;
        if (((IRepositoryItemBase)this.RepositoryColorArrangement).RepositoryKind == RepositoryKind.Share)
        {
            if (this.ProviderViewModel.RepositoryProvider.IsShareOffline || 
                this.ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired)
            {
                isReadOnly = true;
            }
        }

        // Saved so that a change in read-only state caused by the dialog can be detected
        // afterwards.
        var prevIsReadOnly = ((IRepositoryItemBase)this.RepositoryColorArrangement).IsReadOnly;

        IColorArrangeElementPropertiesDialog colorArrangePropertiesDialog = DependencyInjectionFactory
            .GetInstance<IColorArrangeElementPropertiesDialog>();

        colorArrangePropertiesDialog.Init(colorArrangeElementData, isReadOnly, this.RepositoryColorArrangement);

        // In read-only mode no handlers are attached, so nothing the dialog does is written back.
        if (!isReadOnly)
        {
            // Do not attach the event handlers if opened reada-only
            colorArrangeElementData.MetaData.Changed += OnColorArrangePropertiesDialogOnMetaDataChanged;
            colorArrangeElementData.MetaData.Thumbnail.Changed += OnColorArrangePropertiesDialogOnThumbnailChanged;
            colorArrangeElementData.Changed += OnColorArrangePropertiesDialogOnChanged;
        }

        colorArrangePropertiesDialog.IsReadOnly = isReadOnly;
        Mouse.OverrideCursor = watch;

        // Blocks until the dialog closes, so the handlers attached above are active only while it
        // is open.
        colorArrangePropertiesDialog.DoModal(null, false);

        if (!isReadOnly)
        {
            // Detached after the dialog closes so that later changes to the same data object no
            // longer reach the repository.
            colorArrangeElementData.MetaData.Changed -= OnColorArrangePropertiesDialogOnMetaDataChanged;
            colorArrangeElementData.MetaData.Thumbnail.Changed -= OnColorArrangePropertiesDialogOnThumbnailChanged;
            colorArrangeElementData.Changed -= OnColorArrangePropertiesDialogOnChanged;
        }

        // A different read-only state after the dialog means the displayed content may be stale,
        // so every bound property is raised again.
        if (prevIsReadOnly != ((IRepositoryItemBase)this.RepositoryColorArrangement).IsReadOnly)
        {
            // unregistered storage may changed to readonlystorage or the other way round, reload the module
            // since contents displayed do not change if local shared elements has local changes TFS 215692
            this.OnAllPropertiesChanged();
        }

        // The three handlers only adapt their different event argument types. All of them lead to
        // the same write-back routine.
        void OnColorArrangePropertiesDialogOnChanged(object sender, EventArgs<ColorArrangementDataProperties> e)
        {
            OnColorArrangePropertiesDialogOnColorArrangePropertiesDialogChanged();
        }

        void OnColorArrangePropertiesDialogOnThumbnailChanged(object sender, EventArgs<ThumbnailProperties> e)
        {
            OnColorArrangePropertiesDialogOnColorArrangePropertiesDialogChanged();
        }

        void OnColorArrangePropertiesDialogOnMetaDataChanged(object sender, EventArgs<ColorArrangementMetaDataProperties> e)
        {
            OnColorArrangePropertiesDialogOnColorArrangePropertiesDialogChanged();
        }

        void OnColorArrangePropertiesDialogOnColorArrangePropertiesDialogChanged()
        {
            //// Unregister to avoid a recusive call of the handler because the Thumbnail will be set by the 'SetColorArrangementData'
            colorArrangeElementData.MetaData.Changed -= OnColorArrangePropertiesDialogOnMetaDataChanged;
            colorArrangeElementData.Changed -= OnColorArrangePropertiesDialogOnChanged;
            colorArrangeElementData.MetaData.Thumbnail.Changed -= OnColorArrangePropertiesDialogOnThumbnailChanged;

            // Writes the whole data object back, not only the changed part. A failure is reported
            // through the provider's error handling with an editing-error title.
            var result = this.RepositoryColorArrangement.SetColorArrangementData(colorArrangeElementData);
            if (result != RepositoryProviderResult.Success)
            {
                this.ProviderViewModel.HandleErrorsInProviderActions(result, this.Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
            }

            // Attached again whether or not the save succeeded, so later edits in the dialog are
            // still written back.
            colorArrangeElementData.Changed += OnColorArrangePropertiesDialogOnChanged;
            colorArrangeElementData.MetaData.Changed += OnColorArrangePropertiesDialogOnMetaDataChanged;
            colorArrangeElementData.MetaData.Thumbnail.Changed += OnColorArrangePropertiesDialogOnThumbnailChanged;
        }
    }

    private async void InitializeRepositoryData()
    {
        // Created before the first await, so the event already exists when the constructor returns
        // and AreMetaDataLoaded waits on it instead of returning true too early.
        this.loadMetaDataLock = new ManualResetEvent(false);
        try
        {
            await this.RepositoryColorArrangement.LoadMetaDataAsync();
        }
        catch (Exception)
        {
            // Loading failed; the event below is still set so that waiting callers are released.
        }

        // Setting the event releases any thread waiting in AreMetaDataLoaded. Clearing the field
        // afterwards lets later calls return true without waiting.
        if (this.loadMetaDataLock != null)
        {
            this.loadMetaDataLock.Set();
            this.loadMetaDataLock = null;
        }

        // Raised after loading whether or not it succeeded, so bindings read the description,
        // thumbnail and dates again.
        this.OnAllPropertiesChanged();
    }

    #endregion Methods
}
