/*
 * Wraps one repository line shape for the explorer list. Most item properties are fixed
 * placeholders (minimum dates, empty strings, a 1 by 1 size, undefined module type and subtype);
 * only description and thumbnail come from the shape. Metadata is loaded synchronously in the
 * constructor, so the ManualResetEvent is already set and nulled when construction ends.
 * Double-click starts the application with the stitch line pattern option. EditProperties edits a
 * shape collection view model in a modal dialog and writes it back only on OK for items that are
 * not shared.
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
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Shape.ShapeDataProperties;

namespace KnitExplorer.RepositoryProviderViewModels.Items;

public class RepositoryLineShapeViewModel
    :RepositoryItemBaseViewModel
{
    /// <summary>
    /// Exists only during InitializeRepositoryData; it is null once the constructor returns.
    /// </summary>
    private ManualResetEvent loadMetaDataLock;

    public IRepositoryLineShape RepositoryLineShape { get; }

    /// <summary>
    /// Each read asks the shape again; on null it shows a warning naming the item and returns null.
    /// </summary>
    [CanBeNull]
    public IShapeCollection ShapeData
    {
        get
        {
            var shapeData = RepositoryLineShape.ShapeData;

            if (shapeData != null)
            {
                return shapeData;
            }

            var message      = $"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{DisplayName}";
            var caption      = Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
            PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);

            return null;
        }
    }
    
    public override string Description
    {
        get => RepositoryLineShape.Description;
    }

    public string Composition
    {
        get => string.Empty;
    }

    public override ImageSource DisplayBitmap
    {
        get => RepositoryLineShape.Thumbnail;
    }

    public override DateTime DateLastModify
    {
        get => DateTime.MinValue;
    }

    public override DateTime DateCreated
    {
        get => DateTime.MinValue;
    }

    public override string Author
    {
        get => string.Empty;
    }

    public string Processor
    {
        get => string.Empty;
    }
    public string AppVersion
    {
        get => string.Empty;
    }

    /// <summary>
    /// Fixed two-value size, unlike knitting elements which report width and row heights.
    /// </summary>
    public override RepositoryObjectSize ObjectSize
    {
        get => new (1, 1);
    }

    /// <summary>
    /// After construction the field is null, so this returns true without waiting.
    /// </summary>
    public bool AreMetaDataLoaded
    {
        get => loadMetaDataLock?.WaitOne(1000) != false; // Warten bis Zugriff erlaubt ist / maximal 1 Sekunde 
    }

    #region Interface ModuleData
    /// <summary>
    /// Both values are always Undefined here; knitting elements read theirs from the module.
    /// </summary>
    public ModuleTypes ModuleType
    {
        get => ModuleTypes.Undefined;
    }
    public ModuleSubTypes ModuleSubType
    {
        get => ModuleSubTypes.Undefined;
    }
    #endregion

    public RepositoryLineShapeViewModel
    (
        IRepositoryLineShape         repositoryLineShape,
        RepositoryProviderViewModel  providerViewModel
    )
        :
         base(repositoryLineShape, providerViewModel)
    {
        RepositoryLineShape = repositoryLineShape;

        InitializeRepositoryData();
    }

    /// <summary>
    /// Left button only; unlike knitting elements there is no design-mode check.
    /// </summary>
    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left)
        {
            return;
        }

        ProcessStarter.StartPhxApp($"-{StartOptions.StartStitchLinePattern}:{ItemId}");
    }

    /// <summary>
    /// Always editable; no file schema comparison is made for shapes.
    /// </summary>
    public override bool CanEditProperties => true;

    internal void EditProperties()
    {
        // Null means the read failed and ShapeData already warned, so nothing else happens.
        var shapeData = ShapeData;
            
        if (shapeData != null)
        {
            var cursor = System.Windows.Input.Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
                
            var editLineShapeDlg = DependencyInjectionFactory.GetInstance<IShapeDataPropertiesDialog>();
            // The dialog edits a view model built from the shape data's pattern project, and its
            // ShapeCollection is what gets written back.
            var shapeDataViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(shapeData.PatternProject).ShapeCollectionViewModel;
            // Shared only for share items whose share is offline or needs synchronizing; the
            // dialog still opens editable, but its result is not saved.
            var isShared = RepositoryLineShape.RepositoryKind == RepositoryKind.Share &&
                           (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired);

            editLineShapeDlg.Init(shapeDataViewModel);

            Mouse.OverrideCursor = cursor;
            editLineShapeDlg.DoModal(System.Windows.Application.Current.MainWindow, false);

            // Writes back only when the dialog exits with OK and the item is not shared.
            if (editLineShapeDlg.ExitState == Phx.Components.UI.BasicControls.Enums.DialogExitState.OK && isShared == false)
            {
                var result = RepositoryLineShape.SetShapeData(shapeDataViewModel.ShapeCollection);
                if (result != RepositoryProviderResult.Success)
                {
                    ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
                }
            }

            // Cleanup runs after every dialog exit, whether or not anything was saved.
            editLineShapeDlg.Cleanup();
        }
    }

    /// <summary>
    /// The load runs synchronously with no exception handling, so the constructor waits for it and
    /// the event is set before anyone can wait on it.
    /// </summary>
    private void InitializeRepositoryData()
    {
        // Einige Eigenschaften der RepositoryItems werden mühevoll eingelesen und sind nicht als Cache vorhanden. Diese werden von der ListView nicht sofort angefragt.  
        loadMetaDataLock = new ManualResetEvent(false);
        RepositoryLineShape.LoadMetaData();
        if (loadMetaDataLock != null)
        {
            loadMetaDataLock.Set();
            loadMetaDataLock = null;
        }

        OnAllPropertiesChanged();
    }
}
