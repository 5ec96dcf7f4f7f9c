/*
 * Wraps a repository pattern element for the explorer so that its size, dates, author, thumbnails
 * and schema compatibility can be shown. The constructor starts an asynchronous metadata load, and
 * a ManualResetEvent tracks it; AreMetaDataLoaded waits briefly on that event. A left double-click
 * launches the Phx application with the element's id. EditProperties opens a modal properties
 * dialog over a temporary project view model, and while the dialog is open it writes every change
 * back to the repository.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;

namespace KnitExplorer.RepositoryProviderViewModels.Items;

public class RepositoryPatternElementViewModel : RepositoryItemBaseViewModel
{
	/// <summary>
	/// Non-null only while the metadata load started by the constructor is pending; it is set and
	/// then cleared afterwards, so null means loading has finished.
	/// </summary>
	private ManualResetEvent? loadMetaDataLock;

	public RepositoryPatternElementViewModel(IRepositoryPatternElement repositoryPatternElement, RepositoryProviderViewModel providerViewModel) : base((IRepositoryItemBase)repositoryPatternElement, providerViewModel)
	{
		RepositoryPatternElement = repositoryPatternElement;
		// The async void method runs synchronously up to its first await, so the event already
		// exists when the constructor returns, even though loading continues afterwards.
		InitializeRepositoryData();
	}

	public IRepositoryPatternElement RepositoryPatternElement { get; }

	[CanBeNull]
	public IPatternElementData? PatternElementData
	{
		get
		{
			IPatternElementData patternElementData = RepositoryPatternElement.PatternElementData;
			if (patternElementData != null)
			{
				return patternElementData;
			}
			// When the data cannot be read, each access to this getter shows a warning that
			// includes the display name and returns null, so callers must check for null.
			string text = base.Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"] + "\n\n" + DisplayName;
			string messageBoxCaption = base.Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
			PhxMessageBox.Show(text, messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			return null;
		}
	}

	public int? Width => RepositoryPatternElement.Width;

	public int? Height => RepositoryPatternElement.Height;

	public bool IsKw => RepositoryPatternElement.FabricType == FabricType.Kw;

	public override string? Description => RepositoryPatternElement.Description;

	public override ImageSource? DisplayBitmap
	{
		get
		{
			// The fabric thumbnail is used only when the provider setting is On and one exists;
			// otherwise the plain thumbnail is shown, which may itself be null.
			if (ProviderViewModel.DefaultFabricThumbnailState == FabricThumbnailStateType.On && RepositoryPatternElement.FabricThumbnail != null)
			{
				return RepositoryPatternElement.FabricThumbnail;
			}
			return RepositoryPatternElement.Thumbnail;
		}
	}

	/// <summary>
	/// A missing date becomes DateTime.MinValue, so undated items compare as the oldest.
	/// </summary>
	public override DateTime DateLastModify => RepositoryPatternElement.DateLastModify ?? DateTime.MinValue;

	public override DateTime DateCreated => RepositoryPatternElement.DateCreated ?? DateTime.MinValue;

	public override string? Author => RepositoryPatternElement.Author;

	public string? Processor => RepositoryPatternElement.Processor;

	public string? AppVersion => RepositoryPatternElement.AppVersion;

	/// <summary>
	/// True when CompareToCurrent gives a positive value for this element's schema; this also
	/// disables CanEditProperties.
	/// </summary>
	public bool IsFileVersionIncompatible => DependencyInjectionFactory.GetInstance<IStorageSchema>().CompareToCurrent(RepositoryPatternElement.FileSchema) > 0;

	public ModuleTypes ModuleType => ModuleTypes.Undefined;

	public ModuleSubTypes ModuleSubType => ModuleSubTypes.Undefined;

	/// <summary>
	/// A missing width or height becomes int.MinValue rather than null.
	/// </summary>
	public override RepositoryObjectSize ObjectSize => new RepositoryObjectSize(Width ?? int.MinValue, Height ?? int.MinValue);

	/// <summary>
	/// This blocks the calling thread for up to 1000 ms. It returns true when the event is null or
	/// is set in time, and false on timeout.
	/// </summary>
	public bool AreMetaDataLoaded => loadMetaDataLock?.WaitOne(1000) ?? true;

	public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton != MouseButton.Left)
		{
			return;
		}
		// In design mode the element is never opened; only a message is shown.
		if (MainWindowKnitExplorerViewModel.IsDesign)
		{
			PhxMessageBox.Show(base.Translation["KnitExplorer_Label_OpenOnlyPatternElements"].ToString());
			return;
		}
		// Builds an argument such as "-", the option, ":" and the item id, all concatenated.
		ProcessStarter.StartPhxApp(string.Concat("-", StartOptions.OpenPatternElements, ":", ItemId));
	}

	public override bool CanEditProperties => !IsFileVersionIncompatible;

	internal void EditProperties()
	{
		IPatternElementData patternElement = PatternElementData;
		if (patternElement == null)
		{
			return;
		}
		Cursor oldCursor = Mouse.OverrideCursor;
		Mouse.OverrideCursor = Cursors.Wait;
		// The element is read-only when it is firmware, or when it sits in a shared repository
		// that is offline or needs synchronizing.
		bool isReadOnlyPatternElement = IsFirmware;
		if (((IRepositoryItemBase)RepositoryPatternElement).RepositoryKind == RepositoryKind.Share && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
		{
			isReadOnlyPatternElement = true;
		}
		// Saved so that a read-only change made through the dialog can trigger a full property
		// refresh afterwards.
		bool oldIsReadOnly = ((IRepositoryItemBase)RepositoryPatternElement).IsReadOnly;
		IPatternElementPropertiesDialog phxDialog = DependencyInjectionFactory.GetInstance<IPatternElementPropertiesDialog>();
		IFactory viewModelFactory = DependencyInjectionFactory.GetInstance<IFactory>();
		// The dialog edits the first element of a temporary project view model built from this
		// element's project, and that view model is removed once the dialog closes.
		IPatternProjectDataViewModel tmpPatternProjectData = viewModelFactory.GetTemporaryPatternProjectViewModel(patternElement.PatternProject);
		phxDialog.Init(tmpPatternProjectData.PatternElementCollectionViewModel.Collection.FirstOrDefault(), isReadOnlyPatternElement, RepositoryPatternElement);
		// Change handlers are attached only for writable elements, so a read-only dialog never
		// saves anything.
		if (!isReadOnlyPatternElement)
		{
			patternElement.MetaData.Changed += PatternElementMetaDataChangedHandler;
			patternElement.Changed += PatternElementChangedHandler;
			patternElement.MetaData.Thumbnail.Changed += PatternElementMetaDataThumbnailChangedHandler;
		}
		// The previous cursor is restored before the modal dialog opens, so the wait cursor only
		// covers the setup.
		Mouse.OverrideCursor = oldCursor;
		phxDialog.DoModal(null, false);
		if (!isReadOnlyPatternElement)
		{
			patternElement.MetaData.Changed -= PatternElementMetaDataChangedHandler;
			patternElement.Changed -= PatternElementChangedHandler;
			patternElement.MetaData.Thumbnail.Changed -= PatternElementMetaDataThumbnailChangedHandler;
		}
		viewModelFactory.RemoveViewModel(tmpPatternProjectData);
		if (oldIsReadOnly != ((IRepositoryItemBase)RepositoryPatternElement).IsReadOnly)
		{
			OnAllPropertiesChanged();
		}
		void PatternElementChangedHandler(object sender, EventArgs<PatternElementDataProperties> e)
		{
			PatternElementUpdatedHandler();
		}

		void PatternElementMetaDataChangedHandler(object sender, EventArgs<PatternElementMetaDataProperties> e)
		{
			PatternElementUpdatedHandler();
		}

		void PatternElementMetaDataThumbnailChangedHandler(object sender, EventArgs<ThumbnailProperties> e)
		{
			PatternElementUpdatedHandler();
		}

		// The handlers are detached while SetPatternElementData runs, so change events raised
		// during the save cannot re-enter it, and they are attached again afterwards. A failed
		// save is reported but not retried.
		void PatternElementUpdatedHandler()
		{
			patternElement.MetaData.Changed -= PatternElementMetaDataChangedHandler;
			patternElement.Changed -= PatternElementChangedHandler;
			patternElement.MetaData.Thumbnail.Changed -= PatternElementMetaDataThumbnailChangedHandler;
			RepositoryProviderResult result = RepositoryPatternElement.SetPatternElementData(patternElement);
			if (result != RepositoryProviderResult.AllOk)
			{
				ProviderViewModel.HandleErrorsInProviderActions(result, base.Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
			}
			patternElement.MetaData.Changed += PatternElementMetaDataChangedHandler;
			patternElement.Changed += PatternElementChangedHandler;
			patternElement.MetaData.Thumbnail.Changed += PatternElementMetaDataThumbnailChangedHandler;
		}
	}

	private async void InitializeRepositoryData()
	{
		// The event starts unset so that AreMetaDataLoaded waits until the load completes.
		loadMetaDataLock = new ManualResetEvent(initialState: false);
		try
		{
			await RepositoryPatternElement.LoadMetaDataAsync();
		}
		catch (Exception)
		{
			// Loading failed; the event below is still set so that waiting callers are released.
		}
		// The event is set even after a failed load, which releases any waiters. Clearing the
		// field then makes AreMetaDataLoaded return true at once.
		if (loadMetaDataLock != null)
		{
			loadMetaDataLock.Set();
			loadMetaDataLock = null;
		}
		OnAllPropertiesChanged();
	}
}
