/*
 * Presents one repository yarn texture in the explorer: it exposes the texture's metadata as
 * properties and opens its properties dialog on a left double-click. The constructor loads the
 * metadata synchronously; the ManualResetEvent around that load has been set and released before
 * construction finishes. EditProperties first verifies fabric view support, then runs the dialog
 * through a wrapper view model. After OK on a non-firmware texture, it saves the data back with an
 * incremented Variant, but only when the repository is not a share that is offline or needs
 * synchronizing.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using JetBrains.Annotations;

using KnitExplorer.RepositoryProviderViewModels.Helpers;

using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Native;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace KnitExplorer.RepositoryProviderViewModels.Items
{
    public class RepositoryYarnTextureViewModel : RepositoryItemBaseViewModel
    {
        /// <summary>
        /// Exists only inside InitializeRepositoryData and is null afterwards.
        /// </summary>
        private ManualResetEvent loadMetaDataLock;

        public RepositoryYarnTextureViewModel([NotNull] IRepositoryYarnTexture repositoryYarnTexture, RepositoryProviderViewModel providerViewModel)
            : base(repositoryYarnTexture, providerViewModel)
        {
            RepositoryYarnTexture = repositoryYarnTexture;
            InitializeRepositoryData();
        }


        #region public properties

        public IRepositoryYarnTexture RepositoryYarnTexture { get; }

        [CanBeNull]
        public IYarnTextureData YarnTextureData
        {
            get
            {
                // The property pattern matches any non-null texture. When the texture is null,
                // every read shows a warning naming the item, so callers read it once into a local
                // as EditProperties does.
                if (RepositoryYarnTexture.YarnTexture is { } yarnTextureData)
                {
                    return yarnTextureData;
                }
                var message = $"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{DisplayName}";
                var title = Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();

                PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }
        }

        public override string Description => RepositoryYarnTexture.Description;

        public string Composition => RepositoryYarnTexture.Composition;

        public override ImageSource DisplayBitmap => RepositoryYarnTexture.Thumbnail;

        /// <summary>
        /// Missing dates are reported as DateTime.MinValue rather than null.
        /// </summary>
        public override DateTime DateLastModify => RepositoryYarnTexture.DateLastModify ?? DateTime.MinValue;

        public override DateTime DateCreated => RepositoryYarnTexture.DateCreated ?? DateTime.MinValue;

        public override string Author => RepositoryYarnTexture.Author;

        public string Processor => RepositoryYarnTexture.Processor;

        public string AppVersion => RepositoryYarnTexture.AppVersion;

        /// <summary>
        /// Each texture always counts as size 1 by 1.
        /// </summary>
        public override RepositoryObjectSize ObjectSize => new RepositoryObjectSize(1, 1);

        /// <summary>
        /// With no event, the result is true; otherwise it waits up to one second and reports
        /// whether the event was signalled.
        /// </summary>
        public bool AreMetaDataLoaded => loadMetaDataLock?.WaitOne(TimeSpan.FromSeconds(1)) ?? true;

        public ModuleTypes ModuleType => ModuleTypes.Undefined;

        public ModuleSubTypes ModuleSubType => ModuleSubTypes.Undefined;

        #endregion


        #region public methods

        public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return; // only react on left double click
            }

            EditProperties();
        }

        #endregion


        #region protected and private methods

        public override bool CanEditProperties => true;

        /// <summary>
        /// Returns at once when the texture data cannot be read, after YarnTextureData has already
        /// warned the user.
        /// </summary>
        internal void EditProperties()
        {
            IYarnTextureData yarnTextureData = YarnTextureData;

            if (yarnTextureData != null)
            {
                // set cursor to wait and activate yarntexture dialog
                Cursor overrideCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                FabricViewCheckResult fabricViewCheckResult = DependencyInjectionFactory.GetInstance<IFabricView2Check>().Verify2();
                // Fail and NoDirectXGraphicCard share one message and CrashOnTestInit has its own;
                // the cursor is restored before each message box, and any other result continues
                // to the dialog.
                switch (fabricViewCheckResult)
                {
                    case FabricViewCheckResult.Fail:
                    case FabricViewCheckResult.NoDirectXGraphicCard:
                        Mouse.OverrideCursor = overrideCursor;
                        PhxMessageBox.Show(Translation["FabricViewNotSupportedByGraphicBoardMessage"].ToString());
                        return;
                    case FabricViewCheckResult.CrashOnTestInit:
                        Mouse.OverrideCursor = overrideCursor;
                        PhxMessageBox.Show(Translation["FabricViewCrashOnTestInitMessage"].ToString());
                        return;
                }

                IYarnTexturePropertiesDialog propertiesDialog = DependencyInjectionFactory.GetInstance<IYarnTexturePropertiesDialog>();
                // Check if item is in Shared folder and if it is in read only modus
                bool isFirmware = yarnTextureData.MetaData.IsFirmware;
                bool isReadOnly = RepositoryYarnTexture.IsReadOnly;
                // An offline or unsynchronized share makes the dialog open with isFirmware true,
                // the same as for firmware textures.
                if (RepositoryItem.RepositoryKind == RepositoryKind.Share && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
                {
                    isFirmware = true;
                }

                // Once ViewModelFactory.GetYarnTextureWrapperViewModel() is called, the ViewModel is put into a collection and is only removed from there
                // after the next garbage collection, which would call the destructor... But it will never do that, because it's put into the collection,
                // keeping a reference, and therefore the ViewModel stays loaded long after it has served its purpose.
                // But we still want to use a cached ViewModel internal (during OnBoard render) if possible.
                IYarnTextureViewModel wrapperViewModel = Factory.GetYarnTextureWrapperViewModel(yarnTextureData);
                // The wrapper view model, the firmware flag and the repository item are handed
                // over before the dialog is shown.
                propertiesDialog.Init(wrapperViewModel, true, isFirmware, RepositoryItem);

                Mouse.OverrideCursor = overrideCursor;
                // show dialog and return new YarnTextureData if dataset has been changed
                propertiesDialog.DoModal(Application.Current.MainWindow, false);
                // The texture's own firmware flag is checked here, not the forced local, so an OK
                // on a share that is reachable still saves below.
                if (propertiesDialog.ExitState == DialogExitState.OK && !yarnTextureData.MetaData.IsFirmware)
                {
                    // When the dialog changed the read-only flag, all bindings are refreshed even
                    // if nothing is saved.
                    if (isReadOnly != RepositoryYarnTexture.IsReadOnly)
                    {
                        OnAllPropertiesChanged();
                    }

                    // Nothing is written back while a share is offline or needs synchronizing.
                    if (RepositoryItem.RepositoryKind != RepositoryKind.Share || (!ProviderViewModel.RepositoryProvider.IsShareOffline && !ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
                    {
                        // WFST-744: Set Variant as workaround to be able to distinguish between saved yarntextures
                        yarnTextureData.MetaData.Variant++;
                        // Variant rises by one on each save, for example from 3 to 4. A failed
                        // save is reported through HandleErrorsInProviderActions, and the
                        // properties are refreshed anyway.
                        RepositoryProviderResult result = RepositoryYarnTexture.SetYarnTextureData(yarnTextureData);

                        if (result != RepositoryProviderResult.Success)
                        {
                            ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
                        }

                        OnAllPropertiesChanged();
                    }
                }

                // Both objects are cleaned up whether or not the dialog ended with OK.
                propertiesDialog.Cleanup();
                wrapperViewModel.CleanupForStandalone();
            }
        }

        private void InitializeRepositoryData()
        {
            // The event starts unsignalled, is signalled once LoadMetaData returns and is then
            // dropped, so AreMetaDataLoaded afterwards returns true without waiting.
            loadMetaDataLock = new ManualResetEvent(false);

            RepositoryYarnTexture.LoadMetaData();

            if (loadMetaDataLock != null)
            {
                loadMetaDataLock.Set();
                loadMetaDataLock = null;
            }

            OnAllPropertiesChanged();
        }
        #endregion
    }
}
