/*
 * Drives the main window of a DXF import tool. It loads one DXF file at a time into a
 * DxfFileViewModel and exposes ribbon commands that rotate, mirror, scale, move, reduce points and
 * convert units on the loaded entities. It can save the file back, or export its visible shape
 * elements so that IImportDxf builds a new pattern project from them. Each geometry edit and each
 * table row removal is recorded in UndoManager together with a callback into the UndoRedo methods
 * near the end, which replay the change through the same tool view model. The DxfFileViewModel
 * setter moves most event handlers from the old file to the new one, and every load through the UI
 * empties the undo history. The shape collection, temporary pattern project view model and stitch
 * density selector are built once in the constructor and reused for every import.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.DocumentManagement;
using ActiproSoftware.Windows.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.DxfImport.Commands;
using Phx.Components.DxfImport.MainWindow.ViewModel.BackstageTabs;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.DxfImport;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement;
using Phx.Components.UI.VmControls.Common.StitchDensitySelector;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using static Phx.Components.ViewModelFactory.ViewModel;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Block = devDept.Eyeshot.Block;
using ScaleUndoCommand = Phx.Components.DxfImport.Commands.ScaleCommand;
using WriteAutodesk = devDept.Eyeshot.Translators.WriteAutodesk;

namespace Phx.Components.DxfImport.MainWindow.ViewModel.MainWindow
{
    /// <summary>
    /// Acts as data context of the DXF import main window. Most command handlers dereference
    /// DxfFileViewModel and its chain without a null check, so they depend on their CanExecute
    /// having found a loaded file and a selection before they run.
    /// </summary>
    [HelpTopic(HelpTopicId.DxfImport_Help)]
    public class MainWindowDxfImportViewModel : ViewModelBase
    {
        /// <summary>
        /// The only extension offered by the Save As filter, and the one OnSaveAsCommandExecute
        /// appends when the chosen name has no extension of its own.
        /// </summary>
        private const string ExtensionList = ".dxf";

        /// <summary>
        /// Translated application name read once in the constructor. UpdateApplicationName falls
        /// back to it when no file path is known, and OnLanguageChanged does not refresh it, so it
        /// keeps the language that was active at start-up.
        /// </summary>
        private readonly string applicationPrefix;
        private string applicationName;
        /// <summary>
        /// Backing field of DxfFileViewModel. Assign through the property, so that event handlers
        /// move to the new file and the old file view model is cleaned up.
        /// </summary>
        private DxfFileViewModel dxfFileViewModel;
        /// <summary>
        /// Project kind chosen by the last New Shape, New Kw Shape or New Grading Shape command.
        /// DoDxfImport stores it here because the completion handler that creates the project only
        /// receives the written file and a success flag.
        /// </summary>
        private PatternProjectKind patternProjectKindToCreate;
        /// <summary>
        /// Tolerance handed to ReducePoints by ReducePointsCommand; starts at 0.5.
        /// </summary>
        private double pointReductionValue = 0.5;
        /// <summary>
        /// Angle in degrees for the custom clockwise rotation; starts at a quarter turn.
        /// </summary>
        private double rotateCustomValue = 90d;
        /// <summary>
        /// Factor for free scaling; 1 keeps the size and is shown as (100%) by
        /// ScaleCustomValueInPercent.
        /// </summary>
        private double scaleCustomValue = 1d;

        #region View Properties

        /// <summary>
        ///   Gets the command to convert the shape elements from centimeters to millimeters.
        /// </summary>
        public ActionRibbonCommand ChangeUnitCmToMmCommand { get; }

        /// <summary>
        ///   Gets the command to convert the shape elements from inches to millimeters.
        /// </summary>
        public ActionRibbonCommand ChangeUnitInchToMmCommand { get; }

        /// <summary>
        ///   Gets the command to exit the application.
        /// </summary>
        public ActionRibbonCommand ExitCommand { get; }

        /// <summary>
        ///   Gets the command to open a new file.
        /// </summary>
        public ActionRibbonCommand LoadCommand { get; }

        /// <summary>
        ///   Gets the command to create mirrored shape elements on horizontal axis.
        /// </summary>
        public ActionRibbonCommand MirrorHorizontalCommand { get; }

        /// <summary>
        ///   Gets the command to create mirrored shape elements on vertical axis.
        /// </summary>
        public ActionRibbonCommand MirrorVerticalCommand { get; }

        /// <summary>
        ///   Gets the command to create mirrored shape elements on both horizontal and vertical axes.
        /// </summary>
        public ActionRibbonCommand MirrorHorizontalAndVerticalCommand { get; }

        /// <summary>
        ///   Gets the command to create a pattern for creating a grading shape.
        /// </summary>
        public ActionRibbonCommand NewGradingShapeCommand { get; }

        /// <summary>
        ///   Gets the command to create a pattern for creating a shape.
        /// </summary>
        public ActionRibbonCommand NewShapeCommand { get; }

        /// <summary>
        ///   Gets the command to create a rotateable kw pattern for creating a shape.
        /// </summary>
        public ActionRibbonCommand NewShapeKwCommand { get; }

        /// <summary>
        ///   Gets the command to move shape elements.
        /// </summary>
        public ActionRibbonCommand MoveShapeCommand { get; }

        /// <summary>
        ///   Gets the command that is executed when the view is closing.
        /// </summary>
        public ActionCommand<CancelEventArgs> OnClosingCommand { get; }

        /// <summary>
        ///   Gets the command that is executed when the redo command is invoked.
        /// </summary>
        public ActionRibbonCommand RedoCommand { get; }

        /// <summary>
        ///   Gets the command to reduce all points which are located in a tolerance less than Observed Points Tolerance to one
        ///   point.
        /// </summary>
        public ActionRibbonCommand ReducePointsCommand { get; }

        /// <summary>
        ///   Gets the command to rotate all shape element counterclockwise by 90 degrees.
        /// </summary>
        public ActionRibbonCommand RotateCounterClockwise90Command { get; }

        /// <summary>
        ///   Gets the command to rotate all shape element clockwise by 90 degrees.
        /// </summary>
        public ActionRibbonCommand RotateClockwise90Command { get; }

        /// <summary>
        ///   Gets the command to rotate all shape element clockwise by custom degrees.
        /// </summary>
        public ActionRibbonCommand RotateClockwiseCustomCommand { get; }

        /// <summary>
        ///   Gets the command to save with another file name.
        /// </summary>
        public ActionRibbonCommand SaveAsCommand { get; }

        /// <summary>
        ///   Gets the command to save the file.
        /// </summary>
        public ActionRibbonCommand SaveCommand { get; }

        /// <summary>
        ///   Gets the command to scale all shape elements by custom factor.
        /// </summary>
        public ActionRibbonCommand ScaleCommand { get; }

        /// <summary>
        ///   Gets the command that is executed when the undo command is invoked.
        /// </summary>
        public ActionRibbonCommand UndoCommand { get; }

        /// <summary>
        ///   Gets the command that is executed when the view should be shown in a help document.
        /// </summary>
        public ActionRibbonCommand ShowToolWindowHelpCommand { get; }

        /// <summary>
        ///   Gets the command that is executed when button1 is pressed.
        /// </summary>
        public ActionRibbonCommand Test1Command { get; set; }

        /// <summary>
        ///   Gets the command that is executed when button2 is pressed.
        /// </summary>
        public ActionRibbonCommand Test2Command { get; set; }

        /// <summary>
        ///   Gets the undo redo manager.
        /// </summary>
        public UndoRedoManager UndoManager { get; } = new UndoRedoManager();

        /// <summary>
        ///   Gets or sets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        public string ApplicationName
        {
            get
            {
                return applicationName;
            }

            set
            {
                // Comparing first keeps a repeated assignment of the same title from raising
                // PropertyChanged, so bindings only refresh on a real change.
                if (ApplicationName != value)
                {
                    applicationName = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///   Gets the backstage viewer recent viewmodel.
        /// </summary>
        public BackstageViewerRecentViewModel BackstageViewerRecentViewModel { get; }

        /// <summary>
        ///   Gets the text for the copyright.
        /// </summary>
        /// <value>The copyright.</value>
        public string CopyrightText => Translation["MainWindow_TextBlock_CopyrightText"].ToString();

        /// <summary>
        ///   Gets or sets the display text.
        /// </summary>
        /// <value>The display text.</value>
        public string DisplayText { get; set; }

        /// <summary>
        /// Current DXF file, null until a file has loaded successfully. The setter first unhooks
        /// the old import view model's events and calls its Cleanup, then hooks the new one,
        /// refreshes the title from the new path and raises PropertyChanged. Without this order,
        /// the old view models would keep calling into this object and would add undo entries for a
        /// file that is no longer shown.
        /// </summary>
        public DxfFileViewModel DxfFileViewModel
        {
            get => dxfFileViewModel;
            set
            {
                if (DxfFileViewModel != value)
                {
                    // The tool view model and its SaveSuccessful event may be missing; the
                    // handlers are only removed where they could have been attached.
                    if (dxfFileViewModel?.DxfImportViewModel != null)
                    {
                        dxfFileViewModel.DxfImportViewModel.SaveForImportFinished -=
                            OnDxfImportFinishedViewModelSaveForImportFinished;

                        if (dxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel != null)
                        {
                            dxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SaveSuccessful -=
                                OnDxfImportToolViewModelSaveSuccessful;
                        }

                        DxfFileViewModel.DxfImportViewModel.RemoveLayerTableItem -=
                            OnLayerTableItemRemoved;
                        DxfFileViewModel.DxfImportViewModel.RemoveShapeElementTableItem -=
                            OnShapeElementTableItemRemoved;
                    }
                    // Cleanup of the old file runs after its handlers are gone, so any event it
                    // raises no longer reaches this object.
                    dxfFileViewModel?.Cleanup();

                    dxfFileViewModel = value;

                    // The new file gets the same set of handlers. The MoveShapeElement handler of
                    // the model is not among them; LoadFile attaches that one after this setter
                    // has run.
                    if (dxfFileViewModel?.DxfImportViewModel != null)
                    {
                        dxfFileViewModel.DxfImportViewModel.SaveForImportFinished +=
                            OnDxfImportFinishedViewModelSaveForImportFinished;

                        if (dxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel != null)
                        {
                            dxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SaveSuccessful +=
                                OnDxfImportToolViewModelSaveSuccessful;
                        }

                        DxfFileViewModel.DxfImportViewModel.RemoveLayerTableItem += OnLayerTableItemRemoved;
                        DxfFileViewModel.DxfImportViewModel.RemoveShapeElementTableItem +=
                            OnShapeElementTableItemRemoved;
                    }

                    // A null path, when the property is set to null, resets the title to the plain
                    // application name.
                    UpdateApplicationName(DxfFileViewModel?.FilePath);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///   Gets the type of the file format.
        /// </summary>
        public string FileFormat
        {
            get
            {
                // Resolved on every read; LoadLatestSchema runs each time before the schema
                // version is returned.
                var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();

                if (storageSchema != null)
                {
                    storageSchema.LoadLatestSchema();
                    return storageSchema.SchemaVersion;
                }

                // Fallback version text when no storage schema instance can be obtained.
                return "0.0";
            }
        }

        /// <summary>
        ///   Gets the grading properties data.
        /// </summary>
        /// <value>The grading properties data.</value>
        public IGradingPropertiesData GradingPropertiesData => ShapeCollection.Grading.GradingProperties;

        /// <summary>
        ///   Gets the import DXF business.
        /// </summary>
        public IImportDxf ImportDxfBusiness { get; }

        /// <summary>
        ///   Gets a value indicating whether this object is in design mode
        /// </summary>
        [JetBrains.Annotations.UsedImplicitly]
        public static bool IsDesign
        {
            get { return false; }
        }

        /// <summary>
        ///   Gets a value indicating whether data has been modified.
        /// </summary>
        public bool IsModified => DxfFileViewModel?.DxfImportViewModel?.DxfImportToolViewModel?.IsModified ?? false;

        /// <summary>
        ///   Gets a value indicating whether the test group is visible.
        /// </summary>
        public bool IsTestGroupVisible
        {
            // True only when the Windows account name equals one fixed value, so the test ribbon
            // group stays hidden for every other user.
            get { return System.Environment.UserName == "devuser"; }
        }

        /// <summary>
        /// Temporary pattern project view model created in the constructor. Each DxfFileViewModel
        /// is built against it, and UpdateApplicationName uses its WorkingDirectory to tell import
        /// exports apart from ordinary saves.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectViewModel { get; set; }

        public double PointReductionValue
        {
            get { return pointReductionValue; }

            set
            {
                // Changes of at most 0.001 are ignored: going from 0.5 to 0.5005 raises nothing
                // and keeps 0.5, while 0.5 to 0.6 is stored and notified.
                if (Math.Abs(PointReductionValue - value) > 0.001)
                {
                    pointReductionValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///   Gets or sets the custom rotation angle.
        /// </summary>
        public double RotateCustomValue
        {
            get { return rotateCustomValue; }

            set
            {
                // double.Epsilon is the smallest positive double, so in practice any value that is
                // not exactly equal counts as a change.
                if (Math.Abs(RotateCustomValue - value) > double.Epsilon)
                {
                    rotateCustomValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Free scale factor used by ScaleCommand and recorded in its undo entry.
        /// </summary>
        public double ScaleCustomValue
        {
            get { return scaleCustomValue; }

            set
            {
                if (Math.Abs(ScaleCustomValue - value) > double.Epsilon)
                {
                    scaleCustomValue = value;
                    // The percent text is derived from this value and has no setter of its own, so
                    // its binding must be told separately.
                    OnPropertyChanged(() => ScaleCustomValueInPercent);
                    OnAutoPropertyChanged();
                }
            }
        }

        public string ScaleCustomValueInPercent
        {
            // Rounded to two decimals and formatted with the current culture: 1.5 gives (150%),
            // and 0.33333 gives 33.333, which rounds to (33.33%).
            get { return "(" + Math.Round(scaleCustomValue * 100, 2) + "%)"; }
        }

        /// <summary>
        ///   Gets the view model which represent the current shape collection.
        /// </summary>
        /// <value>The shape collection view model.</value>
        public IShapeCollection ShapeCollection { get; set; }

        /// <summary>
        ///   Gets the stitch density selector view model.
        /// </summary>
        /// <value>The stitch density selector view model.</value>
        public StitchDensitySelectorViewModel StitchDensitySelectorViewModel { get; }

        /// <summary>
        ///   Gets the sub stream.
        /// </summary>
        /// <value>The sub stream.</value>
        public string SubStream
        {
            get
            {
                // A release build shows no status string, which also makes VersionText pick its
                // shorter form.
                if (VersionStatus.StringWithStatus == "RELEASE")
                {
                    return string.Empty;
                }

                return VersionStatus.StringWithStatus;
            }
        }

        /// <summary>
        ///   Gets the version text.
        /// </summary>
        /// <value>The version text.</value>
        public string VersionText
        {
            get
            {
                // Without a status string, or for a release, the suite version is shown.
                // Otherwise the numeric version is shown with its status and date.
                return string.IsNullOrEmpty(SubStream)
                           ? VersionStatus.SuiteVersion + ", " + VersionStatus.Numeric
                           : VersionStatus.Numeric + " (" +
                             VersionStatus.StringWithStatus + ", " + VersionStatus.DateTime + ")";
            }
        }

        #endregion

        /// <summary>
        /// Builds every ribbon command first, then the model objects in an order they depend on:
        /// the shape collection and its first shape, the template loaded into that collection's
        /// stitch density table, the temporary pattern project view model wrapping the collection's
        /// project, and finally the stitch density selector, which takes its table view model and
        /// grading properties from those two.
        /// </summary>
        public MainWindowDxfImportViewModel()
        {
            // Read before any file is loaded, so the title has a value from the start.
            applicationPrefix = Translation["DxfImport_ApplicationName"].ToString();
            applicationName = applicationPrefix;

            // Load and Exit are created without a CanExecute delegate; Save and Save As are given
            // one.
            LoadCommand = new ActionRibbonCommand(OnLoadCommandExecute)
                          {
                              LabelTranslationKey = "DxfImport_Load_Command",
                              ImageSourceSmallKey = "FileOpen16",
                              ImageSourceLargeKey = "FileOpen32"
                          };

            // Save is enabled only with unsaved changes, see OnSaveCommandCanExecute.
            SaveCommand = new ActionRibbonCommand(OnSaveCommandExecute, OnSaveCommandCanExecute, true)
                          {
                              LabelTranslationKey = "DxfImport_Save_Command",
                              ImageSourceSmallKey = "FileSave16",
                              ImageSourceLargeKey = "FileSave32"
                          };

            SaveAsCommand = new ActionRibbonCommand(OnSaveAsCommandExecute, OnSaveAsCommandCanExecute, true)
                            {
                                LabelTranslationKey = "DxfImport_SaveAs_Command",
                                ImageSourceSmallKey = "FileSaveAs16",
                                ImageSourceLargeKey = "FileSaveAs32"
                            };

            ExitCommand = new ActionRibbonCommand(OnExitCommandExecute)
                          {
                              LabelTranslationKey = "DxfImport_Exit_Command",
                              ImageSourceSmallKey = "FileCloseRed16",
                              ImageSourceLargeKey = "FileCloseRed32"
                          };

            // All selection-based geometry commands share OnCommandCanExecute_IsAnyItemSelected,
            // so they stay disabled until a file is loaded and something in it is selected.
            RotateCounterClockwise90Command =
                new ActionRibbonCommand(OnRotateCounterClockwise90CommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                {
                    LabelTranslationKey = "DxfImport_RotateCounterClockwise90",
                    ScreenTipDescriptionTranslationKey = "DxfImport_RotateCounterClockwise90Tooltip",
                    ScreenTipHeaderTranslationKey = "DxfImport_RotateCounterClockwise90TooltipHeader",
                    ImageSourceSmallKey = "RotateLeft16"
                };

            RotateClockwise90Command =
                new ActionRibbonCommand(OnRotateClockwise90CommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                {
                    LabelTranslationKey = "DxfImport_RotateClockwise90",
                    ScreenTipDescriptionTranslationKey = "DxfImport_RotateClockwise90Tooltip",
                    ScreenTipHeaderTranslationKey = "DxfImport_RotateClockwise90TooltipHeader",
                    ImageSourceSmallKey = "DrawingToolRotateSelection16"
                };

            RotateClockwiseCustomCommand =
                new ActionRibbonCommand(OnRotateClockwiseCustomCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                {
                    LabelTranslationKey = "DxfImport_RotateClockwiseCustom",
                    ScreenTipDescriptionTranslationKey = "DxfImport_RotateClockwiseCustomTooltip",
                    ScreenTipHeaderTranslationKey = "DxfImport_RotateClockwiseCustomTooltipHeader",
                    ImageSourceSmallKey = "RotateFree16"
                };
            
            MirrorHorizontalCommand = new ActionRibbonCommand(OnMirrorHorizontalCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                                      {
                                          LabelTranslationKey = "DxfImport_MirrorHorizontal",
                                          ScreenTipDescriptionTranslationKey = "DxfImport_MirrorHorizontalTooltip",
                                          ScreenTipHeaderTranslationKey = "DxfImport_MirrorHorizontalTooltipHeader",
                                          ImageSourceSmallKey = "MirrorHorizontalToolOption16"
                                      };

            MirrorVerticalCommand = new ActionRibbonCommand(OnMirrorVerticalCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                                    {
                                        LabelTranslationKey = "DxfImport_MirrorVertical",
                                        ScreenTipDescriptionTranslationKey = "DxfImport_MirrorVerticalTooltip",
                                        ScreenTipHeaderTranslationKey = "DxfImport_MirrorVerticalTooltipHeader",
                                        ImageSourceSmallKey = "MirrorVerticalToolOption16"
                                    };

            MirrorHorizontalAndVerticalCommand = new ActionRibbonCommand(OnMirrorHorizontalAndVerticalCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                                    {
                                        LabelTranslationKey = "DxfImport_MirrorHorizontalAndVertical",
                                        ScreenTipDescriptionTranslationKey = "DxfImport_MirrorHorizontalAndVerticalTooltip",
                                        ScreenTipHeaderTranslationKey = "DxfImport_MirrorHorizontalAndVerticalTooltipHeader",
                                        ImageSourceSmallKey = "MirrorBothToolOption16"
                                    };

            ReducePointsCommand = new ActionRibbonCommand(OnReducePointsCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                                              {
                                                  LabelTranslationKey = "DxfImport_ReducePoints",
                                                  ScreenTipDescriptionTranslationKey = "DxfImport_ReducePointsTooltip",
                                                  ScreenTipHeaderTranslationKey = "DxfImport_ReducePointsTooltipHeader",
                                                  ImageSourceSmallKey = "Apply16"
                                              };

            // Both unit commands go through one handler; the enum value chooses the conversion and
            // the factor recorded for undo.
            ChangeUnitCmToMmCommand =
                new ActionRibbonCommand(() => OnChangeUnitCommandExecute(ShapeConversionUnit.CmToMm), OnCommandCanExecute_IsAnyItemSelected, true)
                {
                    LabelTranslationKey = "DxfImport_ScaleCmToMm",
                    ScreenTipDescriptionTranslationKey = "DxfImport_ScaleCmToMmTooltip",
                    ScreenTipHeaderTranslationKey = "DxfImport_ScaleCmToMmTooltipHeader",
                    ImageSourceSmallKey = "Apply16"
                };

            ChangeUnitInchToMmCommand =
                new ActionRibbonCommand(() => OnChangeUnitCommandExecute(ShapeConversionUnit.InchToMm), OnCommandCanExecute_IsAnyItemSelected, true)
                {
                    LabelTranslationKey = "DxfImport_ScaleInchToMm",
                    ScreenTipDescriptionTranslationKey = "DxfImport_ScaleInchToMmTooltip",
                    ScreenTipHeaderTranslationKey = "DxfImport_ScaleInchToMmTooltipHeader",
                    ImageSourceSmallKey = "Apply16"
                };

            // The label and tooltip keys use the Commands_ prefix, unlike the other DXF import
            // commands; the header and the label share one key.
            ScaleCommand = new ActionRibbonCommand(OnScaleCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                           {
                               LabelTranslationKey = "Commands_DxfImport_ScaleFree",
                               ScreenTipDescriptionTranslationKey = "Commands_DxfImport_ScaleFree_Tooltip",
                               ScreenTipHeaderTranslationKey = "Commands_DxfImport_ScaleFree",
                               ImageSourceSmallKey = "Apply16"
                           };


            // Undo and Redo are enabled only while UndoManager has an entry in that direction.
            UndoCommand = new ActionRibbonCommand(OnUndoCommandExecute, OnUndoCommandCanExecute, true)
                          {
                              LabelTranslationKey = "Undo",
                              ScreenTipDescriptionTranslationKey = "UndoTooltip",
                              ImageSourceSmallKey = "Undo16",
                              ImageSourceLargeKey = "Undo32"
                          };

            RedoCommand = new ActionRibbonCommand(OnRedoCommandExecute, OnRedoCommandCanExecute, true)
                          {
                              LabelTranslationKey = "Redo",
                              ScreenTipDescriptionTranslationKey = "RedoTooltip",
                              ImageSourceSmallKey = "Redo16",
                              ImageSourceLargeKey = "Redo32"
                          };

            // New Shape and New Kw Shape share one CanExecute and differ only in the project kind
            // they pass to DoDxfImport.
            NewShapeCommand = new ActionRibbonCommand(OnNewShapeCommandExecute, OnNewShapeCommandCanExecute, true)
                              {
                                  LabelTranslationKey = "DxfImport_CreateNewShape",
                                  ScreenTipDescriptionTranslationKey = "DxfImport_CreateNewShapeTooltip",
                                  ScreenTipHeaderTranslationKey = "DxfImport_CreateNewShapeTooltipHeader",
                                  ImageSourceSmallKey = "LineShapeGreen16",
                                  ImageSourceLargeKey = "LineShapeGreen32"
                              };

            NewShapeKwCommand = new ActionRibbonCommand(OnNewShapeKwCommandExecute, OnNewShapeCommandCanExecute, true)
                                {
                                    LabelTranslationKey = "DxfImport_CreateNewKwShape",
                                    ScreenTipDescriptionTranslationKey = "DxfImport_CreateNewKwShapeTooltip",
                                    ScreenTipHeaderTranslationKey = "DxfImport_CreateNewShapeKwTooltipHeader",
                                    ImageSourceSmallKey = "KwLineShapeGreen16",
                                    ImageSourceLargeKey = "KwLineShapeGreen32"
                                };

            // The grading command has its own CanExecute delegate, which checks the same
            // AreItemsVisible flag as the other two.
            NewGradingShapeCommand = new ActionRibbonCommand(OnNewGradingShapeCommandExecute, OnNewGradingShapeCommandCanExecute, true)
            {
                LabelTranslationKey = "DxfImport_CreateNewGradingShape",
                ScreenTipDescriptionTranslationKey = "DxfImport_CreateNewGradingShapeTooltip",
                ScreenTipHeaderTranslationKey = "DxfImport_CreateNewGradingShapeTooltipHeader",
                ImageSourceSmallKey = "FormularShapeGreen16",
                ImageSourceLargeKey = "FormularShapeGreen32"
            };


            // Large and small image of the move command use the same resource key.
            MoveShapeCommand = new ActionRibbonCommand(OnMoveShapeCommandExecute, OnCommandCanExecute_IsAnyItemSelected, true)
                               {
                                   LabelTranslationKey = "DxfImport_Label_MoveShapeCommand",
                                   ScreenTipDescriptionTranslationKey = "DxfImport_Screentip_MoveShapeCommand",
                                   ImageSourceSmallKey =
                                       "MoveWithKeyboardKeys16",
                                   ImageSourceLargeKey =
                                       "MoveWithKeyboardKeys16"
                               };

            ShowToolWindowHelpCommand = new ActionRibbonCommand(OnShowToolWindowHelpCommandExecute)
                                        {
                                            LabelTranslationKey = "Help",
                                            ScreenTipDescriptionTranslationKey = "HelpTooltip",
                                            ImageSourceSmallKey = "Help16",
                                            ImageSourceLargeKey = "Help32"
                                        };

            // Both test commands overwrite their Label in their CanExecute, so the labels set here
            // only show until the first evaluation.
            Test1Command = new ActionRibbonCommand(OnTest1CommandExecute, OnTest1CommandCanExecute, true)
                           {
                               Label = "Test 1",
                               ImageSourceLargeKey = "Dummy32",
                               ImageSourceSmallKey = "Dummy16"
                           };

            Test2Command = new ActionRibbonCommand(OnTest2CommandExecute, OnTest2CommandCanExecute, true)
                           {
                               Label = "Test 2",
                               ImageSourceLargeKey = "Dummy32",
                               ImageSourceSmallKey = "Dummy16"
                           };

            BackstageViewerRecentViewModel = new BackstageViewerRecentViewModel();

            // The stitch density table used by the selector further down belongs to this
            // collection's grading data, so the collection must exist and have its shape first.
            ShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            ShapeCollection.CreateShape();

            ImportDxfBusiness = DependencyInjectionFactory.GetInstance<IImportDxf>();

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            // Fills the stitch density table of the new shape collection from the template, before
            // any view model is built over it.
            templateManager.LoadSpezificTemplate(ShapeCollection.Grading.TableStitchDensity);

            // This view model is passed to every DxfFileViewModel that LoadFile creates, and its
            // WorkingDirectory is compared in UpdateApplicationName.
            PatternProjectViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(ShapeCollection.PatternProject);

            // The selector works on the stitch density table of the temporary project. Its current
            // item supplies the stitch density when a project is created from an import, and
            // CreateAndSetStitchDensityItemIfNeccessary adds an item to the same table when none
            // is chosen.
            StitchDensitySelectorViewModel =
                new StitchDensitySelectorViewModel(
                    PatternProjectViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel,
                    true)
                {
                    GradingPropertiesData = GradingPropertiesData,
                    DescriptionTranslationKey = "TPL_34D59FFA-64B9-4431-847B-E936BB2F2867",
                    HeaderTranslationKey = "NewGradingShapeDialog_StitchDensity"
                };

            OnClosingCommand = new ActionCommand<CancelEventArgs>(OnClosingCommandExecute);
            // Pushes translated texts into the ribbon library once at start; OnLanguageChanged
            // repeats this.
            UpdateActiProResources();
        }

        /// <summary>
        ///   Releases the event subscriptions of the current DXF file.
        /// </summary>
        public override void Cleanup()
        {
            // Unlike the DxfFileViewModel setter, this also detaches the MoveShapeElement handler
            // that LoadFile attached to the model.
            if (DxfFileViewModel?.DxfImportViewModel != null)
            {
                DxfFileViewModel.DxfImportViewModel.SaveForImportFinished -=
                    OnDxfImportFinishedViewModelSaveForImportFinished;

                if (DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel != null)
                {
                    DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SaveSuccessful -=
                        OnDxfImportToolViewModelSaveSuccessful;
                    DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.DxfModel.MoveShapeElement -=
                        DxfModelOnMoveShapeElement;
                }

                DxfFileViewModel.DxfImportViewModel.RemoveLayerTableItem -= OnLayerTableItemRemoved;
                DxfFileViewModel.DxfImportViewModel.RemoveShapeElementTableItem -= OnShapeElementTableItemRemoved;
            }

            // The file view model is cleaned up but stays assigned to the property.
            DxfFileViewModel?.Cleanup();
        }

        /// <summary>
        ///   Handles hot keys delegated by main window.
        /// </summary>
        /// <param name="keyEventArgs"> The key event arguments. </param>
        public void DelegateHotKey(KeyEventArgs keyEventArgs)
        {
            // Each window that holds keyboard focus and implements IHotKeyClient is offered the
            // key first. The main window's own handling only runs when the handled flag left by
            // those clients is false.
            bool handlingDone = false;

            // Handle hot keys of the focused windows.
            if (!handlingDone)
            {
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    if (window.IsKeyboardFocusWithin)
                    {
                        var hotKeyClient = window as IHotKeyClient;
                        if (hotKeyClient != null)
                        {
                            // The flag is overwritten for every focused client found, so the last
                            // one visited decides whether the main window handler is skipped.
                            keyEventArgs.Handled = hotKeyClient.HandleHotKey(keyEventArgs);
                            handlingDone = keyEventArgs.Handled;
                        }
                    }
                }
            }

            // Handle main window hot keys.
            if (!handlingDone)
            {
                // Only reached when no focused client claimed the key.
                keyEventArgs.Handled = HandleHotKey(keyEventArgs);
                handlingDone = keyEventArgs.Handled;
            }
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // HotkeyConfiguration maps the key to an action. Only the help topic is handled here;
            // every other action goes to the base class, whose result is returned.
            HotkeyActions actionCommands = HotkeyConfiguration.GetHotKeyAction(this, e);

            switch (actionCommands)
            {
                case HotkeyActions.HelpTopic:
                    OnShowToolWindowHelpCommandExecute();
                    return true;
                default:
                    return base.HandleHotKey(e);
            }
        }

        /// <summary>
        /// Loads the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void LoadFile(string fileName)
        {
            // A recent-file entry can point to a deleted file. The user is told, every recent
            // entry with that location is removed, and the shortened list is written back to
            // InterProcessData so the removal persists.
            if (!File.Exists(fileName))
            {
                PhxMessageBox.Show(string.Format(Translation["DxfImport_FileNotFound_Label"].ToString(), fileName), Translation["DxfImport_ApplicationName"].ToString());
                BackstageViewerRecentViewModel.RecentDocumentManager.Documents.RemoveAll(x => x.Location == new Uri(fileName));
                InterProcessData.SetRecentFileListDxfImportV2(XElement.Parse(BackstageViewerRecentViewModel.RecentDocumentManager.Serialize()));
                return;
            }

            // The wait cursor covers the import, which happens while the file view model is being
            // constructed.
            Mouse.SetCursor(Cursors.Wait);
            var dxfFileViewModel = new DxfFileViewModel(fileName, PatternProjectViewModel);

            // A failed import keeps the current file and its view models in place. Only a
            // successful one replaces it, through the property setter, which also cleans up the
            // old file.
            if (dxfFileViewModel.ImportSuccess)
            {
                DxfFileViewModel = dxfFileViewModel;
                // Moves made in the model are reported here after they have happened and are
                // turned into undo entries by DxfModelOnMoveShapeElement.
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.DxfModel.MoveShapeElement +=
                    DxfModelOnMoveShapeElement;
            }

            Mouse.SetCursor(Cursors.Arrow);
        }

        public override void OnLanguageChanged()
        {
            OnPropertyChanged(() => CopyrightText);
            UpdateActiProResources();
            base.OnLanguageChanged();
        }

        /// <summary>
        ///   Opens the recent file list item.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The <see cref="ExecutedRoutedEventArgs" /> /> instance containing the event data. </param>
        public void OpenRecentFileListItem(object sender, ExecutedRoutedEventArgs e)
        {
            // The recent file list passes the clicked document reference as the command parameter;
            // any other parameter makes this method do nothing.
            var documentReference = e.Parameter as IDocumentReference;

            if (documentReference != null)
            {
                var location = documentReference.Location.LocalPath;

                // Unlike Load, this prompt depends on the undo history rather than on IsModified.
                if (UndoManager.CanUndo)
                {
                    string message = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Text"].ToString();
                    string caption = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Title"].ToString();

                    var result =
                        PhxMessageBox.Show(message, caption, MessageBoxButton.YesNoCancel);
                    // Cancel stops the load; Yes saves first; No, or a box closed with no result,
                    // loads without saving. After Yes the load goes ahead even if the save did not
                    // complete.
                    switch (result)
                    {
                        case MessageBoxResult.None:
                            break;
                        case MessageBoxResult.Cancel:
                            return;
                    }

                    if (result == MessageBoxResult.Yes)
                    {
                        SaveCommand.Execute();
                    }
                }

                LoadFile(location);
                // The undo entries refer to entities of the previous file, so the history is
                // emptied once the new file has been loaded.
                UndoManager.Clear();
            }
        }

        /// <summary>
        /// The event carries the start point, the end point and the moved entity. The move has
        /// already been applied, so only the undo entry is added here, and it is replayed by
        /// UndoRedoMoveShapeItem.
        /// </summary>
        private void DxfModelOnMoveShapeElement(object sender, EventArgs<Point3D, Point3D, Entity> e)
        {
            var tuple = new Tuple<Point3D, Point3D, Entity>(e.FirstArgument, e.SecondArgument, e.ThirdArgument);
            UndoManager.Add(new MoveShapeItemCommand(UndoRedoMoveShapeItem, tuple));
        }

        /// <summary>
        /// Tells whether the window may close: true when nothing is modified or the user answers
        /// No, false on Cancel, and after Yes only if the save cleared IsModified.
        /// </summary>
        private bool CanCloseMainWindow()
        {
            if (IsModified)
            {
                var message = Translation["MainWindow_PhxMessageBox_TextDoYouWantToSaveChanges"].ToString();
                var caption = Translation["MainWindow_PhxMessageBox_CaptionSaveChanges"].ToString();

                var result = PhxMessageBox.Show(message, caption, MessageBoxButton.YesNoCancel);
                switch (result)
                {
                    case MessageBoxResult.None:
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                }

                if (result == MessageBoxResult.Yes)
                {
                    SaveCommand.Execute();

                    // Save leaves the data marked as modified if it did not go through. In that
                    // case closing is refused.
                    if (IsModified)
                    {
                        // Save was not successfull.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// When the selector has no current stitch density, it creates a table item from the height
        /// and width shown in the selector, using the height as rows and the width as needles. It
        /// adds the item to the table and then selects the view model whose DataItem is that new
        /// item.
        /// </summary>
        private void CreateAndSetStitchDensityItemIfNeccessary()
        {
            if (StitchDensitySelectorViewModel.CurrentTableItemStitchDensityViewModel == null)
            {
                ITableItemRefStitchDensity newItem = StitchDensitySelectorViewModel.StitchDensityTableViewModel.CreateItem();
                newItem.Description = Translation["DxfImport_Default_StitchDensityDescription"].ToString();
                newItem.Rows = StitchDensitySelectorViewModel.StitchDensityHeight;
                newItem.Needles = StitchDensitySelectorViewModel.StitchDensityWidth;

                StitchDensitySelectorViewModel.StitchDensityTableViewModel.AddItem(newItem);

                StitchDensitySelectorViewModel.CurrentTableItemStitchDensityViewModel =
                    StitchDensitySelectorViewModel.StitchDensityTableViewModel.Items.FirstOrDefault(
                        e => e.DataItem == newItem);
            }
        }

        /// <summary>
        ///   Does the DXF import into new project.
        /// </summary>
        private void DoDxfImport(PatternProjectKind patternProjectKind)
        {
            // Only shape elements marked visible are exported. The completion handler sets the
            // cursor back to the arrow when the export reports success.
            Mouse.SetCursor(Cursors.Wait);

            var shapeElements =
                DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Where(e => e.Visible).ToList();
            // Stored for OnDxfImportFinishedViewModelSaveForImportFinished, which creates the
            // project once the export reports back.
            patternProjectKindToCreate = patternProjectKind;

            var fii = new FileInfo(DxfFileViewModel.FilePath);
            // The export keeps the source file name inside the working directory: C:\Data\part.dxf
            // with working directory C:\Work\ gives C:\Work\part.dxf. The parts are joined by
            // plain concatenation, so the working directory has to end with a separator.
            var tempFileName = DxfFileViewModel.WorkingDirectory + fii.Name;

            // Block reference transformations are written into the entities of the exported
            // elements before they are saved.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock(shapeElements);
            DxfFileViewModel.DxfImportViewModel.SaveShapeElementsForImport(tempFileName, shapeElements);
        }

        /// <summary>
        ///   Builds the path of a dump file next to the current DXF file.
        /// </summary>
        /// <param name="suffix"> The optional suffix of the file name. </param>
        private string GetDumpFilePath(string suffix = null)
        {
            // Joins folder, base name, _DUMP, an optional suffix and .txt: for C:\a\part.dxf with
            // suffix 0 this gives C:\a\part_DUMP_0.txt, and with no suffix C:\a\part_DUMP.txt.
            return Path.GetDirectoryName(DxfFileViewModel.FilePath) + @"\" +
                   Path.GetFileNameWithoutExtension(DxfFileViewModel.FilePath) + "_DUMP" +
                   (!string.IsNullOrEmpty(suffix) ? "_" + suffix : string.Empty) + ".txt";
        }

        #region Command handlers

        private void OnChangeUnitCommandExecute(ShapeConversionUnit conversionUnit)
        {
            // Returns without effect, and adds no undo entry, when no file is loaded.
            if (DxfFileViewModel == null)
            {
                return;
            }

            // The recorded factor matches the conversion: 1 cm is 10 mm, so a 5 cm edge becomes 50
            // mm, and UndoRedoScale later applies this factor through ScaleAllEntities.
            if (conversionUnit == ShapeConversionUnit.CmToMm)
            {
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ConvertToUnit(conversionUnit);
                UndoManager.Add(new ScaleUndoCommand(UndoRedoScale, 10d));
                return;
            }

            // Every other unit value is treated as inch to millimetre and recorded with 25.4, so a
            // 2 inch edge becomes 50.8 mm.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ConvertToUnit(conversionUnit);
            UndoManager.Add(new ScaleUndoCommand(UndoRedoScale, 25.4));
        }

        private void OnClosingCommandExecute(CancelEventArgs e)
        {
            // Moving focus first lets a control that commits its value when it loses focus do so
            // before IsModified is checked.
            VisualHelperClass.MoveFocusToNextUiElement();
            e.Cancel = !CanCloseMainWindow();

            if (!e.Cancel)
            {
                // Handlers are released only when the close really goes ahead; a cancelled close
                // leaves everything attached.
                Cleanup();
            }
        }

        private bool OnCommandCanExecute_IsAnyItemSelected(object obj)
        {
            // False while no file is loaded; otherwise the tool view model decides from its
            // current selection.
            return DxfFileViewModel != null &&
                   DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.IsAnyItemSelected();
        }

        private void OnExitCommandExecute()
        {
            // Only asks the main window to close. This method does not prompt for unsaved changes
            // itself.
            System.Windows.Application.Current.MainWindow?.Close();
        }

        private void OnLoadCommandExecute()
        {
            // Same three-way prompt as when closing. Here Cancel stops the load, and a failed save
            // does not keep the open dialog from appearing.
            if (IsModified)
            {
                string message = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Text"].ToString();
                string caption = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Title"].ToString();

                var result = PhxMessageBox.Show(message, caption, MessageBoxButton.YesNoCancel);
                switch (result)
                {
                    case MessageBoxResult.None:
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }

                if (result == MessageBoxResult.Yes)
                {
                    SaveCommand.Execute();
                }
            }

            // Lets the user pick exactly one existing file, filtered to .dxf below.
            var openFileDialog = new CommonOpenFileDialog
                                 {
                                     EnsureFileExists = true,
                                     EnsurePathExists = true,
                                     EnsureValidNames = true,
                                     Multiselect = false
                                 };

            string filterName = Translation["MainWindow_CommonSaveFileDialog_DxfFiles"].ToString();
            openFileDialog.Filters.Add(new CommonFileDialogFilter(filterName, "*.dxf"));
            // Starts in the last DXF folder kept in InterProcessData; the folder of the chosen
            // file replaces it below.
            openFileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForDxfs();

            if (openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            var directory = Path.GetDirectoryName(openFileDialog.FileName);
            if (directory != null)
            {
                InterProcessData.SetLastDirectoryForDxfs(directory);
            }

            LoadFile(openFileDialog.FileName);
            // Emptied after LoadFile returns, since any entries would belong to the file shown
            // before.
            UndoManager.Clear();
        }

        private void OnMirrorHorizontalAndVerticalCommandExecute()
        {
            // Mirrors the current selection and hands that selection to the undo entry. The
            // callback takes no undo flag, so undo and redo both mirror again, which restores the
            // entities because mirroring twice on the same axes gives back the original.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.MirrorOnHorizontalAndVerticalAxis();
            UndoManager.Add(new MirrorCommand(UndoRedoMirrorOnHorizontalAndVerticalAxis,
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
        }

        private void OnMirrorHorizontalCommandExecute()
        {
            // Same pattern as the combined mirror, on the horizontal axis only.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.MirrorOnHorizontalAxis();
            UndoManager.Add(new MirrorCommand(UndoRedoMirrorOnHorizontalAxis,
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
        }

        private void OnMirrorVerticalCommandExecute()
        {
            // Same pattern as the combined mirror, on the vertical axis only.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.MirrorOnVerticalAxis();
            UndoManager.Add(new MirrorCommand(UndoRedoMirrorOnVerticalAxis,
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
        }

        private bool OnNewGradingShapeCommandCanExecute(object obj)
        {
            // False while no file or import view model exists; otherwise the import view model's
            // AreItemsVisible decides.
            return DxfFileViewModel?.DxfImportViewModel?.AreItemsVisible ?? false;
        }

        private void OnNewGradingShapeCommandExecute()
        {
            DoDxfImport(PatternProjectKind.GradingShapes);
        }

        private bool OnNewShapeCommandCanExecute(object obj)
        {
            return DxfFileViewModel?.DxfImportViewModel?.AreItemsVisible ?? false;
        }

        /// <summary>
        /// The New commands differ only in the PatternProjectKind; the project itself is created
        /// once the export reports success.
        /// </summary>
        private void OnNewShapeCommandExecute()
        {
            DoDxfImport(PatternProjectKind.LineShapes);
        }

        private void OnNewShapeKwCommandExecute()
        {
            DoDxfImport(PatternProjectKind.LineShapesKw);
        }

        private void OnMoveShapeCommandExecute()
        {
            // Hands over to the tool view model's working mode. Moves made afterwards come back
            // through DxfModelOnMoveShapeElement as undo entries.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SetWorkingMode();
        }

        private bool OnRedoCommandCanExecute(object obj)
        {
            return UndoManager.CanRedo;
        }

        private void OnRedoCommandExecute()
        {
            // Undo and redo both step one entry at a time.
            UndoManager.Redo(1);
        }

        private void OnReducePointsCommandExecute()
        {
            // ReducePoints returns the changes grouped by block reference, each with its entity
            // and change type. They are kept in the undo entry so that UndoRedoPointReduction can
            // revert or repeat exactly those changes.
            var changes = DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ReducePoints(PointReductionValue);
            UndoManager.Add(new PointReductionCommand(UndoRedoPointReduction, changes));
        }

        private void OnRotateClockwise90CommandExecute()
        {
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.RotateClockwise();
            // A clockwise quarter turn is recorded as 90 with -90 as its opposite; both values are
            // applied through UndoRedoRotation, which rotates the given selection.
            UndoManager.Add(new RotateCommand(UndoRedoRotation, 90d, -90d,
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
        }

        private void OnRotateClockwiseCustomCommandExecute()
        {
            // Rotate receives the custom angle and true. The entry records the angle and its
            // negation, so a custom value of 30 records 30 and -30.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.Rotate(RotateCustomValue, true);
            UndoManager.Add(new RotateCommand(UndoRedoRotation, RotateCustomValue, -RotateCustomValue,
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
        }

        private void OnRotateCounterClockwise90CommandExecute()
        {
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.RotateCounterClockwise();
            // Counter-clockwise is recorded with the signs swapped, -90 then 90.
            UndoManager.Add(new RotateCommand(UndoRedoRotation, -90d, 90d,
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.SelectedItems));
        }

        private bool OnSaveAsCommandCanExecute(object obj)
        {
            // Available whenever a file is loaded, modified or not.
            return DxfFileViewModel != null;
        }

        private void OnSaveAsCommandExecute()
        {
            // The dialog opens in the current file's folder with its name filled in.
            var saveFileDialog = new CommonSaveFileDialog
                                 {
                                     DefaultDirectory = Path.GetDirectoryName(DxfFileViewModel.FilePath),
                                     DefaultFileName = DxfFileViewModel.FileName
                                 };

            string filterName = Translation["MainWindow_CommonSaveFileDialog_DxfFiles"].ToString();
            string extension = ExtensionList;
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(filterName, extension));

            // The configured patterns directory is pinned at the top of the dialog's places list.
            ShellContainer myPatternsFolder =
                ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
            saveFileDialog.AddPlace(myPatternsFolder, FileDialogAddPlaceLocation.Top);

            if (saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Remembers the folder for the next open dialog, or stores an empty string when the
            // chosen path has no directory part.
            InterProcessData.SetLastDirectoryForDxfs(Path.GetDirectoryName(saveFileDialog.FileName) ?? string.Empty);

            string fileName = saveFileDialog.FileName;
            // File name and base name are equal only when there is no extension: part becomes
            // part.dxf, while part.dxf stays unchanged.
            if (Path.GetFileName(saveFileDialog.FileName) == Path.GetFileNameWithoutExtension(fileName))
            {
                fileName += extension;
            }

            Mouse.SetCursor(Cursors.Wait);
            // Block reference transformations are written into the entities before saving; null is
            // passed here, whereas DoDxfImport passes the visible elements.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock(null);
            // The title and the stored path follow the new name through
            // OnDxfImportToolViewModelSaveSuccessful when SaveSuccessful is raised.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.Save(fileName);
            Mouse.SetCursor(Cursors.Arrow);
        }

        private bool OnSaveCommandCanExecute(object obj)
        {
            // Enabled only with a file loaded, a non-empty work file name and unsaved changes.
            return DxfFileViewModel != null &&
                   DxfFileViewModel.DxfImportViewModel.WorkFileName != string.Empty &&
                   IsModified;
        }

        private void OnSaveCommandExecute()
        {
            // Without a stored path, Save behaves as Save As.
            if (DxfFileViewModel.FilePath == string.Empty)
            {
                OnSaveAsCommandExecute();
                return;
            }

            Mouse.SetCursor(Cursors.Wait);
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ApplyBlockReferenceTransformationToEntitiesOfBlock(null);
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.Save(DxfFileViewModel.FilePath);
            Mouse.SetCursor(Cursors.Arrow);
        }

        private void OnScaleCommandExecute()
        {
            // Returns without effect, and adds no undo entry, when no file is loaded.
            if (DxfFileViewModel == null)
            {
                return;
            }

            // The factor is recorded unchanged for undo; 1.5 enlarges everything by half, shown as
            // (150%).
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ScaleAllEntities(scaleCustomValue);
            UndoManager.Add(new ScaleUndoCommand(UndoRedoScale, scaleCustomValue));
        }

        private void OnShowToolWindowHelpCommandExecute()
        {
            // Local help is prepared first. If opening the DXF import topic throws, the start
            // topic is opened instead.
            DependencyInjectionFactory.GetInstance<IHelpSystem>().PrepareLocalHelp();

            try
            {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.DxfImport_Help));
            }
            catch
            {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Start));
            }
        }

        private bool OnTest1CommandCanExecute(object obj)
        {
            // Runs on every CanExecute evaluation, so the button reads Dump rather than the label
            // set in the constructor.
            Test1Command.Label = "Dump";
            return true;
        }

        private void OnTest1CommandExecute()
        {
            // All shape elements are dumped, visible or not, together with the visible layers
            // only, into the _DUMP_0 file next to the DXF file.
            IReadOnlyList<TableShapeElementItemViewModel> shapeElements =
                DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.ToList();
            IReadOnlyList<TableLayerItemViewModel> layers =
                DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.VisibleLayers.ToList();
            string dumpFilePath = GetDumpFilePath("0");

            DxfFileViewModel.DxfImportViewModel.DumpShapeElements(dumpFilePath, shapeElements, layers, false);
        }

        private bool OnTest2CommandCanExecute(object obj)
        {
            // When the ribbon passes a checkable parameter, its check state mirrors ShowVertices
            // of the active viewport. It becomes null when any link in the chain is missing, which
            // restores the label Test 2; otherwise the label names what a click will do.
            var parameter = obj as CheckableCommandParameter;

            if (parameter != null)
            {
                parameter.IsChecked =
                    DxfFileViewModel?.DxfImportViewModel?.DxfImportToolViewModel?.DxfModel?.ActiveViewport.ShowVertices;

                Test2Command.Label = !parameter.IsChecked.HasValue
                                         ? "Test 2"
                                         : parameter.IsChecked.Value ? "Hide Vertices" : "Show Vertices";
            }

            return true;
        }

        private void OnTest2CommandExecute()
        {
            var dxfModel = DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.DxfModel;
            // Toggles vertex display, then invalidates the model so the viewport redraws with the
            // new setting.
            dxfModel.ActiveViewport.ShowVertices = !dxfModel.ActiveViewport.ShowVertices;
            dxfModel.Invalidate();
        }

        private bool OnUndoCommandCanExecute(object obj)
        {
            return UndoManager.CanUndo;
        }

        private void OnUndoCommandExecute()
        {
            UndoManager.Undo(1);
        }

        #endregion

        private void OnDxfImportFinishedViewModelSaveForImportFinished(object sender, EventArgs<WriteAutodesk, bool> e)
        {
            // Only a successful export creates a project; on failure this handler does nothing. A
            // stitch density item is ensured first, so the selector always has a current item to
            // read from.
            if (e.SecondArgument) // import successfull
            {
                CreateAndSetStitchDensityItemIfNeccessary();
                
                // The path comes from the writer that produced the export.
                string fileName = e.FirstArgument.FilePath;
                // The data item of the selected table row goes through PhxClone before it is
                // handed to the business import.
                var stitchDensity = StitchDensitySelectorViewModel.CurrentTableItemStitchDensityViewModel.DataItem.PhxClone();

                // patternProjectKindToCreate was set by the DoDxfImport call that started this
                // export.
                ImportDxfBusiness.CreateProjectAndImport(fileName, stitchDensity, patternProjectKindToCreate);

                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        private void OnDxfImportToolViewModelSaveSuccessful(object sender, EventArgs<WriteAutodesk> e)
        {
            // Keeps the title and stored path in step with the file just saved;
            // UpdateApplicationName skips this for files in the temporary project's working
            // directory.
            UpdateApplicationName(e.Argument.FilePath);
        }

        private void OnLayerTableItemRemoved(object sender, EventArgs<Dictionary<TableLayerItemViewModel, List<(Block block, List<Entity> entity)>>> e)
        {
            // The removed layer rows, each with the blocks and entities taken off with it, become
            // a single undo entry.
            UndoManager.Add(new RemoveLayerTableItemCommand(UndoRedoLayerTableItemRemove, e.Argument));
        }

        private void OnShapeElementTableItemRemoved(object sender,
            EventArgs<Dictionary<TableShapeElementItemViewModel, List<(Block block, List<Entity> entity)>>> e)
        {
            // The removed shape element rows, each with the blocks and entities taken off with it,
            // become a single undo entry.
            UndoManager.Add(new RemoveShapeElementTableItemCommand(UndoRedoShapeElementTableItemRemove, e.Argument));
        }

        #region Undo redo

        /// <summary>
        ///   Moves the shape item.
        /// </summary>
        /// <param name="tuple"> The tuple. </param>
        /// <param name="isUndo"> if set to <c>true</c> undo should be trigger; otherwise redo. </param>
        private void UndoRedoMoveShapeItem(Tuple<Point3D, Point3D, Entity> tuple, bool isUndo)
        {
            // Vector3D(a, b) points from a to b. For a move from (0,0,0) to (10,5,0), undo
            // translates by (-10,-5,0) and redo by (10,5,0), each followed by a redraw that keeps
            // the current zoom.
            if (isUndo)
            {
                Vector3D offsetVector = new Vector3D(tuple.Item2, tuple.Item1);
                tuple.Item3.Translate(offsetVector);
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.UpdateDisplayWithoutZoomFit();
            }
            else
            {
                Vector3D offsetVector = new Vector3D(tuple.Item1, tuple.Item2);
                tuple.Item3.Translate(offsetVector);
                DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.UpdateDisplayWithoutZoomFit();
            }
        }

        /// <summary>
        ///   Undo or redo of remove layer table item operation.
        /// </summary>
        /// <param name="undoData"> The undo data. </param>
        /// <param name="isUndo"> if set to <c>true</c> [is undo]. </param>
        private void UndoRedoLayerTableItemRemove(Dictionary<TableLayerItemViewModel, List<(Block block, List<Entity> entity)>> undoData, bool isUndo)
        {
            if (isUndo)
            {
                // Undo puts each removed row back, gives it its entities again and reapplies its
                // visibility. Redo only removes the rows again, and both directions end by
                // recomputing the visibility of every entity.
                foreach (var layerItemViewModel in undoData.Keys)
                {
                    // Each row goes back in front of the first row with a higher Index, or at the
                    // end, which keeps an Index-ordered collection ordered in any key order. With
                    // rows 1, 2, 5 and removed rows 3 and 4, inserting 4 gives 1, 2, 4, 5 and then
                    // 3 gives 1, 2, 3, 4, 5.
                    TableLayerItemViewModel layerItemViewModelCurrent =
                        
                        DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.LayerItemCollection.FirstOrDefault(
                        
                        e => e.Index > layerItemViewModel.Index);

                    if (layerItemViewModelCurrent != null)
                    {
                        var index = DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.LayerItemCollection
                            .IndexOf(layerItemViewModelCurrent);
                        DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.LayerItemCollection.Insert(index, layerItemViewModel);
                    }
                    else
                    {
                        DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.LayerItemCollection.Add(layerItemViewModel);
                    }

                    // The row's own Visible flag is applied to its layer across all currently
                    // visible shape elements.
                    layerItemViewModel.AddEntitesToLayer(undoData[layerItemViewModel]);
                    DxfFileViewModel.DxfImportViewModel.SetVisiblityOfLayersOfShapeElements(layerItemViewModel.Visible,
                        DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.VisibleShapeElements,
                        new[] { layerItemViewModel });
                }
            }
            else
            {
                foreach (var layerItemViewModel in undoData.Keys)
                {
                    DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.LayerItemCollection.Remove(layerItemViewModel);
                }
            }

            // Both directions end here, so entity visibility always matches the tables afterwards.
            DxfFileViewModel.DxfImportViewModel.UpdateVisibilityOfAllEntities();
        }

        /// <summary>
        ///   Executes a mirror entities on horizontal and vertical axis.
        /// </summary>
        /// <param name="selectedItems"> The selected items. </param>
        private void UndoRedoMirrorOnHorizontalAndVerticalAxis(ObservableCollection<Entity> selectedItems)
        {
            // The callback takes no undo flag and only mirrors the given items again.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.MirrorEntitiesOnHorizontalAndVerticalAxis(selectedItems);
        }

        /// <summary>
        ///   Executes a mirror entities on horizontal axis.
        /// </summary>
        /// <param name="selectedItems"> The selected items. </param>
        private void UndoRedoMirrorOnHorizontalAxis(ObservableCollection<Entity> selectedItems)
        {
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.MirrorEntitiesOnHorizontalAxis(selectedItems);
        }

        /// <summary>
        ///   Executes a mirror entities on vertical axis.
        /// </summary>
        /// <param name="selectedItems"> The selected items. </param>
        private void UndoRedoMirrorOnVerticalAxis(ObservableCollection<Entity> selectedItems)
        {
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.MirrorEntitiesOnVerticalAxis(selectedItems);
        }

        /// <summary>
        ///   Undo or redo of point reduction.
        /// </summary>
        /// <param name="changes"> The changes. </param>
        /// <param name="isUndo"> if set to <c>true</c> undo should be trigger; otherwise redo. </param>
        private void UndoRedoPointReduction(
            Dictionary<BlockReference, List<(Entity entity, ChangeType changeType)>> changes, bool isUndo)
        {
            // Only forwards; the tool view model chooses the direction from isUndo.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.UndoRedoReducePoints(changes, isUndo);
        }

        /// <summary>
        ///   Executes a rotate entities.
        /// </summary>
        /// <param name="angle"> The angle. </param>
        /// <param name="selectedItems"> The selected items. </param>
        private void UndoRedoRotation(double angle, ObservableCollection<Entity> selectedItems)
        {
            // Called with one of the two angles recorded by the rotate handlers, for example 90 or
            // -90.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.RotateEntities(angle, selectedItems);
        }

        /// <summary>
        ///   Scales automatically the specified scale.
        /// </summary>
        /// <param name="scale"> The scale. </param>
        private void UndoRedoScale(double scale)
        {
            // Forwards the factor recorded by the scale and unit handlers to ScaleAllEntities.
            DxfFileViewModel.DxfImportViewModel.DxfImportToolViewModel.ScaleAllEntities(scale);
        }

        /// <summary>
        ///   Undo or redo of remove shape element table item operation.
        /// </summary>
        /// <param name="undoData"> The undo data. </param>
        /// <param name="isUndo"> if set to <c>true</c> [is undo]. </param>
        private void UndoRedoShapeElementTableItemRemove(Dictionary<TableShapeElementItemViewModel, List<(Block block, List<Entity> entity)>> undoData, bool isUndo)
        {
            // Mirrors UndoRedoLayerTableItemRemove for shape element rows: undo reinserts in Index
            // order and reapplies visibility, redo removes, and both end with a full visibility
            // update.
            if (isUndo)
            {
                foreach (var shapeElementItemViewModel in undoData.Keys)
                {
                    // Each row goes back in front of the first row with a higher Index, or at the
                    // end: with rows 1, 4 and removed row 2, it lands between them.
                    TableShapeElementItemViewModel shapeElementItemViewModelCurrent =
                        DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.FirstOrDefault(
                        e => e.Index > shapeElementItemViewModel.Index);

                    if (shapeElementItemViewModelCurrent != null)
                    {
                        var index = DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection
                            .IndexOf(shapeElementItemViewModelCurrent);
                        DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection
                            .Insert(index, shapeElementItemViewModel);
                    }
                    else
                    {
                        DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection
                            .Add(shapeElementItemViewModel);
                    }

                    // The row's own Visible flag is applied to it across all currently visible
                    // layers.
                    DxfFileViewModel.DxfImportViewModel.SetVisiblityOfLayersOfShapeElements(
                        shapeElementItemViewModel.Visible, new[] { shapeElementItemViewModel },
                        DxfFileViewModel.DxfImportViewModel.TableLayerViewModel.VisibleLayers);
                }
            }
            else
            {
                foreach (var shapeElementItemViewModel in undoData.Keys)
                {
                    DxfFileViewModel.DxfImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection
                        .Remove(shapeElementItemViewModel);
                }
            }

            // Both directions end here, so entity visibility always matches the tables afterwards.
            DxfFileViewModel.DxfImportViewModel.UpdateVisibilityOfAllEntities();
        }

        #endregion

        #region ActiPro

        private static void SetActiProResource(ActiproSoftware.Products.Shared.SRName enumValue, ResourceString newValue)
        {
            // The three overloads differ only in which library string table they write; the enum
            // member name is used as the resource key.
            ActiproSoftware.Products.Shared.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }

        private static void SetActiProResource(ActiproSoftware.Products.Ribbon.SRName enumValue, ResourceString newValue)
        {
            ActiproSoftware.Products.Ribbon.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }

        private static void SetActiProResource(ActiproSoftware.Products.Bars.SRName enumValue, ResourceString newValue)
        {
            ActiproSoftware.Products.Bars.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
        }

        /// <summary>
        ///   Updates the ActiPro resources.
        /// </summary>
        private void UpdateActiProResources()
        {
            // Replaces the strings that the ribbon library shows on its own, such as window
            // buttons and quick access toolbar menus, with translated texts. It runs in the
            // constructor and again on every language change.
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.WindowControlBoxCloseButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.WindowControlBoxMaximizeButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.WindowControlBoxMinimizeButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Minimize"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.WindowControlBoxRestoreButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.WindowControlBoxSystemMenuText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Move"]);
            SetActiProResource(ActiproSoftware.Products.Shared.SRName.WindowControlBoxSystemMenuSizeText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Size"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_PressF1ForMoreHelp,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PressF1ForMoreHelp"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.RibbonQatCustomizeButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.RibbonQatCustomizeButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.RibbonQatCustomizeButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_ShowRibbonBelowQuickAccessToolBar,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_ShowRibbonBelowQuickAccessToolBar,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_ShowRibbonAboveQuickAccessToolBar,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_ShowRibbonAboveQuickAccessToolBar,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_MinimizeRibbonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_MinimizeRibbonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonDescription"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_MinimizeRibbonScreenTipDescription,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonUpDescription"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AP_MinimizeRibbonScreenTipHeader,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonUpHeader"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.MinimizeRibbonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.RibbonPopupControlMoreCommandsButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoreCommands"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.RecentFiles,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringRecentFiles"]);

            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.PinFileScreenTipDescription,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.PinFileScreenTipDescription,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.UnpinFileScreenTipDescription,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UnpinDocument"]);

            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.AddToQat,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AddToQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.RemoveFromQat,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_RemoveFromQuickAccess"]);
            SetActiProResource(ActiproSoftware.Products.Ribbon.SRName.ApplicationButtonScreenTipHeader,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ApplicationButtonScreenTipHeader"]);

            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuHeaderCustomizeQatText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuHeaderCustomizeQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowBelowRibbonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowBelowRibbonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemHideQatText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonQatCustomizeButtonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonQatCustomizeButtonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowAboveRibbonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowAboveRibbonText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemShowQatItemLabelsText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowQatItemLabelsText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemHideQatItemLabelsText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatItemLabelsText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemAddGroupToQatText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemAddGroupToQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemRemoveFromQatText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemRemoveFromQatText"]);
            SetActiProResource(ActiproSoftware.Products.Bars.SRName.UIRibbonMenuItemCollapseRibbonText,
                Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemCollapseRibbonText"]);
        }

        #endregion

        private void UpdateApplicationName(string filePath)
        {
            // A null or empty path resets the title to the application name captured at start.
            if (string.IsNullOrEmpty(filePath))
            {
                ApplicationName = applicationPrefix;
                return;
            }

            // C:\Patterns\shirt.dxf gives C:\Patterns\. The comparison below is exact string
            // equality, so a difference in letter case or in the trailing separator counts as a
            // different directory.
            var workingDirectory = Path.GetDirectoryName(filePath) + @"\";

            // Do not change application name if the file exports a shape element which has been imported in the application, 
            // because currently WorkingDirectory of the pattern is filled after import has been finisched.
            if (!PatternProjectViewModel.WorkingDirectory.Equals(workingDirectory))
            {
                // Built from the current translation, so unlike applicationPrefix it follows
                // language changes; the result reads the application name, a dash and the full
                // path.
                ApplicationName = Translation["DxfImport_ApplicationName"] + " - " + filePath;

                if (DxfFileViewModel != null)
                {
                    // Keeps FilePath in step with the name just saved, so the next Save writes to
                    // that file.
                    DxfFileViewModel.FilePath = filePath;
                }
            }
        }
    }
}
