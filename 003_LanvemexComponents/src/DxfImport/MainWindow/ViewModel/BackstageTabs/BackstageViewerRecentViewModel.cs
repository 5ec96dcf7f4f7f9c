/*
 * Keeps a recent-documents list for a backstage view in step with a shared recent-file list. The
 * constructor loads the list once and then subscribes for change notifications. Each load reads
 * the list, switches to the UI thread, and replaces the manager's contents, but only when the data
 * parses as XML.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Helpers;
using ActiproSoftware.Windows.DocumentManagement;
using System.Windows.Controls.Primitives;

namespace Phx.Components.DxfImport.MainWindow.ViewModel.BackstageTabs
{
	public class BackstageViewerRecentViewModel : BindingBase, ICleanup
	{
		public BackstageViewerRecentViewModel()
		{
			// Create a RecentDocumentManager object for the control to use as its source of recent document information
			this.RecentDocumentManager = new RecentDocumentManager { MaxFilteredDocumentCount = 20 };
			// The handler ignores its key argument. Calling it here fills the manager before the
			// first change notification arrives.
			this.OnRecentFileListChanged(InterProcessDataKey.RecentFileListDxfImportV2);
			this.InterProcessData.RegisterNotifyRecentFileListDxfImportV2(this.OnRecentFileListChanged);
		}

		public RecentDocumentManager RecentDocumentManager { get; set; }

		public void Cleanup()
		{
			this.InterProcessData.RegisterNotifyRecentFileListDxfImportV2(this.OnRecentFileListChanged);
		}

		public void ChangeLanguage()
		{
			// Raising a change notification for Translation makes bound text read it again after a
			// language switch.
			this.OnPropertyChanged(() => this.Translation);
		}

		private void OnRecentFileListChanged(InterProcessDataKey key)
		{
			// The list is read on the calling thread, and only the manager update is marshalled to
			// the UI thread.
			var recentFileList = this.InterProcessData.GetRecentFileListDxfImportV2();

			ThreadingHelper.SyncToUiThread(() =>
			{
				if (recentFileList != null)
				{
					var recentFileListString = recentFileList.ToString();
					// Data that is missing or fails to parse leaves the current list unchanged
					// rather than clearing it.
					if (XmlHelper.TryParseXElement(recentFileListString, out _))
					{
						this.RecentDocumentManager.Deserialize(recentFileListString);
					}
				}
			});
		}
	}
}
