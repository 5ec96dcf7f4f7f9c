/*
 * Wraps a repository grading shape for the explorer list: description and thumbnail come from the
 * shape, and dates, author and other metadata are fixed placeholders. The constructor loads
 * metadata synchronously, and afterwards AreMetaDataLoaded reports true. EditProperties opens the
 * grading description dialog on the shape data and saves confirmed edits. A left double-click
 * starts the app on the item.
 */
using JetBrains.Annotations;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.UI;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Shape.ShapeGradingDescription;
using static Phx.Components.ViewModelFactory.ViewModel;


namespace KnitExplorer.RepositoryProviderViewModels.Items
{
  public class RepositoryGradingShapeViewModel : RepositoryItemBaseViewModel
  {
    #region Fields

    /// <summary>
    /// Set only while InitializeRepositoryData runs, then signalled and cleared to null.
    /// </summary>
    private ManualResetEvent loadMetaDataLock;

    #endregion


    #region Constructors

    public RepositoryGradingShapeViewModel(IRepositoryGradingShape repositoryGradingShape, RepositoryProviderViewModel providerViewModel)
      : base(repositoryGradingShape, providerViewModel)
    {
      RepositoryGradingShape = repositoryGradingShape;

      InitializeRepositoryData();
    }

    #endregion


    #region Properties

    public IRepositoryGradingShape RepositoryGradingShape { get; }

    [CanBeNull]
    public IShapeCollectionGrading ShapeData
    {
      get
      {
        // Binds and null-tests in one step; a null shape falls through to the warning.
        if (RepositoryGradingShape.ShapeData is var shapeCollectionGrading and not null)
        {
          return shapeCollectionGrading;
        }

        // After the warning the getter returns null, so callers must check the result.
        var errormsg = $"{this.Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{this.DisplayName}";
        var errortitle = this.Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
        PhxMessageBox.Show(errormsg, errortitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        return null;
      }
    }

    public override string Description => RepositoryGradingShape.Description;

    public string Composition => String.Empty;

    public override ImageSource DisplayBitmap => RepositoryGradingShape.Thumbnail;

    public override DateTime DateLastModify => DateTime.MinValue;

    public override DateTime DateCreated => DateTime.MinValue;

    public override string Author => String.Empty;

    public string Processor => String.Empty;

    public string AppVersion => String.Empty;

    public override RepositoryObjectSize ObjectSize => new RepositoryObjectSize(1, 1);

    /// <summary>
    /// Waits up to one second while the event exists; once it is cleared to null, this returns true
    /// without waiting.
    /// </summary>
    public bool AreMetaDataLoaded => loadMetaDataLock?.WaitOne(1000) ?? true;

    public ModuleTypes ModuleType => ModuleTypes.Undefined;

    public ModuleSubTypes ModuleSubType => ModuleSubTypes.Undefined;

    #endregion


    #region Methods

    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton != MouseButton.Left)
      {
        return;
      }

      // Sends the repository start option and this item's id as one argument of the form
      // -option:id.
      ProcessStarter.StartPhxApp($"-{StartOptions.Repository}:{this.ItemId}");
    }

    public override bool CanEditProperties => true;

    internal void EditProperties()
    {
      var shapeCollectionGrading = this.ShapeData;
      if (shapeCollectionGrading != null)
      {
        // The wait cursor covers the dialog lookup and Init, and is restored before the modal
        // dialog opens.
        var oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
        var dialog = DependencyInjectionFactory.GetInstance<IShapeGradingDescriptionDialog>();
        IShapeCollectionViewModel shapeCollectionViewModel = Factory.GetPatternProjectDataViewModel(shapeCollectionGrading.PatternProject).ShapeCollectionViewModel;
        // Checked before the dialog opens: a share item that is offline or needs synchronizing can
        // be edited in the dialog, but the edits are not saved.
        var isShareModelLoaded = this.RepositoryGradingShape.RepositoryKind == RepositoryKind.Share && (this.ProviderViewModel.RepositoryProvider.IsShareOffline || this.ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired);

        dialog.Init(shapeCollectionViewModel);
        Mouse.OverrideCursor = oldCursor;
        dialog.DoModal(Application.Current.MainWindow, false);
        if (dialog.ExitState == Phx.Components.UI.BasicControls.Enums.DialogExitState.Ok && !isShareModelLoaded)
        {
          // Writes the edited collection back through the grading interface; any result other than
          // Ok goes to the provider's error handler with a translated title.
          var result = RepositoryGradingShape.SetShapeData((IShapeCollectionGrading)shapeCollectionViewModel.ShapeCollection);
          if (result != RepositoryProviderResult.Ok)
          {
            ProviderViewModel.HandleErrorsInProviderActions(result,
              this.Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
          }
        }
        // Runs whether the dialog was confirmed or cancelled.
        dialog.Cleanup();
      }
    }


    private void InitializeRepositoryData()
    {
      this.loadMetaDataLock = new ManualResetEvent(false);

      this.RepositoryGradingShape.LoadMetaData();

      if (this.loadMetaDataLock != null)
      {
        this.loadMetaDataLock.Set();
        this.loadMetaDataLock = null;
      }

      // Notifies bindings of every property so they reread the values after the metadata load.
      this.OnAllPropertiesChanged();
    }

    #endregion
  }
}
