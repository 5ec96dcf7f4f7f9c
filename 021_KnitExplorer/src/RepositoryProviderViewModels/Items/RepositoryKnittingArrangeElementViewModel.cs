/*
 * Wraps a repository module arrangement as a list item view model. It exposes the arrangement's
 * size, fabric type, metadata and timestamps for display, opens it in the external application on
 * a left double-click, and runs a modal properties dialog. Construction starts an asynchronous
 * metadata load guarded by a ManualResetEvent. AreMetaDataLoaded waits briefly on that event, and
 * the end of the load releases any waiters and refreshes every property. While the dialog is
 * editable, each data, metadata or thumbnail change is written straight back to the repository.
 */
using JetBrains.Annotations;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using Phx;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties;

namespace KnitExplorer.RepositoryProviderViewModels.Items;

public class RepositoryKnittingArrangeElementViewModel : RepositoryItemBaseViewModel
{
    public RepositoryKnittingArrangeElementViewModel(IRepositoryModuleArrangement repositoryModuleArrangement,
        RepositoryProviderViewModel providerViewModel)
        : base(repositoryModuleArrangement, providerViewModel)
        {
            // Assigned before InitializeRepositoryData because the load reads this property. That
            // method is async void, so the constructor returns before metadata loading has
            // finished.
            RepositoryModuleArrangement = repositoryModuleArrangement;
            InitializeRepositoryData();
        }

    public IRepositoryModuleArrangement RepositoryModuleArrangement { get; }

    [CanBeNull]
    public IModuleArrangementData ModuleArrangeElementData
    {
        get
        {
            // Returns the arrangement data when it is present. Otherwise it shows a warning naming
            // the item and returns null, so callers must null-check. Every read that finds no data
            // shows the warning again.
            var moduleArrangementData = RepositoryModuleArrangement.ModuleArrangementData;
            if(moduleArrangementData != null)
            {
                return moduleArrangementData;
            }

            var messageBoxText = $"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{DisplayName}";
            var messageBoxTitle = Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
            _ = PhxMessageBox.Show(messageBoxText, messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

            return null;
        }
    }

    public int? Width => RepositoryModuleArrangement.Width;

    public int? Height => RepositoryModuleArrangement.Height;

    public bool IsKw => RepositoryModuleArrangement.FabricType == FabricType.Kw;

    public override string Description => RepositoryModuleArrangement.Description;

    public override ImageSource DisplayBitmap => RepositoryModuleArrangement.Thumbnail;

    /// <summary>
    /// A missing date maps to DateTime.MinValue, so this property never yields null.
    /// </summary>
    public override DateTime DateLastModify => RepositoryModuleArrangement.DateLastModify ?? DateTime.MinValue;

    public override DateTime DateCreated => RepositoryModuleArrangement.DateCreated ?? DateTime.MinValue;

    public override string Author => RepositoryModuleArrangement.Author;

    public string Processor => RepositoryModuleArrangement.Processor;

    public string AppVersion => RepositoryModuleArrangement.AppVersion;

    public bool IsFileVersionIncompatible
    {
        // The item's schema is compared with the current storage schema on every read. A positive
        // result marks the file as incompatible, which also makes CanEditProperties false.
        get
            => DependencyInjectionFactory.GetInstance<IStorageSchema>().CompareToCurrent(RepositoryModuleArrangement.FileSchema) > 0;
    }

    public ModuleTypes ModuleType => ModuleTypes.Undefined;

    public ModuleSubTypes ModuleSubType => ModuleSubTypes.Undefined;

    /// <summary>
    /// A missing dimension becomes int.MinValue. For example, Width 40 with a null Height gives a
    /// size of (40, int.MinValue).
    /// </summary>
    public override RepositoryObjectSize ObjectSize => new(Width ?? int.MinValue, Height ?? int.MinValue);

    /// <summary>
    /// Blocks for up to 1000 ms on the load event. It returns false if loading is still running
    /// after that time. Once loading has ended the field is null, so this returns true without
    /// waiting.
    /// </summary>
    public bool AreMetaDataLoaded => loadMetaDataLock?.WaitOne(1000) ?? true;

    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
        if(e.ChangedButton != MouseButton.Left)
        {
            return;
        }

        // In design mode only pattern elements may be opened, so a message is shown instead of
        // launching the application.
        if(MainWindowKnitExplorerViewModel.IsDesign)
        {
            _ = PhxMessageBox.Show(Translation["KnitExplorer_Label_OpenOnlyPatternElements"].ToString());
            return;
        }

        // Launches the external application with the open-pattern start option followed by this
        // item's ItemId.
        ProcessStarter.StartPhxApp($"-{StartOptions.PhxAppOpenPattern}:{ItemId}");
    }

    public override bool CanEditProperties => !IsFileVersionIncompatible;

    internal void EditProperties()
    {
        // Read once into a local, because each read of ModuleArrangeElementData can show a warning
        // box.
        var knittingArrangeElementData = ModuleArrangeElementData;
        if(knittingArrangeElementData != null)
        {
            // Saves the current override cursor so it can be restored after the wait cursor.
            var cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // Firmware items always open the dialog read-only.
            var isReadOnly = IsFirmware;
            // set readonly in shared containers when share is offline.
            if(false /* other version: RepositoryModuleArrangement.RepositoryKind == RepositoryKind.ShareContainer (no such repository kind here) */)
            {
                if(ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    isReadOnly = true;
                }
            }

            // Captured so that a read-only change made through the dialog triggers a full property
            // refresh afterwards.
            var readOnlyStateBefore = RepositoryModuleArrangement.IsReadOnly;

            var knittingArrangeElementPropertiesDialog = DependencyInjectionFactory.GetInstance<IKnittingArrangeElementPropertiesDialog>();
            knittingArrangeElementPropertiesDialog.Init(knittingArrangeElementData, isReadOnly, RepositoryModuleArrangement);

            // Handlers are attached only for editable sessions. They are local functions capturing
            // knittingArrangeElementData, so the same delegates can be detached after the dialog
            // closes.
            if(!isReadOnly)
            {
                // if we get update events notify changes (for thumbnail changes, events are only send on generate new thumbnail)
                knittingArrangeElementData.MetaData.Changed += MetaData_Changed;
                knittingArrangeElementData.Changed += Data_Changed;
                // we need to check changes of thumbnail too
                knittingArrangeElementData.MetaData.Thumbnail.Changed += Thumbnail_Changed;
            }

            knittingArrangeElementPropertiesDialog.IsReadOnly = isReadOnly;

            // Restored before DoModal, because the modal call blocks until the dialog is closed.
            Mouse.OverrideCursor = cursor;
            knittingArrangeElementPropertiesDialog.DoModal(System.Windows.Application.Current.MainWindow);

            // Detaching after the dialog stops later changes to the data object from still being
            // written to the repository.
            if(!isReadOnly)
            {
                knittingArrangeElementData.MetaData.Changed -= MetaData_Changed;
                knittingArrangeElementData.Changed -= Data_Changed;
                knittingArrangeElementData.MetaData.Thumbnail.Changed -= Thumbnail_Changed;
            }
            if (readOnlyStateBefore != RepositoryModuleArrangement.IsReadOnly)
            {
                OnAllPropertiesChanged();
            }
        }

        void Thumbnail_Changed(object sender, EventArgs<ThumbnailProperties> e)
            => UpdateElementToRepository();

        void Data_Changed(object sender, EventArgs<ModuleArrangementDataProperties> e)
            => UpdateElementToRepository();

        void MetaData_Changed(object sender, EventArgs<ModuleArrangementMetaDataProperties> e)
            => UpdateElementToRepository();

        void UpdateElementToRepository()
        {
            // All three handlers are detached while saving, so any change events raised during
            // SetModuleArrangementData cannot re-enter this method. They are reattached
            // afterwards.
            knittingArrangeElementData.MetaData.Changed -= MetaData_Changed;
            knittingArrangeElementData.MetaData.Thumbnail.Changed -= Thumbnail_Changed;
            knittingArrangeElementData.Changed -= Data_Changed;

            var result = RepositoryModuleArrangement.SetModuleArrangementData(knittingArrangeElementData);
            // A failed save is reported through the provider view model under an editing-error
            // title. The handlers are reattached in either case, so later edits still try to save.
            if(result != RepositoryProviderResult.Success)
            {
                ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
            }

            knittingArrangeElementData.MetaData.Changed += MetaData_Changed;
            knittingArrangeElementData.MetaData.Thumbnail.Changed += Thumbnail_Changed;
            knittingArrangeElementData.Changed += Data_Changed;
        }
    }

    private async void InitializeRepositoryData()
    {
        // Starts unsignaled, so AreMetaDataLoaded waits until loading ends.
        loadMetaDataLock = new ManualResetEvent(false);
        try
        {
            await RepositoryModuleArrangement.LoadMetaDataAsync();
        }
        catch (Exception)
        {
            // Loading failed; the event below is still set so that waiting callers are released.
        }
        // Signals the event and then clears the field, so later AreMetaDataLoaded calls return
        // true immediately.
        if (loadMetaDataLock != null)
        {
            _ = loadMetaDataLock.Set();
            loadMetaDataLock = null;
        }

        // Refreshes all bindings so they pick up the loaded metadata. This also runs after a
        // failed load.
        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Non-null only while the metadata load is still running.
    /// </summary>
    private ManualResetEvent loadMetaDataLock;
}
