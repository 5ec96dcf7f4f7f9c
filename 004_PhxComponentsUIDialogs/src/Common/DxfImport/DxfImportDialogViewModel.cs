/*
 * Backs a dialog that shows a DXF file, lets the user rotate, mirror, scale, convert units, reduce
 * points and move its geometry, saves it, and imports shapes into the pattern project. The
 * constructor builds a DxfFileImportViewModel from the file name, takes its DxfImportViewModel,
 * and subscribes to its events; Cleanup removes those subscriptions. Each geometry command first
 * changes the geometry through DxfImportToolViewModel and then adds a command object to
 * UndoManager, handing it one of the UndoRedo* methods as the callback that replays the change.
 * Importing is two-step: shapes are first saved to a file in the project working directory, and
 * the SaveForImportFinished event then runs the import inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business.Importers;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.UserControls;
using Phx.Components.UI.VmControls.Common.DxfImport;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement;
using Phx.Components.UI.VmControls.Common.StitchDensitySelector;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using PointReductionCommand = Phx.Components.UI.Dialogs.Common.DxfImport.Commands.PointReductionCommand;
using devDept.Eyeshot;

namespace Phx.Components.UI.Dialogs.Common.DxfImport
{
  [HelpTopic(HelpTopicId.DxfImportDialog)]
  public class DxfImportDialogViewModel : DialogViewModelBase
  {
    /// <summary>
    /// Appended in Save As when the chosen file name has no extension.
    /// </summary>
    private const string ExtensionList = ".dxf";

    /// <summary>
    /// Backing field for DialogTitle, which UpdateDialogTitle sets.
    /// </summary>
    private string dialogTitle;

    /// <summary>
    /// Default amount passed to ReducePoints; PointReductionEpsilon is a tenth of it, so the
    /// default gives .05.
    /// </summary>
    private double pointReductionValue = .5;

    /// <summary>
    /// Angle used by the custom rotation command, both to apply the rotation and, negated, to
    /// reverse it.
    /// </summary>
    private double rotateCustomValue = 90;

    /// <summary>
    /// Factor used by the free scale command; the default 1.0 shows as "(100%)" in
    /// ScaleCustomValueInPercent.
    /// </summary>
    private double scaleCustomValue = 1.0;

    /// <summary>
    /// New UndoRedoManager object.
    /// </summary>
    public Undo.UndoRedoManager UndoManager { get; } = new();

    /// <summary>
    /// Steps run in a fixed order: DxfImportViewModel is read from DxfFileImportViewModel, so it
    /// must be built first, and the event subscriptions made here are removed again in Cleanup.
    /// </summary>
    public DxfImportDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, string fileName)
    {
      PatternProjectViewModel = patternProjectDataViewModel;
      DxfFileImportViewModel = new DxfFileImportViewModel(PatternProjectViewModel, fileName);
      DxfImportViewModel = DxfFileImportViewModel.DxfImportViewModel;
      DxfImportViewModel.SaveForImportFinished += OnDxfImportViewModelSaveForImportFinished;
      DxfImportViewModel.DxfImportToolViewModel.SaveSuccessful += OnDxfImportToolViewModelSaveSuccessful;
      // A delegate, not an event: the tool view model calls it to import a single shape element,
      // which goes through the same save-then-import path as importing all visible shapes.
      DxfImportViewModel.DxfImportToolViewModel.ImportShapeElement = OnImportShapeElement;

      // Save is enabled only while the tool view model reports unsaved changes.
      SaveCommand = new ActionRibbonCommand(OnSaveCommandExecute, OnSaveCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_Save_Command",
        ImageSourceSmallKey = @"FileSave16",
        ImageSourceLargeKey = @"FileSave32"
      };
      // Save As has no modification check, so it stays enabled whenever the file view model
      // exists.
      SaveAsCommand = new ActionRibbonCommand(OnSaveAsCommandExecute, OnSaveAsCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_SaveAs_Command",
        ImageSourceSmallKey = @"FileSaveAs16",
        ImageSourceLargeKey = @"FileSaveAs32"
      };
      // Enabled only while DxfImportViewModel reports visible items.
      ImportAllVisibleShapesCommand = new ActionRibbonCommand(OnImportAllVisibleShapesCommandExecute, OnImportAllVisibleShapesCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_ImportAllVisibleShapes_Command",
        ImageSourceSmallKey = @"ExportShapes16",
        ImageSourceLargeKey = @"ExportShapes16"
      };
      // This command and the others that use OnCommandCanExecute stay disabled until at least one
      // item is selected in the tool view model.
      RotateCounterClockwise90Command = new ActionRibbonCommand(OnRotateCounterClockwise90CommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_RotateCounterClockwise90",
        ScreenTipDescriptionTranslationKey = @"DxfImport_RotateCounterClockwise90Tooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_RotateCounterClockwise90TooltipHeader",
        ImageSourceSmallKey = @"RotateLeft16"
      };
      RotateClockwise90Command = new ActionRibbonCommand(OnRotateClockwise90CommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_RotateClockwise90",
        ScreenTipDescriptionTranslationKey = @"DxfImport_RotateClockwise90Tooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_RotateClockwise90TooltipHeader",
        ImageSourceSmallKey = @"DrawingToolRotateSelection16"
      };
      RotateClockwiseCustomCommand = new ActionRibbonCommand(OnRotateClockwiseCustomCommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_RotateClockwiseCustom",
        ScreenTipDescriptionTranslationKey = @"DxfImport_RotateClockwiseCustomTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_RotateClockwiseCustomTooltipHeader",
        ImageSourceSmallKey = @"RotateFree16"
      };
      MirrorHorizontalCommand = new ActionRibbonCommand(OnMirrorHorizontalCommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_MirrorHorizontal",
        ScreenTipDescriptionTranslationKey = @"DxfImport_MirrorHorizontalTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_MirrorHorizontalTooltipHeader",
        ImageSourceSmallKey = @"MirrorHorizontalToolOption16"
      };
      MirrorVerticalCommand = new ActionRibbonCommand(OnMirrorVerticalCommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_MirrorVertical",
        ScreenTipDescriptionTranslationKey = @"DxfImport_MirrorVerticalTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_MirrorVerticalTooltipHeader",
        ImageSourceSmallKey = @"MirrorVerticalToolOption16"
      };
      MirrorHorizontalAndVerticalCommand = new ActionRibbonCommand(OnMirrorHorizontalAndVerticalCommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_MirrorHorizontalAndVertical",
        ScreenTipDescriptionTranslationKey = @"DxfImport_MirrorHorizontalAndVerticalTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_MirrorHorizontalAndVerticalTooltipHeader",
        ImageSourceSmallKey = @"MirrorBothToolOption16"
      };
      ReducePointsCommand = new ActionRibbonCommand(OnReducePointsCommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_ReducePoints",
        ScreenTipDescriptionTranslationKey = @"DxfImport_ReducePointsTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_ReducePointsTooltipHeader",
        ImageSourceSmallKey = @"Apply16"
      };
      // The two unit commands share one handler and differ only in the ShapeConversionUnit passed
      // through the lambda; neither has a can-execute check, so they run without a selection.
      ChangeUnitCmToMmCommand = new ActionRibbonCommand(() => OnChangeUnitCommandExecute(ShapeConversionUnit.CmToMm))
      {
        LabelTranslationKey = @"DxfImport_ScaleCmToMm",
        ScreenTipDescriptionTranslationKey = @"DxfImport_ScaleCmToMmTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_ScaleCmToMmTooltipHeader",
        ImageSourceSmallKey = @"Apply16"
      };
      ChangeUnitInchToMmCommand = new ActionRibbonCommand(() => OnChangeUnitCommandExecute(ShapeConversionUnit.InchToMm))
      {
        LabelTranslationKey = @"DxfImport_ScaleInchToMm",
        ScreenTipDescriptionTranslationKey = @"DxfImport_ScaleInchToMmTooltip",
        ScreenTipHeaderTranslationKey = @"DxfImport_ScaleInchToMmTooltipHeader",
        ImageSourceSmallKey = @"Apply16"
      };
      // No can-execute check: the free scale works on all entities, not only on the selection.
      ScaleCommand = new ActionRibbonCommand(OnScaleCommandExecute)
      {
        LabelTranslationKey = @"Commands_DxfImport_ScaleFree",
        ScreenTipDescriptionTranslationKey = @"Commands_DxfImport_ScaleFree_Tooltip",
        ScreenTipHeaderTranslationKey = @"Commands_DxfImport_ScaleFree",
        ImageSourceSmallKey = @"Apply16"
      };
      // Undo and Redo are enabled according to UndoManager.CanUndo and CanRedo.
      UndoCommand = new ActionRibbonCommand(OnUndoCommandExecute, OnUndoCommandCanExecute)
      {
        LabelTranslationKey = @"Undo",
        ScreenTipDescriptionTranslationKey = @"UndoTooltip",
        ImageSourceSmallKey = @"Undo16",
        ImageSourceLargeKey = "Undo32",
        ScreenTipHeaderTranslationKey = @"Undo"
      };
      RedoCommand = new ActionRibbonCommand(OnRedoCommandExecute, OnRedoCommandCanExecute)
      {
        LabelTranslationKey = @"Redo",
        ScreenTipDescriptionTranslationKey = @"RedoTooltip",
        ImageSourceSmallKey= @"Redo16",
        ImageSourceLargeKey = "Redo32",
        ScreenTipHeaderTranslationKey = @"Redo"
      };

      // The business object that performs the actual import is resolved from the dependency
      // injection container.
      ImportDxfBusiness = DependencyInjectionFactory.GetInstance<IImportDxf>();
      ITableStitchDensityViewModel tableStitchDensityViewModel = PatternProjectViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;
      // The selector is bound to the project's stitch density table with editing turned off; its
      // current item is passed to the import and is created on demand if none is chosen.
      StitchDensitySelectorViewModel = new StitchDensitySelectorViewModel(tableStitchDensityViewModel, isEditingOfItemsPossible: false)
      {
        GradingPropertiesData = PatternProjectViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.GradingPropertiesData,
        DescriptionTranslationKey = "TPL_34D59FFA-64B9-4431-847B-E936BB2F2867",
        HeaderTranslationKey = "NewGradingShapeDialog_StitchDensity",
        ShowHeader = false,
        ShowStitchUnitLabel = false
      };

      // Only switches the tool into move mode; each move actually made is reported through
      // DxfModel.MoveShapeElement and recorded for undo in DxfModelOnMoveShapeElement.
      MoveShapeCommand = new ActionRibbonCommand(OnMoveShapeCommandExecute, OnCommandCanExecute)
      {
        LabelTranslationKey = @"DxfImport_Label_MoveShapeCommand",
        ScreenTipDescriptionTranslationKey = @"DxfImport_Screentip_MoveShapeCommand",
        ImageSourceSmallKey = @"MoveWithKeyboardKeys16",
        ImageSourceLargeKey = "MoveWithKeyboardKeys16"
      };
      // Removals from the layer and shape element tables raise these events with the removed data,
      // which becomes undo commands.
      DxfImportViewModel.RemoveLayerTableItem += OnLayerTableItemRemoved;
      DxfImportViewModel.RemoveShapeElementTableItem += OnShapeElementTableItemRemoved;
      DxfImportViewModel.DxfImportToolViewModel.DxfModel.MoveShapeElement += DxfModelOnMoveShapeElement;
      // Sets the title and file path only when the file lies outside the project working
      // directory.
      UpdateDialogTitle(fileName);
    }

    public IPatternProjectDataViewModel PatternProjectViewModel { get; }

    /// <summary>
    /// Raises a change notification only when the text actually changes.
    /// </summary>
    public string DialogTitle
    {
      get => dialogTitle;
      set
      {
        if (DialogTitle == value) return;
        dialogTitle = value;
        OnAutoPropertyChanged();
      }
    }

    public StitchDensitySelectorViewModel StitchDensitySelectorViewModel { get; }

    public ActionRibbonCommand SaveAsCommand { get; }

    public ActionRibbonCommand SaveCommand { get; }

    public ActionRibbonCommand RotateCounterClockwise90Command { get; }

    public ActionRibbonCommand RotateClockwise90Command { get; }

    public ActionRibbonCommand RotateClockwiseCustomCommand { get; }

    public ActionRibbonCommand MirrorHorizontalCommand { get; }

    public ActionRibbonCommand MirrorVerticalCommand { get; }

    public ActionRibbonCommand MirrorHorizontalAndVerticalCommand { get; }

    public ActionRibbonCommand ImportAllVisibleShapesCommand { get; }

    public ActionRibbonCommand ReducePointsCommand { get; }

    public ActionRibbonCommand ChangeUnitInchToMmCommand { get; }

    public ActionRibbonCommand ChangeUnitCmToMmCommand { get; }

    public ActionRibbonCommand ScaleCommand { get; }

    public ActionRibbonCommand MoveShapeCommand { get; }
    
    public ActionRibbonCommand UndoCommand { get; }
    public ActionRibbonCommand RedoCommand { get; }

    public DxfImportViewModel DxfImportViewModel { get; }

    public DxfFileImportViewModel DxfFileImportViewModel { get; }

    public IImportDxf ImportDxfBusiness { get; }

    public double RotateCustomValue
    {
      get => rotateCustomValue;
      set
      {
        // Any difference larger than double.Epsilon counts as a change, so only an identical value
        // is ignored.
        if (!(Math.Abs(RotateCustomValue - value) > double.Epsilon)) return;
        rotateCustomValue = value;
        OnAutoPropertyChanged();
      }
    }

    public double PointReductionValue
    {
        get => pointReductionValue;
      set
        {
            // Changes of .001 or less are ignored, e.g. going from .5 to .5005 keeps .5 and raises
            // no notification.
            if (!(Math.Abs(PointReductionValue - value) > .001)) return;
            pointReductionValue = value;
        OnAutoPropertyChanged();
      }
    }

    /// <summary>
    /// A tenth of the reduction value, e.g. .5 gives .05.
    /// </summary>
    public double PointReductionEpsilon => pointReductionValue / 10;

    public double ScaleCustomValue
    {
      get => scaleCustomValue;
      set
      {
        // Besides its own notification, the setter also notifies ScaleCustomValueInPercent,
        // because that text is computed from this value.
        if (!(Math.Abs(ScaleCustomValue - value) > double.Epsilon)) return;
        scaleCustomValue = value;
        OnPropertyChanged(() => ScaleCustomValueInPercent);
        OnAutoPropertyChanged();
      }
    }

    public string ScaleCustomValueInPercent 
    {
        get 
        {
            // Multiplies by 100 and formats with the current culture, e.g. 1.5 gives "(150%)" and
            // 0.125 gives "(12.5%)" or "(12,5%)" depending on the decimal separator.
            return "(" + (scaleCustomValue * 100).ToString() + "%)";
        } 
    }

    /// <summary>
    /// Forwards the language change to the child view models before notifying Translation and
    /// calling the base class.
    /// </summary>
    public override void OnLanguageChanged()
    {
      DxfImportViewModel?.OnLanguageChanged();
      DxfFileImportViewModel.OnLanguageChanged();
      StitchDensitySelectorViewModel?.OnLanguageChanged();
      OnPropertyChanged(() => Translation);
      base.OnLanguageChanged();
    }

    /// <summary>
    /// Removes the handlers wired in the constructor, with null checks, before cleaning up the
    /// children and the base class.
    /// </summary>
    public override void Cleanup()
    {
      if ( DxfImportViewModel != null)
      {
        DxfImportViewModel.SaveForImportFinished -= OnDxfImportViewModelSaveForImportFinished;
        DxfImportViewModel.RemoveLayerTableItem -= OnLayerTableItemRemoved;
        DxfImportViewModel.RemoveShapeElementTableItem -= OnShapeElementTableItemRemoved;
        if (DxfImportViewModel.DxfImportToolViewModel != null)
        {
          DxfImportViewModel.DxfImportToolViewModel.SaveSuccessful -= OnDxfImportToolViewModelSaveSuccessful;
          DxfImportViewModel.DxfImportToolViewModel.DxfModel.MoveShapeElement -= DxfModelOnMoveShapeElement;
        }
      }
      StitchDensitySelectorViewModel?.Cleanup();
      DxfImportViewModel?.Cleanup();
      base.Cleanup();
    }

    /// <summary>
    /// OK only accepts the dialog; saving and importing happen through the commands and events, not
    /// here.
    /// </summary>
    protected override bool OnOk()
    {
      return true;
    }

    /// <summary>
    /// Ensures the import has a stitch density: when none is chosen, a new table item is made from
    /// the selector's width and height with a translated default description, added to the table,
    /// and its view model, found by matching DataItem, becomes the current item. If no view model
    /// matches, the current item stays null.
    /// </summary>
    private void CreateAndSetStitchDensityItemIfNecessary()
    {
      if (StitchDensitySelectorViewModel.CurrentTableItemStitchDensityViewModel == null)
      {
        ITableItemRefStitchDensity newItem = StitchDensitySelectorViewModel.StitchDensityTableViewModel.CreateItem();
        newItem.Description = Translation[@"DxfImport_Default_StitchDensityDescription"].ToString();
        newItem.Rows = StitchDensitySelectorViewModel.StitchDensityHeight;
        newItem.Needles = StitchDensitySelectorViewModel.StitchDensityWidth;
        StitchDensitySelectorViewModel.StitchDensityTableViewModel.AddItem(newItem);
        ITableItemStitchDensityViewModel tableItemStitchDensityViewModel = StitchDensitySelectorViewModel.StitchDensityTableViewModel.Items.FirstOrDefault(m => m.DataItem == newItem);
        StitchDensitySelectorViewModel.CurrentTableItemStitchDensityViewModel = tableItemStitchDensityViewModel;
      }
    }

    /// <summary>
    /// Joins the project working directory and the DXF file name by plain concatenation, so the
    /// working directory must already end with a separator; for a file named a.dxf the result is
    /// the working directory followed by a.dxf.
    /// </summary>
    private string GetImportFilePath()
    {
      FileInfo fileInfo = new(DxfFileImportViewModel.FilePath);
      return PatternProjectViewModel.WorkingDirectory + fileInfo.Name;
    }

    /// <summary>
    /// After a successful save the title and FilePath follow the path just written, so a Save As to
    /// another folder changes the file the dialog works on.
    /// </summary>
    private void OnDxfImportToolViewModelSaveSuccessful(object sender, EventArgs<WriteAutodesk> e)
    {
      UpdateDialogTitle(e.Argument.FilePath);
    }

    /// <summary>
    /// The second argument is the success flag of the save for import; when it is false, nothing is
    /// imported.
    /// </summary>
    private void OnDxfImportViewModelSaveForImportFinished(object sender, EventArgs<WriteAutodesk, bool> e)
    {
      if (!e.SecondArgument) return;
      string importFilePath = e.FirstArgument.FilePath;
      // Creating the stitch density item and importing run in one DxfImport transaction, so both
      // are part of the same unit.
      using (new TransactionUnit(TransactionId.DxfImport, true))
      {
        CreateAndSetStitchDensityItemIfNecessary();
        ImportDxfBusiness.Import(importFilePath, StitchDensitySelectorViewModel.CurrentTableItemStitchDensityViewModel);
      }
      // Resets the wait cursor set by the import handlers before the save.
      System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
    }

    private void OnSaveCommandExecute()
    {
      // Block reference transformations are applied to the entities of their blocks before
      // writing, so the file holds the transformed geometry.
      DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock();
      DxfImportViewModel.DxfImportToolViewModel.Save(DxfFileImportViewModel.FilePath);
    }

    private bool OnSaveCommandCanExecute(object obj)
    {
      return DxfFileImportViewModel != null && DxfImportViewModel.DxfImportToolViewModel.IsModified;
    }

    /// <summary>
    /// Opens the save dialog in the folder of the current file with its name preset, filtered to
    /// DXF files, with the patterns directory added at the top of the places list; cancelling
    /// returns without saving.
    /// </summary>
    private void OnSaveAsCommandExecute()
    {
      CommonSaveFileDialog saveFileDialog = new()
      {
        DefaultDirectory = Path.GetDirectoryName(DxfFileImportViewModel.FilePath),
        DefaultFileName = DxfFileImportViewModel.FileName
      };
      saveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation[@"MainWindow_CommonSaveFileDialog_DxfFiles"].ToString(), @"*.dxf"));
      ShellContainer patternsDirectory = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
      saveFileDialog.AddPlace(patternsDirectory, FileDialogAddPlaceLocation.Top);
      CommonFileDialogResult dialogResult = saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
      if (dialogResult == CommonFileDialogResult.Cancel) return;
      // GetDirectoryName can return null, for example for a root path, so an empty string is
      // stored instead.
      InterProcessData.SetLastDirectoryForDxfs(Path.GetDirectoryName(saveFileDialog.FileName) ?? string.Empty);
      string fileNameWithExtension = saveFileDialog.FileName;
      // The file name equals its name without extension only when it has no extension, so "a"
      // becomes "a.dxf" while "a.dxf" and "a.txt" are kept as typed.
      if (Path.GetFileName(saveFileDialog.FileName) == Path.GetFileNameWithoutExtension(fileNameWithExtension)) fileNameWithExtension += ExtensionList;
      DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock();
      DxfImportViewModel.DxfImportToolViewModel.Save(fileNameWithExtension);
    }

    private bool OnSaveAsCommandCanExecute(object obj)
    {
      return DxfFileImportViewModel != null;
    }

    /// <summary>
    /// Shared can-execute check for all commands that act on the selection.
    /// </summary>
    private bool OnCommandCanExecute(object obj)
    {
      return DxfImportViewModel.DxfImportToolViewModel.IsAnyItemSelected();
    }

    private bool OnImportAllVisibleShapesCommandCanExecute(object obj)
    {
      return DxfImportViewModel.AreItemsVisible;
    }

    /// <summary>
    /// Takes a snapshot of the currently visible shape elements, applies their block
    /// transformations, and saves them to the import file; the import itself runs when
    /// SaveForImportFinished reports success.
    /// </summary>
    private void OnImportAllVisibleShapesCommandExecute()
    {
      System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
      string importFilePath = GetImportFilePath();
      IReadOnlyList<TableShapeElementItemViewModel> shapes = DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Where(m => m.Visible).ToList();
      DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock(shapes);
      DxfImportViewModel.SaveShapeElementsForImport(importFilePath, shapes);
    }

    /// <summary>
    /// Same save-then-import path as importing all visible shapes, for the one shape element handed
    /// over by the tool view model.
    /// </summary>
    private void OnImportShapeElement(TableShapeElementItemViewModel shapeElementItemViewModel)
    {
      System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
      string importFilePath = GetImportFilePath();
      IReadOnlyList<TableShapeElementItemViewModel> shapes = new[] { shapeElementItemViewModel };
      DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock(shapes);
      DxfImportViewModel.SaveShapeElementsForImport(importFilePath, shapes);
    }

    private void OnRotateCounterClockwise90CommandExecute()
    {
      DxfImportViewModel.DxfImportToolViewModel.RotateCounterClockwise();
      // Records -90 as the applied angle and 90 as the inverse, together with the current
      // selection; clockwise angles are positive in these commands.
      UndoManager.Add(new Commands.RotateCommand(UndoRedoRotation, -90, 90, DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
    }

    private void OnRotateClockwise90CommandExecute()
    {
      DxfImportViewModel.DxfImportToolViewModel.RotateClockwise();
      // The clockwise case mirrors the counter-clockwise one: 90 applied and -90 as the inverse.
      UndoManager.Add(new Commands.RotateCommand(UndoRedoRotation, 90, -90, DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
    }

    private void OnRotateClockwiseCustomCommandExecute()
    {
      // Rotates the selection by RotateCustomValue, e.g. 90, and records -90 as the inverse.
      DxfImportViewModel.DxfImportToolViewModel.Rotate(RotateCustomValue, false);
      UndoManager.Add(
        new Commands.RotateCommand(UndoRedoRotation, RotateCustomValue, -RotateCustomValue,
          DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
    }

    private void OnMirrorHorizontalCommandExecute()
    {
      DxfImportViewModel.DxfImportToolViewModel.MirrorOnHorizontalAxis();
      // Mirror commands get a single callback and no inverse value, which fits because mirroring
      // twice on the same axis restores the geometry.
      UndoManager.Add(
                new Commands.MirrorCommand(UndoRedoMirrorOnHorizontalAxis,
                    DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
    }

    private void OnMirrorVerticalCommandExecute()
    {
      DxfImportViewModel.DxfImportToolViewModel.MirrorOnVerticalAxis();
      UndoManager.Add(
                      new Commands.MirrorCommand(UndoRedoMirrorOnVerticalAxis,
                          DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
    }

    private void OnMirrorHorizontalAndVerticalCommandExecute()
    {
      DxfImportViewModel.DxfImportToolViewModel.MirrorOnHorizontalAndVerticalAxis();
      UndoManager.Add(
                      new Commands.MirrorCommand(UndoRedoMirrorOnHorizontalAndVerticalAxis,
                          DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
    }

    private void OnScaleCommandExecute()
    {
        // Scales all entities, not only the selection, and records the factor for undo and redo
        // through UndoRedoScale.
        DxfImportViewModel.DxfImportToolViewModel.ScaleAllEntities(scaleCustomValue);
        UndoManager.Add(
            new Commands.ScaleCommand(UndoRedoScale, scaleCustomValue));
    }

    private void OnReducePointsCommandExecute()
    {
      // ReducePoints returns, per block reference, the entities it changed and how, so undo and
      // redo can replay exactly those changes.
      Dictionary<BlockReference, List<(Entity entity, ChangeType Changes)>> changes = DxfImportViewModel.DxfImportToolViewModel.ReducePoints(PointReductionValue);
      UndoManager.Add(
        new PointReductionCommand(UndoRedoPointReduction, changes));
    }

    private void OnChangeUnitCommandExecute(ShapeConversionUnit conversionUnit)
    {
      // Both units are converted by the tool view model; only the factor recorded for undo
      // differs: 10 for centimetres, so 2 cm becomes 20 mm, and 25.4 for any other unit, so 1 inch
      // becomes 25.4 mm.
      if (conversionUnit == ShapeConversionUnit.CmToMm)
      {
        DxfImportViewModel.DxfImportToolViewModel.ConvertToUnit(conversionUnit);
        UndoManager.Add(new Commands.ScaleCommand(UndoRedoScale, 10));
      }
      else
      {
          DxfImportViewModel.DxfImportToolViewModel.ConvertToUnit(conversionUnit);
          UndoManager.Add(new Commands.ScaleCommand(UndoRedoScale, 25.4));
      }
    }

    private void OnLayerTableItemRemoved(object sender, EventArgs<Dictionary<TableLayerItemViewModel, List<(Block PartitionBlock, List<Entity> EntitiesOfLayer)>>> e)
    {
      // The event argument maps each removed layer item to its blocks and entities, which the undo
      // command keeps for restoring.
      UndoManager.Add(new Commands.RemoveLayerTableItemCommand(UndoRedoLayerTableItemRemove, e.Argument));
    }

    private void OnShapeElementTableItemRemoved(object sender, EventArgs<Dictionary<TableShapeElementItemViewModel, List<(Block Block, List<Entity> EntitiesOfLayer)>>> e)
    {
      // As for layers, the removed shape element items and their blocks and entities are kept in
      // the undo command.
      UndoManager.Add(new Commands.RemoveShapeElementTableItemCommand(UndoRedoShapeElementTableItemRemove, e.Argument));
    }

    private void DxfModelOnMoveShapeElement(object sender, EventArgs<Point3D, Point3D, Entity> e)
    {
      // The start point, end point and moved entity of a finished move are packed into a tuple for
      // the undo command.
      Tuple<Point3D, Point3D, Entity> tuple = new(e.FirstArgument, e.SecondArgument, e.ThirdArgument);
      UndoManager.Add(new Commands.MoveShapeItemCommand(UndoRedoMoveShapeItem, tuple));
    }

    private bool OnUndoCommandCanExecute(object obj)
    {
      return UndoManager.CanUndo;
    }

    private void OnUndoCommandExecute()
    {
      // Undo and Redo always step one entry at a time.
      UndoManager.Undo(1);
    }

    private bool OnRedoCommandCanExecute(object obj)
    {
      return UndoManager.CanRedo;
    }

    private void OnRedoCommandExecute()
    {
      UndoManager.Redo(1);
    }
    
    /// <summary>
    /// The mirror callbacks act on the selection stored in the command rather than on the current
    /// selection.
    /// </summary>
    private void UndoRedoMirrorOnVerticalAxis(ObservableCollection<Entity> selectedItems)
    {
      DxfImportViewModel.DxfImportToolViewModel.MirrorEntitiesOnVerticalAxis(selectedItems);
    }

    private void UndoRedoMirrorOnHorizontalAxis(ObservableCollection<Entity> selectedItems)
    {
      DxfImportViewModel.DxfImportToolViewModel.MirrorEntitiesOnHorizontalAxis(selectedItems);
    }

    private void UndoRedoMirrorOnHorizontalAndVerticalAxis(ObservableCollection<Entity> selectedItems)
    {
      DxfImportViewModel.DxfImportToolViewModel.MirrorEntitiesOnHorizontalAndVerticalAxis(selectedItems);
    }

    /// <summary>
    /// isUndo tells the tool view model which direction to replay the stored point changes.
    /// </summary>
    private void UndoRedoPointReduction(Dictionary<BlockReference, List<(Entity entity, ChangeType changes)>> changes, bool isUndo)
    {
      DxfImportViewModel.DxfImportToolViewModel.UndoRedoReducePoints(changes, isUndo);
    }
    
    /// <summary>
    /// Rotates the entities stored in the command by the angle the command supplies, the applied
    /// angle or its inverse.
    /// </summary>
    private void UndoRedoRotation(double angle, ObservableCollection<Entity> selectedItems)
    {
      DxfImportViewModel.DxfImportToolViewModel.RotateEntities(angle, selectedItems);
    }

    /// <summary>
    /// Applies the factor the scale command supplies to all entities.
    /// </summary>
    private void UndoRedoScale(double scale)
    {
        DxfImportViewModel.DxfImportToolViewModel.ScaleAllEntities(scale);
    }

    private void OnMoveShapeCommandExecute()
    {
      DxfImportViewModel.DxfImportToolViewModel.SetWorkingMode();
    }

    /// <summary>
    /// Undo translates the entity by the vector from the end point back to the start point, redo
    /// from start to end; a move from (0,0,0) to (10,5,0) is undone with (-10,-5,0). The display is
    /// refreshed without zoom fit so the view keeps its position.
    /// </summary>
    private void UndoRedoMoveShapeItem(Tuple<Point3D, Point3D, Entity> tuple, bool isUndo)
    {
      if (isUndo)
      {
        Vector3D undoMove = new(tuple.Item2, tuple.Item1);
        tuple.Item3.Translate(undoMove);
        DxfImportViewModel.DxfImportToolViewModel.UpdateDisplayWithoutZoomFit();
      }
      else
      {
        Vector3D move = new(tuple.Item1, tuple.Item2);
        tuple.Item3.Translate(move);
        DxfImportViewModel.DxfImportToolViewModel.UpdateDisplayWithoutZoomFit();
      }
    }

    private void UndoRedoLayerTableItemRemove(Dictionary<TableLayerItemViewModel, List<(Block PartitionBlock, List<Entity> EntitiesOfLayer)>> undoData, bool isUndo)
    {
      // On undo each removed layer is inserted before the first remaining layer with a higher
      // Index, so the original order returns; with none higher it is appended. Its entities are
      // then restored and the visibility of the visible shape elements is set for that layer.
      if (isUndo)
      {
        foreach (TableLayerItemViewModel layerItemViewModel in undoData.Keys)
        {
          // With layers of Index 1, 2 and 4 present, restoring Index 3 finds the layer with Index
          // 4 and inserts at its position.
          TableLayerItemViewModel nextLayer = DxfImportViewModel.TableLayerViewModel.LayerItemCollection.FirstOrDefault(m => m.Index > layerItemViewModel.Index);
          if (nextLayer != null)
          {
            int index = DxfImportViewModel.TableLayerViewModel.LayerItemCollection.IndexOf(nextLayer);
            DxfImportViewModel.TableLayerViewModel.LayerItemCollection.Insert(index, layerItemViewModel);
          }
          else
          {
            DxfImportViewModel.TableLayerViewModel.LayerItemCollection.Add(layerItemViewModel);
          }

          layerItemViewModel.AddEntitesToLayer(undoData[layerItemViewModel]);
          DxfImportViewModel.SetVisiblityOfLayersOfShapeElements(layerItemViewModel.Visible, DxfImportViewModel.TableShapeElementViewModel.VisibleShapeElements,
          new List<TableLayerItemViewModel> { layerItemViewModel });
        }
      }
      else
      {
        // On redo the layer items are only removed from the collection.
        foreach (TableLayerItemViewModel layerItemViewModel in undoData.Keys)
        {
          DxfImportViewModel.TableLayerViewModel.LayerItemCollection.Remove(layerItemViewModel);
        }
      }

      // Recomputes the visibility of all entities after either direction.
      DxfImportViewModel.UpdateVisibilityOfAllEntities();
    }

    private void UndoRedoShapeElementTableItemRemove(Dictionary<TableShapeElementItemViewModel, List<(Block Block, List<Entity> EntitiesOfLayer)>> undoData, bool isUndo)
    {
      // Restores shape elements in Index order like the layer case, but without re-adding
      // entities; only the visibility of the visible layers is reapplied for each restored
      // element.
      if (isUndo)
      {
        foreach (TableShapeElementItemViewModel shapeElementItemViewModel in undoData.Keys)
        {
          TableShapeElementItemViewModel nextShapeElement = DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.FirstOrDefault(m => m.Index > shapeElementItemViewModel.Index);
          if (nextShapeElement != null)
          {
            int index = DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.IndexOf(nextShapeElement);
            DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Insert(index, shapeElementItemViewModel);
          }
          else
          {
            DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Add(shapeElementItemViewModel);
          }
          DxfImportViewModel.SetVisiblityOfLayersOfShapeElements(shapeElementItemViewModel.Visible, new List<TableShapeElementItemViewModel> { shapeElementItemViewModel },
            DxfImportViewModel.TableLayerViewModel.VisibleLayers);
        }
      }
      else
      {
        foreach (TableShapeElementItemViewModel shapeElementItemViewModel in undoData.Keys)
        {
          DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Remove(shapeElementItemViewModel);
        }
      }

      DxfImportViewModel.UpdateVisibilityOfAllEntities();
    }

    private void UpdateDialogTitle(string filePath)
    {
      // Builds the file's directory with a trailing backslash to compare it with the working
      // directory; an ordinal match means the file is the project's working copy, and then neither
      // the title nor FilePath changes.
      string patternWorkingDirectory = Path.GetDirectoryName(filePath) + @"\";
      if (PatternProjectViewModel.WorkingDirectory.Equals(patternWorkingDirectory)) return;
      // Title is the translated application name, " - ", and the full path.
      DialogTitle = Translation[@"DxfImport_ApplicationName"].ToString() + @" - " + filePath;
      DxfFileImportViewModel.FilePath = filePath;
    }
  }
}
