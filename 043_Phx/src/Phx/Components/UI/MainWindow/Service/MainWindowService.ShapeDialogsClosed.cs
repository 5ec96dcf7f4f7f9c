// ReSharper disable ArgumentsStyleNamedExpression

using System;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Shape.NewLineShape;
using Phx.Components.UI.Dialogs.Shape.ShapeToDesignPattern;
using Phx.Components.UI.Dialogs.Shape.ShapeToPattern;
using Phx.Components.UI.Dialogs.Shape.KwShapeToKwPattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Data = Phx.Components.Data;

namespace Phx.Components.UI.MainWindow.Service;

/// <summary>
///     MainWindow service class
/// </summary>
public partial class MainWindowService : IMainWindowService, ICleanup
{
    #region Methods for NewShapeKwDialog

    /// <summary>
    /// This is the process after Kw shape creation's finished. This will run updating and initialize.
    /// </summary>
    /// <param name="sender">The Sender</param>
    /// <param name="eventArgs">The event arguments</param>
    private void OnNewShapeKwDialogClosed(object? sender, EventArgs eventArgs)
    {
        var dialog = (INewLineShapeKwDialog)sender!;

        // Only an OK exit builds a shape. Any other exit state closes the main window, if there is
        // one, and shuts the application down, so cancelling this dialog ends the program.
        if (dialog.ExitState == DialogExitState.OK)
        {
            // The line-shape business is resolved before branching because both branches use it:
            // the image branch loads default Kw options through it, and the other branch creates
            // the whole shape view model with it.
            var lineShape = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

            IShapeCollectionViewModel kwShapeViewModel;

            // The image branch builds a Kw shape collection step by step: name it, load default
            // options, templates and parameter table data, add one size, get its view model, then
            // fill that size from the image.
            if (dialog.IsCreateShapeFromImage)
            {
                var shapeCollection = DependencyInjectionFactory.GetInstance<Data.PatternData.Shape.IShapeCollectionKw>();

                // The placeholder name is "Noname" followed by the next shape number, for example
                // "Noname7" when the counter returns 7. The dialog's project name overwrites it
                // further down, so it only holds while templates and the shape are being set up.
                shapeCollection.MetaData.Name = @"Noname" + InterProcessData.GetIncreasedNextShapeNumber();

                var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                lineShape.LoadDefaultOptionsKw(shapeCollection);
                templateManager.LoadTemplates(shapeCollection);
                // Parameter table data comes from the currently selected Kw setup template file
                // and is written into the new collection's project. The defaults and templates are
                // loaded first, in this order.
                DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(shapeCollection.PatternProject, InterProcessData.GetSelectedSetupTemplateFileKw(), false);

                // A single size named "M" is created with SortIndex 1. It becomes the size the
                // image shape is drawn into.
                var shapeSizeParameter = new NewShapeSizeParameter { Name = @"M" };
                shapeCollection.CreateShapeSize(shapeSizeParameter.Name).SortIndex = 1;

                // The null-forgiving operator assumes the factory's project view model always
                // carries a ShapeCollectionViewModel for a freshly created Kw collection.
                kwShapeViewModel = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel!;

                // First() takes the first size view model of the collection and throws if the
                // collection has no sizes.
                var shapeSizeViewModel = kwShapeViewModel.ShapeSizeCollection.First();

                var createShapeFromImage = DependencyInjectionFactory.GetInstance<Business.Importers.ICreateSingleShapeFromImage>();

                // Automatic mode hands the image file path to the importer. Manual mode instead
                // passes the dialog's bitmap, the chosen line shape name and the colors treated as
                // outside the shape. In that case the target collection is taken from the size
                // view model rather than from kwShapeViewModel.
                if (!dialog.IsManualMode)
                {
                    createShapeFromImage.CreateSingleShape(
                        dialog.ImageFilePath,
                        dialog.SelectedInputType,
                        kwShapeViewModel!,
                        shapeSizeViewModel
                    );
                }
                else
                {
                    createShapeFromImage.CreateSingleShape(
                        dialog.Bitmap, 
                        dialog.LineShapeName,
                        dialog.SelectedInputType, 
                        shapeSizeViewModel.ShapeCollectionViewModel,
                        shapeSizeViewModel, 
                        dialog.ColorsForOutsideShape
                    );
                }
            }
            else
            {
                // IsFirstWiden true maps to Horizontal; false maps to Vertical.
                FirstWideningAfterStartSteppingLogic startSteppingLogic;
                if (dialog.IsFirstWiden)
                {
                    startSteppingLogic = FirstWideningAfterStartSteppingLogic.Horizontal;
                }
                else
                {
                    startSteppingLogic = FirstWideningAfterStartSteppingLogic.Vertical;
                }

                // Without an image, a new Kw line shape view model is created directly from the
                // dialog's input type, unit and widening logic; the last argument is passed as
                // true.
                kwShapeViewModel = lineShape.CreateNewLineShapeKw(
                    dialog.SelectedInputType,
                    dialog.SelectedUnit,
                    startSteppingLogic,
                    true
                );
            }

            // Both branches meet here. The dialog's comment and project name replace whatever
            // metadata the collection had, including the "Noname" placeholder.
            kwShapeViewModel.ShapeCollection.MetaData.Description = dialog.Comment;
            kwShapeViewModel.ShapeCollection.MetaData.Name = dialog.ProjectName;

            // CreateShapeKw is called after the metadata is final and before InitShapeKw hands the
            // collection on.
            kwShapeViewModel.ShapeCollection.CreateShapeKw();

            // The window is captured before InitShapeKw runs. The window closed at the end is
            // therefore the one that was current before initialization, even if initialization
            // sets a new main window.
            var mainWindow = Application.Current.MainWindow;
            InitShapeKw(kwShapeViewModel.ShapeCollection);
            // The handler is detached before Cleanup. This keeps it from running again for this
            // dialog and drops the dialog's reference to this service.
            dialog.Closed -= OnNewShapeKwDialogClosed;
            dialog.Cleanup();
            mainWindow?.Close();
        }
        else
        {
            Application.Current.MainWindow?.Close();
            // Shutdown ends the application after the window, if any, has been closed.
            Application.Current.Shutdown();
        }
    }

    #endregion

    #region Methods for ShapeToPattern Dialog

    /// <summary>
    /// This is the process after pattern creation's finished. This will run updating and initialize.
    /// </summary>
    /// <param name="sender">The Sender</param>
    /// <param name="eventArgs">The event arguments</param>
    private void OnShapeToPatternDialogClosed(object? sender, EventArgs eventArgs)
    {
        var dialog = (IShapeToPatternDialog)sender!;

        if (dialog.ExitState == DialogExitState.OK)
        {
            // The keys of the selected single shapes are kept in a List because the Kw conversion
            // below takes it by ref and can change it to match the converted shapes. Whatever the
            // list holds at the end is turned into the array used for pattern creation.
            var singleShapeKeyList = dialog.SelectedSingleShapes.Select(sh => sh.Key).ToList();
            var shapeToPattern = DependencyInjectionFactory.GetInstance<IShapeToPattern>();

            // Group and order options are copied from the dialog into the shared pattern builder
            // before any shape data is set.
            shapeToPattern.UseGroupsForShapeKinds = dialog.UseGroupsForShapeKinds;
            shapeToPattern.UseOrdersForSizes = dialog.UseOrdersForSizes;

            IPatternCollection patternCollection;

            // Kw projects must first become a line shape. The Kw view model goes through file
            // conversion, then ConvertToLineShape builds new shape data for only the selected
            // sizes.
            if (dialog.ShapeData.PatternProject.ProjectKind == PatternProjectKind.PatternKw)
            {
                var kwShapeViewModel = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(dialog.ShapeData.PatternProject)
                    .ShapeCollectionViewModel;
                DependencyInjectionFactory.GetInstance<IShapingGrading>().FileConversion(kwShapeViewModel);
                var shapeData = DependencyInjectionFactory.GetInstance<IConvertGradingToLineShape>()
                    .ConvertToLineShape(kwShapeViewModel.ShapeCollection, dialog.SelectedShapeSizes.ToList(),
                        ref singleShapeKeyList);

                // The converted data keeps the Kw collection's name; the dialog's project name is
                // only applied to the resulting pattern.
                shapeData.MetaData.Name = kwShapeViewModel.ShapeCollection.MetaData.Name;

                // The original Kw project's view model is removed from the factory once its data
                // has been converted.
                ViewModelFactory.ViewModel.Factory.RemoveViewModelToData(dialog.ShapeData.PatternProject);
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeData);
                // Templates are loaded into the converted data, and the template-origin flag is
                // checked on its project, before its single shapes are updated.
                DependencyInjectionFactory.GetInstance<IUserTemplates>()
                    .CheckAndSetIsFromTemplateAtStartup(shapeData.PatternProject);

                var lineShape = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

                // Asking the factory for the converted project's view model creates the size and
                // single-shape view models that the updates below work on. Each single shape is
                // updated for line shape use. The null-forgiving operators assume every single
                // shape has line and mark table view models.
                foreach (var shapeSize in ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(
                                 shapeData.PatternProject).ShapeCollectionViewModel!.ShapeSizeCollection)
                {
                    foreach (var singleShape in shapeSize.SingleShapeCollection)
                    {
                        foreach (var knittingRangePlacement in
                                 singleShape.TableShapeLineViewModel!.Items.SelectMany(sl => sl.KnittingRangePlacementCollection)
                                     .Concat(singleShape.TableShapeMarkViewModel!.Items.SelectMany(sm => sm.KnittingRangePlacementCollection))
                                     .ToList())
                        {
                            // other version: Count and Step were recalculated for each placement; the
                            // placement business here recalculates no such properties (no such names):
                            // lineShape.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(
                            //     knittingRangePlacement,
                            //     KnittingRangePlacementDataProperties.Count | KnittingRangePlacementDataProperties.Step);
                        }

                        lineShape.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShape);
                    }
                }

                // After the updates the converted project's view model is removed again, so only
                // the data object is passed on to the pattern builder.
                ViewModelFactory.ViewModel.Factory.RemoveViewModelToData(shapeData.PatternProject);
                shapeToPattern.ShapeData = shapeData;
            }
            else
            {
                // Non-Kw shape data is used as it is; it only needs its templates loaded.
                shapeToPattern.ShapeData = dialog.ShapeData;
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeToPattern.ShapeData);
            }

            // The comb and clamp settings are copied into the builder's own object instead of
            // sharing the dialog's instance.
            dialog.CombAndClampData.CopyTo(shapeToPattern.CombAndClampData);
            shapeToPattern.CombUsage = dialog.CombUsage;
            // The comb is switched on only when the machine has one and the usage is not None. On
            // a machine without a comb, IsEnabled is left unchanged.
            if (dialog.MachineData.Attrib.Comb.IsAvailable)
            {
                dialog.MachineData.Attrib.Comb.IsEnabled = shapeToPattern.CombUsage != Data.PatternData.Config.CombUsage.None;
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            var machineDataDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
            // Yarn carrier presets are derived from the machine data and the copied comb and clamp
            // data, with the flag false, and written into the machine's yarn carrier table. The
            // machine-dependent table data is then updated, and only after that does pattern
            // creation read the machine data.
            Data.YarnCarrierDescription.SetTechnicYarnPresets(
                Data.YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptionsForShapeToPattern(
                    dialog.MachineData, false, shapeToPattern.CombAndClampData), dialog.MachineData.Attrib.BaseData.TableYc);

            machineDataDependencies.UpdateYcTableMachineDependentDataForOwnMachine(dialog.MachineData);

            // CreatePatternFromShape may return null. In that case the code falls through to
            // Shutdown, exactly like a cancelled dialog.
            patternCollection = shapeToPattern.CreatePatternFromShape(
                    singleShapeKeyList.ToArray(),
                    dialog.MachineData
                );

            if (patternCollection is not null)
            {
                patternCollection.MetaData.Name = dialog.ProjectName;

                // As in the Kw shape handler, the window is captured before initialization so that
                // the previous main window is the one closed.
                var mainWindow = Application.Current.MainWindow;
                InitPattern(patternCollection.PatternProject);
                dialog.Closed -= OnShapeToPatternDialogClosed;
                dialog.Cleanup();
                mainWindow?.Close();
                return;
            }   
        }

        // This point is reached on a non-OK exit or when no pattern was created; both end the
        // application.
        Application.Current.Shutdown();
    }

    /// <summary>
    /// This is the process after straight fabrics pattern creation's finished. This will run updating and initialize.
    /// </summary>
    /// <param name="sender">The Sender</param>
    /// <param name="eventArgs">The event arguments</param>
    private void OnKwShapeToKwPatternDialogClosed(object? sender, EventArgs eventArgs)
    {
        var dialog = (IKwShapeToKwPatternDialog)sender!;

        if (dialog.ExitState == DialogExitState.OK)
        {
            var singleShapeKeyList = dialog.SelectedSingleShapes.Select(sh => sh.Key).ToList();
            var shapeToPattern = DependencyInjectionFactory.GetInstance<IShapeToPattern>();

            // Shape-kind groups are always off for this dialog, unlike in the other two pattern
            // handlers; only the size order option comes from the dialog.
            shapeToPattern.UseGroupsForShapeKinds = false;
            shapeToPattern.UseOrdersForSizes = dialog.UseOrdersForSizes;

            // No Kw-to-line conversion happens here. The dialog's shape data goes straight to the
            // builder, and only its templates are loaded.
            shapeToPattern.ShapeData = dialog.ShapeData;
            // The requested pattern width and height are read from the dialog and passed to
            // CreateKwPatternFromShape together with the shape keys and machine data.
            var patternHeight = dialog.PatternHeight;
            var patternWidth = dialog.PatternWidth;

            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeToPattern.ShapeData);

            dialog.CombAndClampData.CopyTo(shapeToPattern.CombAndClampData);
            shapeToPattern.CombUsage = dialog.CombUsage;
            if (dialog.MachineData.Attrib.Comb.IsAvailable)
            {
                dialog.MachineData.Attrib.Comb.IsEnabled = shapeToPattern.CombUsage != Data.PatternData.Config.CombUsage.None;
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            var machineDataDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
            // Here the flag passed to the yarn carrier lookup is true, where the other two
            // handlers pass false. The preset update still precedes the machine-dependent table
            // update and pattern creation.
            Data.YarnCarrierDescription.SetTechnicYarnPresets(
                Data.YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptionsForShapeToPattern(
                    dialog.MachineData, true, shapeToPattern.CombAndClampData), dialog.MachineData.Attrib.BaseData.TableYc);

            machineDataDependencies.UpdateYcTableMachineDependentDataForOwnMachine(dialog.MachineData);

            var patternCollection = shapeToPattern.CreateKwPatternFromShape(
                singleShapeKeyList.ToArray(),
                dialog.MachineData,
                patternWidth,
                patternHeight
            );

            // A null result skips initialization and falls through to Shutdown.
            if (patternCollection is not null)
            {
                patternCollection.MetaData.Name = dialog.ProjectName;

                var mainWindow = Application.Current.MainWindow;
                InitKwPattern(patternCollection.PatternProject);
                dialog.Closed -= OnShapeToPatternDialogClosed;
                dialog.Cleanup();
                mainWindow?.Close();
                return;
            }   
        }

        // This point is reached on a non-OK exit or when no Kw pattern was created.
        Application.Current.Shutdown();
    }

    /// <summary>
    /// This is the process after single pattern creation's finished. This will run updating and initialize.
    /// </summary>
    /// <param name="sender">The Sender</param>
    /// <param name="eventArgs">The event arguments</param>
    private void OnShapeToDesignPatternDialogClosed(object? sender, EventArgs eventArgs)
    {
        var dialog = (IShapeToDesignPatternDialog)sender!;

        if (dialog.ExitState == DialogExitState.OK)
        {
            var singleShapeKeyList = dialog.SelectedSingleShapes.Select(sh => sh.Key).ToList();
            var shapeToPattern = DependencyInjectionFactory.GetInstance<IShapeToPattern>();

            shapeToPattern.UseGroupsForShapeKinds = dialog.UseGroupsForShapeKinds;
            shapeToPattern.UseOrdersForSizes = dialog.UseOrdersForSizes;

            IPatternCollectionDesign patternCollection;

            // A Kw project goes through the same conversion to line shape data as in
            // OnShapeToPatternDialogClosed, including the by-ref key list and the per-shape
            // updates.
            if (dialog.ShapeData.PatternProject.ProjectKind == PatternProjectKind.PatternKw)
            {
                var kwShapeViewModel = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(dialog.ShapeData.PatternProject)
                    .ShapeCollectionViewModel;
                DependencyInjectionFactory.GetInstance<IShapingGrading>().FileConversion(kwShapeViewModel);
                var shapeData = DependencyInjectionFactory.GetInstance<IConvertGradingToLineShape>()
                    .ConvertToLineShape(kwShapeViewModel.ShapeCollection, dialog.SelectedShapeSizes.ToList(),
                        ref singleShapeKeyList);

                shapeData.MetaData.Name = kwShapeViewModel.ShapeCollection.MetaData.Name;

                ViewModelFactory.ViewModel.Factory.RemoveViewModelToData(dialog.ShapeData.PatternProject);
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeData);
                DependencyInjectionFactory.GetInstance<IUserTemplates>()
                    .CheckAndSetIsFromTemplateAtStartup(shapeData.PatternProject);

                var lineShape = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

                // Each single shape of the converted data is updated for line shape use through
                // view models fetched from the factory; the placements are gathered into a list
                // for each shape.
                foreach (var shapeSize in ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(
                                 shapeData.PatternProject).ShapeCollectionViewModel!.ShapeSizeCollection)
                {
                    foreach (var singleShape in shapeSize.SingleShapeCollection)
                    {
                        foreach (var knittingRangePlacement in
                                 singleShape.TableShapeLineViewModel!.Items.SelectMany(sl => sl.KnittingRangePlacementCollection)
                                     .Concat(singleShape.TableShapeMarkViewModel!.Items.SelectMany(sm => sm.KnittingRangePlacementCollection))
                                     .ToList())
                        {
                            // other version (no Count/Step placement properties here):
                            // lineShape.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(
                            //     knittingRangePlacement,
                            //     KnittingRangePlacementDataProperties.Count | KnittingRangePlacementDataProperties.Step);
                        }

                        lineShape.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShape);
                    }
                }

                // The converted project's view model is removed again before the data is handed to
                // the builder.
                ViewModelFactory.ViewModel.Factory.RemoveViewModelToData(shapeData.PatternProject);
                shapeToPattern.ShapeData = shapeData;
            }
            else
            {
                shapeToPattern.ShapeData = dialog.ShapeData;
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeToPattern.ShapeData);
            }

            dialog.CombAndClampData.CopyTo(shapeToPattern.CombAndClampData);
            shapeToPattern.CombUsage = dialog.CombUsage;
            if (dialog.MachineData.Attrib.Comb.IsAvailable)
            {
                dialog.MachineData.Attrib.Comb.IsEnabled = shapeToPattern.CombUsage != Data.PatternData.Config.CombUsage.None;
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            var machineDataDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
            Data.YarnCarrierDescription.SetTechnicYarnPresets(
                Data.YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptionsForShapeToPattern(
                    dialog.MachineData, false, shapeToPattern.CombAndClampData), dialog.MachineData.Attrib.BaseData.TableYc);

            machineDataDependencies.UpdateYcTableMachineDependentDataForOwnMachine(dialog.MachineData);

            // The result is a design pattern collection. It is passed whole to InitDesignPattern,
            // whereas the other handlers pass only its project.
            patternCollection = shapeToPattern.CreateDesignPatternFromShape(
                singleShapeKeyList.ToArray(),
                dialog.MachineData
            );

            if (patternCollection is not null)
            {
                patternCollection.MetaData.Name = dialog.ProjectName;

                var mainWindow = Application.Current.MainWindow;
                InitDesignPattern(patternCollection);
                dialog.Closed -= OnShapeToDesignPatternDialogClosed;
                dialog.Cleanup();
                mainWindow?.Close();
                return;
            }   
        }

        // This point is reached on a non-OK exit or when no design pattern was created.
        Application.Current.Shutdown();
    }

    #endregion
}
