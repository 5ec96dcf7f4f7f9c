/*
 * Keeps two recent lists, files and folders, in step with data shared between processes. The
 * constructor loads each list once by calling its change handler directly, then registers both
 * handlers for later notifications. Cleanup unregisters the same two handlers. Each handler reads
 * the XML on the thread that calls it, then deserializes it into its RecentDocumentManager on the
 * UI thread. Recent .sdpf files are dropped unless the RemoteCollaboration feature is enabled.
 */
#region allowed using
using ActiproSoftware.Windows.DocumentManagement;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricShared.Enums;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Model;
using Phx.Components.UI.RecentViews.ViewModel;
using Dalranix.Stnwpf.UI.PrimitivesAndControls.Dialogs.CustomMessageBox;
using Dalranix.Stnwpf.UI.PrimitivesAndControls.Dialogs.CustomMessageBox.Model;
using System;
using System.Linq;
using System.Xml.Linq;
using Phx;
using Phx.CockpitLib;
using Phx.NetStandardLib;
using Phx.Components.Data;
using Phx.Framework;
#endregion allowed using

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.BackstageTabs
{
    public class BackstageViewerRecentViewModel : BindingBase,
        ICleanup
    {
        #region Constructors

        public BackstageViewerRecentViewModel()
        {
            // Both managers cap the filtered documents at 20.
            RecentDocumentManager = new RecentDocumentManager { MaxFilteredDocumentCount = 20 };
            RecentFolderManager = new RecentDocumentManager { MaxFilteredDocumentCount = 20 };
            
            // The key argument is ignored by the handlers, so the constructor can reuse them for
            // the first load.
            OnRecentFileListChanged(Phx.Components.Data.InterProcessDataKey.RecentFileListV3);
            OnRecentLocationListChanged(Phx.Components.Data.InterProcessDataKey.RecentLocationList2V2);

            // These registrations stay in place until Cleanup removes them.
            InterProcessData.RegisterNotifyRecentFileListV3(OnRecentFileListChanged);
            InterProcessData.RegisterNotifyRecentLocationList2V2(OnRecentLocationListChanged);
        }

        #endregion

        #region public Object Interface

        public RecentDocumentManager RecentDocumentManager { get; set; }

        public RecentDocumentManager RecentFolderManager { get; set; }

        public void Cleanup()
        {
            InterProcessData.UnregisterNotifyRecentFileListV3(OnRecentFileListChanged);
            InterProcessData.UnregisterNotifyRecentLocationList2V2(OnRecentLocationListChanged);
        }

        /// <summary>
        /// Raises PropertyChanged for Translation, so bindings re-read their texts after a language
        /// switch.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        #endregion

        private void OnRecentFileListChanged(InterProcessDataKey key)
        {
            // The data is read before the switch to the UI thread, and the closure captures that
            // snapshot.
            var recentFileList = InterProcessData.GetRecentFileListV3();

            ThreadingHelper.SyncToUiThread(() =>
            {
                // When no list is stored, the manager keeps its current documents.
                if (recentFileList != null)
                {
                    var xmlString = recentFileList.ToString(SaveOptions.None);
                    RecentDocumentManager.Deserialize(xmlString);
                    // Check, if Data Coordination (SDPF) is licensed
                    foreach (IDocumentReference documentReference in RecentDocumentManager.Documents.ToArray())
                    {
                        // The check ignores case, so "/plans/Site.SDPF" is removed too. The
                        // feature flag is checked again for each document.
                        if (documentReference.Location.AbsolutePath.EndsWith(".sdpf", StringComparison.OrdinalIgnoreCase)
                            && (!Features.IsFeatureEnabled(FeatureKind.RemoteCollaboration)))
                        {
                            // This remove is allowed inside the loop because the loop walks the
                            // array from ToArray, not the live Documents collection.
                            RecentDocumentManager.Documents.Remove(documentReference);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Works like the file handler, but it never filters the folder list.
        /// </summary>
        private void OnRecentLocationListChanged(InterProcessDataKey key)
        {
            var recentLocationList = InterProcessData.GetRecentLocationList2V2();

            ThreadingHelper.SyncToUiThread(() =>
            {
                if (recentLocationList != null)
                {
                    var xmlString = recentLocationList.ToString(SaveOptions.None);
                    RecentFolderManager.Deserialize(xmlString);
                }
            });
        }

    }
}
