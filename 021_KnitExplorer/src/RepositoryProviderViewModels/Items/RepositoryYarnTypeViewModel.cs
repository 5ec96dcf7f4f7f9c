/*
 * Presents a repository yarn type in the explorer, passing metadata such as dates, author and
 * thumbnail straight through from the repository item. The constructor loads metadata
 * synchronously, so the wait handle is gone by the end of construction. A left double-click opens
 * the properties dialog through EditProperties. It reads the yarn data once, checks fabric view
 * support and shows the dialog modally. On a positive exit, for non-firmware data outside an
 * offline or unsynchronized share, it raises the data's Variant and writes the data back.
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
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace KnitExplorer.RepositoryProviderViewModels.Items
{
	public class RepositoryYarnTypeViewModel : RepositoryItemBaseViewModel
	{
		/// <summary>
		/// Exists only while InitializeRepositoryData runs and is null afterwards, so
		/// AreMetaDataLoaded then returns true without waiting.
		/// </summary>
		private ManualResetEvent loadMetaDataLock;

		public RepositoryYarnTypeViewModel(IRepositoryYarnType repositoryYarnType, RepositoryProviderViewModel providerViewModel)
			: base(repositoryYarnType, providerViewModel)
		{
			RepositoryYarnType = repositoryYarnType;

			InitializeRepositoryData();
		}

		public IRepositoryYarnType RepositoryYarnType { get; }

		[CanBeNull]
		public IYarnTypeData YarnTypeData
		{
			get
			{
				// Every read that gets null shows a modal warning, so EditProperties reads this
				// once into a local.
				IYarnTypeData yarnTypeData = RepositoryYarnType.YarnType;

				if (yarnTypeData == null)
				{
					string message = $"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{DisplayName}";
					string title = Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();

					PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
				}

				return yarnTypeData;
			}
		}

		public override string Description => RepositoryYarnType.Description;

		public string Composition => RepositoryYarnType.Composition;

		public override ImageSource DisplayBitmap => RepositoryYarnType.Thumbnail;

		/// <summary>
		/// A missing date becomes DateTime.MinValue.
		/// </summary>
		public override DateTime DateLastModify => RepositoryYarnType.DateLastModify ?? DateTime.MinValue;

		public override DateTime DateCreated => RepositoryYarnType.DateCreated ?? DateTime.MinValue;

		public override string Author => RepositoryYarnType.Author;

		public string Processor => RepositoryYarnType.Processor;

		public string AppVersion => RepositoryYarnType.AppVersion;

		/// <summary>
		/// Yarn types have a fixed size of 1 x 1, shown as "1 x 1".
		/// </summary>
		public override RepositoryObjectSize ObjectSize => new RepositoryObjectSize(1, 1);

		/// <summary>
		/// Waits up to one second for the load handle; with no handle it reports true.
		/// </summary>
		public bool AreMetaDataLoaded => loadMetaDataLock?.WaitOne(1000) ?? true;

		public ModuleTypes ModuleType => ModuleTypes.Undefined;

		public ModuleSubTypes ModuleSubType => ModuleSubTypes.Undefined;

		public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}

			EditProperties();
		}


		public override bool CanEditProperties
		{
			get { return true; }
		}

		/// <summary>
		/// Editiere die Eigenschaften (Edit Properties)
		/// </summary>
		internal void EditProperties()
		{
			IYarnTypeData yarnTypeData = YarnTypeData;

			if (yarnTypeData == null)
			{
				return;
			}

			// The wait cursor is restored on each early return that follows, and before the modal
			// dialog opens.
			Cursor prevCursor = Mouse.OverrideCursor;

			Mouse.OverrideCursor = Cursors.Wait;

			IFabricView2Check test = DependencyInjectionFactory.GetInstance<IFabricView2Check>();
			var testResult = test.Verify2();

			// Only the two named failures stop here; any other result that is not Success still
			// goes on to the dialog.
			if (testResult != FabricViewCheckResult.Success)
			{
				if (testResult == FabricViewCheckResult.NoDirectXGraphicCard)
				{
					Mouse.OverrideCursor = prevCursor;
					PhxMessageBox.Show(Translation["FabricViewNotSupportedByGraphicBoardMessage"].ToString());
					return;
				}

				if (testResult == FabricViewCheckResult.CrashOnTestInit)
				{
					Mouse.OverrideCursor = prevCursor;
					PhxMessageBox.Show(Translation["FabricViewCrashOnTestInitMessage"].ToString());
					return;
				}
			}

			bool isReadOnly = RepositoryYarnType.IsReadOnly;
			IYarnTypePropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IYarnTypePropertiesDialog>();

			bool isFirmware = yarnTypeData.MetaData.IsFirmware;

			// An offline share, or one that needs synchronization, is passed to the dialog as
			// firmware.
			if (RepositoryItem.RepositoryKind == RepositoryKind.Share)
			{
				if (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired)
				{
					isFirmware = true;
				}
			}

			var yarnTypeViewModel = ViewModel.Factory.GetYarnTypeWrapperViewModel(yarnTypeData);

			dialog.Init(yarnTypeViewModel, true, isFirmware, this.RepositoryItem);

			Mouse.OverrideCursor = prevCursor;

			(dialog as IDialogBase).DoModal(Application.Current.MainWindow, false);

			// Nothing is saved after a dialog that did not exit positively, or for firmware data,
			// judged by the data's own flag rather than the local isFirmware.
			if ((dialog as IDialogBase).ExitState == DialogExitState.Positive && (yarnTypeData.MetaData.IsFirmware == false))
			{
				// A change in read-only state is refreshed even when the data is not saved below.
				if (isReadOnly != RepositoryYarnType.IsReadOnly)
				{
					OnAllPropertiesChanged();
				}

				if (RepositoryItem.RepositoryKind != RepositoryKind.Share || (!ProviderViewModel.RepositoryProvider.IsShareOffline && !ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
				{
					// Variant is raised by one before SetYarnTypeData, for example from 3 to 4 on
					// each saved edit.
					yarnTypeData.MetaData.Variant++;

					RepositoryYarnType.SetYarnTypeData(yarnTypeData);
					OnAllPropertiesChanged();
				}
			}

			((ICleanup)dialog).Cleanup();

			// Runs after the dialog's own cleanup on every close, whatever the exit state.
			yarnTypeViewModel.CleanupForStandalone();
		}

		private void InitializeRepositoryData()
		{
			loadMetaDataLock = new ManualResetEvent(false);

			// Initialize Meta Data
			RepositoryYarnType.LoadMetaData();
			loadMetaDataLock?.Set();
			loadMetaDataLock = null;

			OnAllPropertiesChanged();
		}
	}
}
