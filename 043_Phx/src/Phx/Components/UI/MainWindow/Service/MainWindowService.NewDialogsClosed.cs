/*
 * Handles the close of the start-up dialogs that create a new design pattern, pattern, Kw pattern,
 * McJacquard element, knitting element, jacquard module, grading shape or line shape, and hands
 * the dialog's result to this class's Init methods. Most handlers follow one shape: on an OK exit
 * they detach from the dialog event, pass the dialog's data to the matching Init method, run any
 * follow-up service resolved through DependencyInjectionFactory, call the dialog's Cleanup and
 * close the window that was the main window before initialisation. On any other exit they close
 * the main window and call Application.Current.Shutdown, so cancelling a start dialog ends the
 * program. The grading-shape handler is the exception: it listens to Closing and finishes through
 * CloseTemporaryWindowLifeCycle. Template paths, shape numbers and the company logo are read from
 * InterProcessData.
 */
using ActiproSoftware.Windows;
using Phx.Behaviors.Infrastructure;
using Phx.Commands;
using Phx.Commands.Data;
using Phx.Common.Controller.Controller;
using Phx.Common.Factories;
using Phx.Common.MetaData;
using Phx.Common.MetaData.Support;
using Phx.Common.Utils;
using Phx.Components;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.Dialogs;
using Phx.Components.Business.Exporters;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Packages;
using Phx.Components.Business.Patterns;
using Phx.Components.Business.Service;
using Phx.Components.Data;
using Phx.Components.Data.Base;
using Phx.Components.Data.Base.Interface;
using Phx.Components.Data.PatternData.EasyKnitModeSignalGen;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.Base;
using Phx.Components.Data.PatternData.KnittingElements.Base.Interface;
using Phx.Components.Data.PatternData.KnittingElements.ColorArrangement;
using Phx.Components.Data.PatternData.KnittingElements.Jacquard;
using Phx.Components.Data.PatternData.KnittingElements.ModuleArrangement;
using Phx.Components.Data.PatternData.KnittingElements.PatternElementModule;
using Phx.Components.Data.PatternData.Parameters;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternShaping;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Base.Interface;
using Phx.Components.Infrastructure.ErrorHandling;
using Phx.Components.Infrastructure.ErrorHandling.Base.Contracts;
using Phx.Components.ServicesInterProcess.MainWindow;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.MVVM;
using Phx.Components.UI.BasicControls.Theme;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.HelpAndInformation.About;
using Phx.Components.UI.Dialogs.HelpAndInformation.Help;
using Phx.Components.UI.Dialogs.HelpAndInformation.LegendKnittingElements;
using Phx.Components.UI.Dialogs.HelpAndInformation.Shape;
using Phx.Components.UI.Dialogs.Importer.Scripting;
using Phx.Components.UI.Dialogs.Importer.VectorImage;
using Phx.Components.UI.Dialogs.KnittingElement.NewColorArrangement;
using Phx.Components.UI.Dialogs.KnittingElement.NewJacquardModule;
using Phx.Components.UI.Dialogs.KnittingElement.NewKnittingElement;
using Phx.Components.UI.Dialogs.KnittingElement.NewModuleArrangement;
using Phx.Components.UI.Dialogs.Pattern.EasyKnitModeSignalGen;
using Phx.Components.UI.Dialogs.Pattern.NewMcJacquard;
using Phx.Components.UI.Dialogs.Pattern.NewPattern;
using Phx.Components.UI.Dialogs.Pattern.NewPatternBase;
using Phx.Components.UI.Dialogs.Pattern.NewPatternBase.Contracts;
using Phx.Components.UI.Dialogs.Pattern.PatternData;
using Phx.Components.UI.Dialogs.Pattern.PatternInformation;
using Phx.Components.UI.Dialogs.Shape.CheckedShape;
using Phx.Components.UI.Dialogs.Shape.CreateFromRawPattern;
using Phx.Components.UI.Dialogs.Shape.NewGradingShape;
using Phx.Components.UI.Dialogs.Shape.NewLineShape;
using Phx.Components.UI.Dialogs.Shape.NewLineShape.Base;
using Phx.Components.UI.Dialogs.Shape.NewLineShape.Base.Contracts;
using Phx.Components.UI.Dialogs.Shape.NexGenImageImport;
using Phx.Components.UI.Dialogs.Shape.RefreshGradingShape;
using Phx.Components.UI.Dialogs.Shape.ShapeData;
using Phx.Components.UI.Dialogs.Shape.ShapeInformation;
using Phx.Components.UI.Dialogs.Start;
using Phx.Components.UI.MainWindow;
using Phx.Components.UI.MainWindow.Base;
using Phx.Components.UI.MainWindow.Base.Interface;
using Phx.Components.UI.MainWindow.Interface;
using Phx.Components.UI.Panels.Base;
using Phx.Components.UI.Panels.Base.Interface;
using Phx.Components.UI.Panels.CounterposeColors;
using Phx.Components.UI.Panels.FavoriteShape;
using Phx.Components.UI.Panels.Favorites;
using Phx.Components.UI.Panels.Knittingbrowser;
using Phx.Components.UI.Panels.MainPanel;
using Phx.Components.UI.Panels.PatternInfo;
using Phx.Components.UI.Panels.Patterns;
using Phx.Components.UI.Panels.Structure;
using Phx.Components.UI.RawColorMaxCheck.Interfaces;
using Phx.Components.UI.ShapeComponents;
using Phx.Components.UI.TopLogicPreview;
using Phx.Components.UI.UnderlayPreview.OutputEasyKnitMode;
using Phx.Components.UI.YarnChangeOptions;
using Phx.Components.Updating.Data.Base;
using Phx.Components.Updating.Data.Base.Interface;
using Phx.Components.Updating.Data.Services;
using Phx.Components.Updating.Data.Services.Base;
using Phx.Components.Updating.Updates;
using Phx.Components.Updating.Updates.Common;
using Phx.Components.Updating.Updates.PatternElementUpdate;
using Phx.Components.Viewer;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.YarnColorComputation;
using Phx.Components.YarnView;
using Phx.DependencyInjection;
using Phx.Drm.Utils;
using Phx.FileIO;
using Phx.MainWindow.Dialogs.ApplicationSettings;
using Phx.MainWindow.Service;
using Phx.Start;
using Phx.Start.OptionsStart.StartWithKnittingModuleFromSearch;
using Phx.Start.OptionsStart.StartWithLastYarnColors;
using Phx.Start.OptionsStart.StartWithPatternFromSearch;
using Phx.Start.OptionsStart.StartWithShapesFromSearch;
using Phx.Start.OptionsStart.StartWithYarnColorsFromSearch;
using Phx.Start.PatternElementRead;
using Phx.Translation;
using Phx.UI.BasicControls;
using Phx.UI.BasicControls.Base;
using Phx.UI.BasicControls.Infrastructure;
using Phx.UI.Comon.Dialogs.AndRoGo;
using Phx.UI.Dialogs.AndRoGo;
using Phx.UI.Dialogs.Common;
using Phx.UI.Dialogs.PatternDirectionOptions;
using Phx.UI.Dialogs.UserNotification;
using Phx.UI.Filter;
using Phx.UI.Filter.Base;
using Phx.UI.Init;
using Phx.UI.Init.Ribbon;
using Phx.UI.MainWindow.Base.Interface;
using Phx.UI.MainWindow.Infrastructure;
using Phx.UI.Ribbon;
using Phx.UI.Ribbon.View;
using Phx.UI.Ribbon.ViewModel;
using Phx.UI.Shape.AndRoGo.Interface;
using Phx.UI.Shape.AndRoGoShape;
using Phx.UI.UnderlayPreview.Base;
using Phx.UI.UnderlayPreview.Settings;
using Phx.Utils;
using Phx.Utils.Global;
using Phx.Utils.View.DragDrop;
using Phx.Workflows;
using Dalranix.Cps.IScripting;
using Dalranix.Cps.IScripting.Data;
using Dalranix.Cps.Vision.IO;
using Dalranix.Cps.Vision.IO.Helpers;
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace Phx.Components.UI.MainWindow.Service
{
    public partial class MainWindowService : IMainWindowService, ICleanup
    {
        /// <summary>
        /// On OK, the dialog's PatternCollectionDesign goes to InitDesignPattern. Any other outcome
        /// ends the application.
        /// </summary>
        private void OnNewDesignPatternDialogClosed(object sender, EventArgs eventArgs)
        {
            // The as-cast yields null for a sender of another type, and the null check then sends
            // control to the shutdown branch rather than throwing.
            INewDesignPatternDialog newPatternDialog = sender as INewDesignPatternDialog;
            if (newPatternDialog != null && newPatternDialog.ExitState == DialogExitState.OK)
            {
                // The main window is read before InitDesignPattern runs, so the Close at the end
                // acts on this window even if initialisation changes
                // Application.Current.MainWindow.
                Window source = Application.Current.MainWindow;
                // Detaching before initialisation means a later raise of Closed from this dialog
                // does not run this handler a second time.
                newPatternDialog.Closed -= OnNewDesignPatternDialogClosed;
                InitDesignPattern(newPatternDialog.PatternCollectionDesign);
                // Cleanup comes after InitDesignPattern, so the dialog's data has already been
                // passed on when the dialog is cleaned up.
                newPatternDialog.Cleanup();
                // The null-conditional call skips the close when no main window was set.
                source?.Close();
            }
            else
            {
                // This is the cancel path, and it is also taken when the sender was not the
                // expected dialog. The main window is closed if present, then the application is
                // shut down.
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// The McJacquard dialog follows the same OK/cancel shape as the design-pattern handler.
        /// Its McJacquardPatternElementData goes to InitPatternElementForMcJacquard.
        /// </summary>
        private void OnNewMcJacquardDialogClosed(object sender, EventArgs eventArgs)
        {
            // The as-cast returns null for an unexpected sender, and that null leads to the
            // shutdown branch.
            INewMcJacquardDialog newMcJacquardDialog = sender as INewMcJacquardDialog;
            if (newMcJacquardDialog != null && newMcJacquardDialog.ExitState == DialogExitState.OK)
            {
                Window source = Application.Current.MainWindow;
                newMcJacquardDialog.Closed -= OnNewMcJacquardDialogClosed;
                // The element data is read before Cleanup runs on the dialog.
                InitPatternElementForMcJacquard(newMcJacquardDialog.McJacquardPatternElementData);
                newMcJacquardDialog.Cleanup();
                source?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// This handler uses the same INewMcJacquardDialog type as the handler above, but routes
        /// the result to InitPatternElementForMcJacquardFromSelection instead. Whichever of the two
        /// handlers was attached to the dialog decides the route.
        /// </summary>
        private void OnNewMcJacquardFromSelectionDialogClosed(object sender, EventArgs eventArgs)
        {
            INewMcJacquardDialog newMcJacquardDialog = sender as INewMcJacquardDialog;
            if (newMcJacquardDialog != null && newMcJacquardDialog.ExitState == DialogExitState.OK)
            {
                Window source = Application.Current.MainWindow;
                // It removes only this handler. The matching removal in the other McJacquard
                // handler does not detach this one.
                newMcJacquardDialog.Closed -= OnNewMcJacquardFromSelectionDialogClosed;
                InitPatternElementForMcJacquardFromSelection(newMcJacquardDialog.McJacquardPatternElementData);
                newMcJacquardDialog.Cleanup();
                source?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// This handler is attached to Closing rather than Closed. Unlike the others it never
        /// closes Application.Current.MainWindow itself and ends with CloseTemporaryWindowLifeCycle
        /// instead.
        /// </summary>
        private void OnNewGradingShapeDialogClosing(object sender, EventArgs eventArgs)
        {
            // The direct cast throws InvalidCastException for a sender of another type, instead of
            // falling through to the shutdown branch as the as-cast handlers do.
            INewGradingShapeDialog newGradingShapeDialog = (INewGradingShapeDialog)sender;
            // The handler is detached before the exit state is checked, so it is removed on both
            // OK and cancel.
            newGradingShapeDialog.Closing -= OnNewGradingShapeDialogClosing;
            if (newGradingShapeDialog.ExitState == DialogExitState.OK)
            {
                // The name typed in the dialog is copied into the shape's metadata before
                // InitShapeGrading, so the shape is initialised with that name.
                newGradingShapeDialog.ShapeData.MetaData.Name = newGradingShapeDialog.ProjectName;
                // The logo is held in InterProcessData as a Base64 string and decoded to bytes
                // here. Convert.FromBase64String throws FormatException for text that is not valid
                // Base64 and ArgumentNullException for null.
                newGradingShapeDialog.ShapeData.Grading.GradingDefinition.ImageCompanyLogoAsData = Convert.FromBase64String(InterProcessData.GetOptionsCompanyLogoImageData());
                // This runs after the name and logo are set, so both are in place when the grading
                // shape is initialised.
                InitShapeGrading(newGradingShapeDialog.ShapeData, true);
                newGradingShapeDialog.Cleanup();
            }
            else
            {
                // On cancel, the shape data built by the dialog is cleaned up because it is not
                // passed to InitShapeGrading. Only after that is shutdown requested.
                newGradingShapeDialog.ShapeData.Cleanup();
                Application.Current.Shutdown();
            }
            // This call runs in both branches: after initialisation on OK, and after the shutdown
            // request on cancel.
            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        /// Depending on the knitting element type chosen in the dialog, this builds a colour
        /// arrangement, module arrangement or pattern element, optionally loading a parameter
        /// template into its pattern project first. Cleanup and the main-window close follow
        /// whichever arm ran.
        /// </summary>
        private void OnNewKnittingElementDialogClosed(object sender, EventArgs eventArgs)
        {
            // The direct cast throws InvalidCastException if the sender is not an
            // INewKnittingElementDialog.
            INewKnittingElementDialog newKnittingElementDialog = (INewKnittingElementDialog)sender;
            if (newKnittingElementDialog.ExitState == DialogExitState.OK)
            {
                // The main window is captured before any Init method runs, so the Close after the
                // switch targets this window.
                Window mainWindow = Application.Current.MainWindow;
                // One IUserTemplates instance serves whichever arm runs, both for template loading
                // and for the from-template check.
                IUserTemplates instance = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                // The flag becomes true only when a template path is present and the load returns
                // true. It decides whether the success note is shown after initialisation.
                bool templateLoaded = false;
                // Each active arm keeps the same order: load a template if a path is set, mark the
                // project's from-template state, initialise the element, then show the success
                // note if a template loaded.
                switch (newKnittingElementDialog.SelectedKnittingElementType)
                {
                    case KnittingElementTypes.Module:
                        switch (newKnittingElementDialog.SelectedModuleType)
                        {
                            // other version: the module types this arm builds (Standard, withdrawer, block, NBU, pattern rim modules) are no ModuleTypes here
                            // case ModuleTypes.Standard:
                            // case ModuleTypes.Shape_InsertModuleWithdrawerExtern:
                            // case ModuleTypes.Shape_InsertModuleWithdrawerIntern:
                            // case ModuleTypes.Shape_ModuleWithdrawerExtern:
                            // case ModuleTypes.Block_Module_all_rows:
                            // case ModuleTypes.Block_Module_mirrored_every_2_Row:
                            // case ModuleTypes.NBU_RowCreationPlusModuleBlockBack_Sides:
                            // case ModuleTypes.NBU_RowCreationPlusModuleBlockFront_Sides:
                            // case ModuleTypes.PatternRim_Round_L_outer:
                            // case ModuleTypes.PatternRim_Round_R_outer:
                            // case ModuleTypes.PatternRim_Round_L_inner:
                            // case ModuleTypes.PatternRim_Round_R_inner:
                            // case ModuleTypes.NBU_StandardBackSaveWidth:
                                // {
                                    // // An empty template path means no template was chosen, and
                                    // // loading is skipped.
                                    // if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                    // {
                                        // if (!instance.LoadSetupDataTemplateForKnittingElement(newKnittingElementDialog.ModuleData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                                        // {
                                            // // A failed load is reported but does not stop the
                                            // // element being built; it is then created without the
                                            // // template values.
                                            // MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                                        // }
                                        // else
                                        // {
                                            // templateLoaded = true;
                                        // }
                                    // }
                                    // // Runs whether or not the load succeeded, and always before
                                    // // InitKnittingElement, so the project's from-template state is
                                    // // set before the element is shown.
                                    // instance.CheckAndSetIsFromTemplateAtStartup(newKnittingElementDialog.ModuleData.PatternProject);
                                    // InitKnittingElement(newKnittingElementDialog.ModuleData);
                                    // if (templateLoaded)
                                    // {
                                        // // The success note comes after initialisation so it shows
                                        // // over the newly built element. It is a suppressible box,
                                        // // so the user can turn it off.
                                        // PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful, string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    // }
                                    // break;
                                // }
                        }
                        break;
                    case KnittingElementTypes.ColorArrangement:
                        // An empty template path means no template was chosen, so loading is
                        // skipped and the element is still built.
                        if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                        {
                            // A failed load is reported in an error box, but initialisation below
                            // still goes ahead.
                            if (!instance.LoadSetupDataTemplateForKnittingElement(newKnittingElementDialog.ColorArrangementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                            {
                                MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            else
                            {
                                // This is set only on a successful load.
                                templateLoaded = true;
                            }
                        }
                        // This runs whether or not a template loaded, and before
                        // InitColorArrangement, so the project's from-template state is set before
                        // the element is initialised.
                        instance.CheckAndSetIsFromTemplateAtStartup(newKnittingElementDialog.ColorArrangementData.PatternProject);
                        InitColorArrangement(newKnittingElementDialog.ColorArrangementData);
                        if (templateLoaded)
                        {
                            // The success note comes after initialisation. It is a suppressible
                            // message box, so the user can turn it off.
                            PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful, string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        break;
                    case KnittingElementTypes.ModuleArrangement:
                        // This arm repeats the colour-arrangement template sequence on
                        // ModuleArrangementData.PatternProject, with the same skip-on-empty-path
                        // rule.
                        if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                        {
                            // A false result shows the error box but does not stop the arrangement
                            // from being initialised.
                            if (!instance.LoadSetupDataTemplateForKnittingElement(newKnittingElementDialog.ModuleArrangementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                            {
                                MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            else
                            {
                                templateLoaded = true;
                            }
                        }
                        // This is called on both the loaded and not-loaded paths, and before
                        // InitModuleArrangement.
                        instance.CheckAndSetIsFromTemplateAtStartup(newKnittingElementDialog.ModuleArrangementData.PatternProject);
                        InitModuleArrangement(newKnittingElementDialog.ModuleArrangementData);
                        if (templateLoaded)
                        {
                            // The note is shown only after a successful load and after the
                            // arrangement is initialised.
                            PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful, string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        break;
                    case KnittingElementTypes.PatternElement:
                        // The same template sequence is applied to
                        // PatternElementData.PatternProject, ending with InitPatternElement.
                        if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                        {
                            // A failed load for the pattern element is reported but does not block
                            // its initialisation.
                            if (!instance.LoadSetupDataTemplateForKnittingElement(newKnittingElementDialog.PatternElementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                            {
                                MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            else
                            {
                                templateLoaded = true;
                            }
                        }
                        // The from-template state is set before InitPatternElement reads the
                        // project.
                        instance.CheckAndSetIsFromTemplateAtStartup(newKnittingElementDialog.PatternElementData.PatternProject);
                        InitPatternElement(newKnittingElementDialog.PatternElementData);
                        if (templateLoaded)
                        {
                            PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful, string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        break;
                }
                // Here the handler is detached only after the switch, so it stays attached while
                // the element is initialised.
                newKnittingElementDialog.Closed -= OnNewKnittingElementDialogClosed;
                // Cleanup runs after whichever Init call used the dialog's data.
                newKnittingElementDialog.Cleanup();
                // This closes the window captured before initialisation, if there was one.
                mainWindow?.Close();
            }
            else
            {
                // On a non-OK exit the main window is closed and the application ends.
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// The ModuleData from the jacquard module dialog goes straight to InitKnittingElement.
        /// There is no template step and no from-template check.
        /// </summary>
        private void OnNewJacquardModuleDialogClosed(object sender, EventArgs eventArgs)
        {
            // The direct cast throws InvalidCastException for an unexpected sender type.
            INewJacquardModuleDialog newJacquardModuleDialog = (INewJacquardModuleDialog)sender;
            if (newJacquardModuleDialog.ExitState == DialogExitState.OK)
            {
                Window mainWindow = Application.Current.MainWindow;
                // Initialisation runs before the handler is detached, the same order used by the
                // knitting-element handler.
                InitKnittingElement(newJacquardModuleDialog.ModuleData);
                newJacquardModuleDialog.Closed -= OnNewJacquardModuleDialogClosed;
                newJacquardModuleDialog.Cleanup();
                mainWindow?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// After InitPattern, the default shaping-line options are loaded into the new project's
        /// shape collection.
        /// </summary>
        private void OnNewPatternDialogClosed(object sender, EventArgs eventArgs)
        {
            INewPatternDialog newPatternDialog = (INewPatternDialog)sender;
            if (newPatternDialog.ExitState == DialogExitState.OK)
            {
                Window source = Application.Current.MainWindow;
                // The handler is detached before initialisation, so another Closed raise does not
                // run it again.
                newPatternDialog.Closed -= OnNewPatternDialogClosed;
                InitPattern(newPatternDialog.PatternProjectData);
                // IShapingLineShape is resolved only on the OK path.
                IShapingLineShape instance = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                // This runs after InitPattern, on the same PatternProjectData the dialog produced,
                // so the defaults land in that project's ShapeCollection.
                instance.LoadDefaultOptions(newPatternDialog.PatternProjectData.ShapeCollection);
                newPatternDialog.Cleanup();
                source?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// In the Kw variant, the project comes from PatternCollectionKw.PatternProject, and the
        /// Kw-specific default options are loaded into its shape collection.
        /// </summary>
        private void OnNewKwPatternDialogClosed(object sender, EventArgs eventArgs)
        {
            INewKwPatternDialog newPatternDialog = (INewKwPatternDialog)sender;
            if (newPatternDialog.ExitState == DialogExitState.OK)
            {
                Window source = Application.Current.MainWindow;
                newPatternDialog.Closed -= OnNewKwPatternDialogClosed;
                // InitKwPattern receives the pattern project inside the Kw collection, not the
                // collection itself.
                InitKwPattern(newPatternDialog.PatternCollectionKw.PatternProject);
                IShapingLineShape instance = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                instance.LoadDefaultOptionsKw(newPatternDialog.PatternCollectionKw.PatternProject.ShapeCollection);
                newPatternDialog.Cleanup();
                source?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// This repeats the new-pattern OK path, then inserts an image-derived pattern element from
        /// the dialog into the new project's first design state. It does not load default shaping
        /// options.
        /// </summary>
        private void OnNewPatternDialogFoImageImportClosed(object sender, EventArgs eventArgs)
        {
            INewPatternDialog newPatternDialog = (INewPatternDialog)sender;
            if (newPatternDialog.ExitState == DialogExitState.OK)
            {
                Window source = Application.Current.MainWindow;
                newPatternDialog.Closed -= OnNewPatternDialogFoImageImportClosed;
                InitPattern(newPatternDialog.PatternProjectData);
                IImageToPattern instance = DependencyInjectionFactory.GetInstance<IImageToPattern>();
                // The target is the design state of the first single pattern of the first order.
                // First() throws InvalidOperationException if either sequence is empty.
                IDesignStateData designState = newPatternDialog.PatternProjectData.PatternCollection.Orders.First().SinglePatterns.First().DesignState;
                // Insert runs after InitPattern, so the design state has been initialised before
                // the element is added.
                instance.Insert(designState, newPatternDialog.GetPatternElementForImageToPattern());
                newPatternDialog.Cleanup();
                source?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// The design-pattern version of the image import reaches the design state through
        /// PatternCollectionDesign.PatternProject.
        /// </summary>
        private void OnNewDesignPatternDialogFoImageImportClosed(object sender, EventArgs eventArgs)
        {
            INewDesignPatternDialog newPatternDialog = (INewDesignPatternDialog)sender;
            if (newPatternDialog.ExitState == DialogExitState.OK)
            {
                Window source = Application.Current.MainWindow;
                newPatternDialog.Closed -= OnNewDesignPatternDialogFoImageImportClosed;
                InitDesignPattern(newPatternDialog.PatternCollectionDesign);
                IImageToPattern instance = DependencyInjectionFactory.GetInstance<IImageToPattern>();
                // The first order's first single pattern is used, and First() throws if either
                // sequence is empty.
                IDesignStateData designState = newPatternDialog.PatternCollectionDesign.PatternProject.PatternCollection.Orders.First().SinglePatterns.First().DesignState;
                // The element from GetPatternElementForImageToPattern is inserted after
                // InitDesignPattern and before the dialog's Cleanup.
                instance.Insert(designState, newPatternDialog.GetPatternElementForImageToPattern());
                newPatternDialog.Cleanup();
                source?.Close();
            }
            else
            {
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// A line shape collection is built either from an image or from scratch. Then the dialog's
        /// comment, name and the company logo are applied, a shape is created, and the collection
        /// is initialised.
        /// </summary>
        private void OnNewShapeDialogClosed(object sender, EventArgs eventArgs)
        {
            // The dialog's settings are read through INewLineShapeDialogBase casts, which throw
            // InvalidCastException if the dialog does not implement that interface.
            INewLineShapeDialog newLineShapeDialog = (INewLineShapeDialog)sender;
            if (newLineShapeDialog.ExitState == DialogExitState.OK)
            {
                IShapingLineShape instance = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                IShapeCollectionViewModel shapeCollectionViewModel;
                // This flag picks the image branch. The other branch builds the lines through
                // CreateNewLineShape.
                if (((INewLineShapeDialogBase)newLineShapeDialog).IsCreateShapeFromImage)
                {
                    // A shape collection is resolved from DependencyInjectionFactory and filled
                    // here, step by step, before any view model exists.
                    IShapeCollection shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                    IShapeCollectionMetaData metaData = shapeCollection.MetaData;
                    string defaultName = "Noname";
                    int incrementedNextShapeNumber = InterProcessData.GetIncreasedNextShapeNumber();
                    // This is a placeholder name: a next shape number of 3 gives "Noname3". The
                    // project name applied after both branches replaces it.
                    metaData.Name = defaultName + incrementedNextShapeNumber;
                    ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    // Default options and templates are loaded into the collection before its
                    // parameter table data and sizes are set up.
                    instance.LoadDefaultOptions(shapeCollection);
                    templateManager.LoadTemplates(shapeCollection);
                    // The parameter table data is read from the fully-fashion setup template file
                    // selected in InterProcessData.
                    DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(shapeCollection.PatternProject, InterProcessData.GetSelectedSetupTemplateFileFullyFashion() /* throwExceptionOnError: false - other version: no such option here */);
                    NewShapeSizeParameter shapeSizeParameter = new NewShapeSizeParameter
                    {
                        Name = "M"
                    };
                    // A single size named "M" is created with sort index 1 before the view model
                    // is built.
                    shapeCollection.CreateShapeSize(shapeSizeParameter.Name).SortIndex = 1;
                    // The view model is built after the size exists, so ShapeSizeCollection holds
                    // it when First() picks the size below.
                    shapeCollectionViewModel = Factory.GetPatternProjectDataViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel;
                    IShapeSizeDataViewModel shapeSizeDataViewModel = shapeCollectionViewModel.ShapeSizeCollection.First();
                    ICreateSingleShapeFromImage createSingleShapeFromImage = DependencyInjectionFactory.GetInstance<ICreateSingleShapeFromImage>();
                    // In automatic mode the shape is read from the image file path. In manual mode
                    // the dialog's bitmap, line shape name and outside-shape colours are used
                    // instead.
                    if (!((INewLineShapeDialogBase)newLineShapeDialog).IsManualMode)
                    {
                        createSingleShapeFromImage.CreateSingleShape(((INewLineShapeDialogBase)newLineShapeDialog).ImageFilePath, ((INewLineShapeDialogBase)newLineShapeDialog).SelectedInputType, shapeCollectionViewModel, shapeSizeDataViewModel);
                    }
                    else
                    {
                        // This overload takes the collection view model through the size view
                        // model, which is the same model taken from Factory above.
                        createSingleShapeFromImage.CreateSingleShape(((INewLineShapeDialogBase)newLineShapeDialog).Bitmap, ((INewLineShapeDialogBase)newLineShapeDialog).LineShapeName, ((INewLineShapeDialogBase)newLineShapeDialog).SelectedInputType, shapeSizeDataViewModel.ShapeCollectionViewModel, shapeSizeDataViewModel, ((INewLineShapeDialogBase)newLineShapeDialog).ColorsForOutsideShape);
                    }
                }
                else
                {
                    // IsFirstWiden true gives Horizontal, and false gives Vertical.
                    FirstWideningAfterStartSteppingLogic firstWideningLogic = ((INewLineShapeDialogBase)newLineShapeDialog).IsFirstWiden ? FirstWideningAfterStartSteppingLogic.Horizontal : FirstWideningAfterStartSteppingLogic.Vertical;
                    // createLines is true, so the lines are generated as the collection view model
                    // is built.
                    shapeCollectionViewModel = instance.CreateNewLineShape(((INewLineShapeDialogBase)newLineShapeDialog).SelectedInputType, ((INewLineShapeDialogBase)newLineShapeDialog).SelectedUnit, firstWideningLogic, createLines: true);
                }
                // These are applied after either branch, so both routes end with the dialog's
                // comment and project name.
                shapeCollectionViewModel.ShapeCollection.MetaData.Description = ((INewLineShapeDialogBase)newLineShapeDialog).Comment;
                shapeCollectionViewModel.ShapeCollection.MetaData.Name = ((INewLineShapeDialogBase)newLineShapeDialog).ProjectName;
                // The logo is decoded from Base64 as in the grading handler, and it throws on
                // invalid Base64 or null.
                shapeCollectionViewModel.ShapeCollection.Grading.GradingDefinition.ImageCompanyLogoAsData = Convert.FromBase64String(InterProcessData.GetOptionsCompanyLogoImageData());
                // The shape is created after the metadata is set and before InitShape receives the
                // collection.
                shapeCollectionViewModel.ShapeCollection.CreateShape();
                // The main window is read just before InitShape, so the close below acts on it
                // even if initialisation changes Application.Current.MainWindow.
                Window source = Application.Current.MainWindow;
                InitShape(shapeCollectionViewModel.ShapeCollection);
                // The handler is detached after initialisation and before Cleanup.
                newLineShapeDialog.Closed -= OnNewShapeDialogClosed;
                newLineShapeDialog.Cleanup();
                source?.Close();
            }
            else
            {
                // On a non-OK exit no shape is built; the main window is closed and the
                // application shuts down.
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown();
            }
        }
    }
}
