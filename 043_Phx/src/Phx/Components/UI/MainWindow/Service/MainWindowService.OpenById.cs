/*
 * Opens one repository item, found by its Guid, in the main window. There is one method per kind
 * of item: knitting element, pattern element, color arrangement, line shape, grading shape and
 * module arrangement. Each method reads the item's name, then runs a task and blocks on its
 * Result. The task re-fetches the item, follows a link to its target, checks the expected
 * repository type, loads templates and may apply a parameter template path from InterProcessData.
 * Back on the calling thread, the matching Init method loads the data into the window, an optional
 * note confirms the template, and the project's modify state is reset when FileReport holds no
 * errors. A false task result shows an error dialog and returns false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Dxf;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.KnittingFontchartElement;
using Phx.Components.UI.MainWindow.DockManager;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.FontchartElement;
using Phx.Components.UI.MainWindow.ViewModel.KnittingFontchartElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.ModuleElement;
using Phx.Components.UI.MainWindow.ViewModel.PatternSettings;
using Phx.Components.UI.MainWindow.ViewModel.PatternTest;
using Phx.Components.UI.MainWindow.ViewModel.Search;
using Phx.Components.UI.MainWindow.ViewModel.StateManager;
using Phx.Components.UI.MainWindow.ViewModel.Tools;
using Phx.Components.UI.ModuleElement;
using Phx.Components.UI.PatternSettings;
using Phx.Components.UI.PatternTest;
using Phx.Components.UI.RepositoryManager.ViewModels;
using Phx.Components.UI.Search;
using Phx.Components.UI.ShapeElement;
using Phx.Components.UI.StateManager;
using Phx.Components.UI.ToolList.ViewModel.ToolList.Pattern;
using Phx.Translation;
using Phx.Wpf.Shared.Util;

namespace Phx.Components.UI.MainWindow.Service
{
    public partial class MainWindowService : IMainWindowService, ICleanup
    {
        /// <summary>
        /// Returns true when the knitting element was loaded and passed to InitKnittingElement, and
        /// false when the id does not resolve to module data. Unlike the other Open methods, its
        /// task does not switch off ApplicationConfiguration.IsDataChangeEventEnabled, and its
        /// failure path always shows a dialog.
        /// </summary>
        public bool OpenKnittingElement(Guid id)
        {
            // The task lambda assigns kEData, and the code reads it after Result returns, so it is
            // only non-null on the success path.
            IModuleData kEData = null;
            // The name is fetched here, before any link is followed, so for a link id the error
            // dialog shows the link's own name rather than the target's.
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryItemBase repositoryItem = repositoryProvider.GetItem(id);
            string itemName = string.Empty;
            // The task sets this flag, but the success note is shown only after
            // InitKnittingElement, outside the task.
            bool showInformationMessageBoxForTemplate = false;
            if (repositoryItem != null)
            {
                itemName = repositoryItem.Name;
            }

            // StartNew runs the lambda as a task and Result blocks this caller until the task
            // returns. The boolean it yields picks between the error path and the init path.
            if (!Task.Factory
                    .StartNew(() =>
                                  {
                                      // Get element by id from database
                                      IRepositoryItemBase item = repositoryProvider.GetItem(id);

                                      // Only one level of link is resolved; if the target is
                                      // itself a link, the type test below fails and the task
                                      // returns false.
                                      if (item is IRepositoryLink repositoryLink)
                                      {
                                          item = repositoryLink.TargetItem;
                                      }

                                      // A null item, or an item of any other type, skips this
                                      // block and yields false.
                                      if (item is IRepositoryModule repositoryModule)
                                      {
                                          kEData = repositoryModule.ModuleData;
                                          // A module item with no ModuleData counts as a load
                                          // failure, the same as a wrong type.
                                          if (kEData == null)
                                          {
                                              return false;
                                          }

                                          // Templates are loaded into the module data before the
                                          // inter-process parameter template is applied, so that
                                          // template is applied on top of them.
                                          DependencyInjectionFactory.GetInstance<ITemplateManager>()
                                                                    .LoadTemplates(kEData);

                                          IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                                          // Check if base templates are defined by inter process service command line args
                                          if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                          {
                                              // The template path is re-read from InterProcessData
                                              // for each use. When applying it fails, the error
                                              // box is shown inline from inside the task, and the
                                              // load still goes on and returns true.
                                              if (!userTemplates.LoadSetupDataTemplateForKnittingElement(kEData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                                              {
                                                  System.Windows.MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                                                                                 TranslationManager.Translation["Error"].ToString(),
                                                                                 System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                              }
                                              else
                                              {
                                                  // Set only when the template applied without error;
                                                  // it triggers ShowTemplateLoadedMessage after init.
                                                  showInformationMessageBoxForTemplate = true;
                                              }
                                          }

                                          // Check and set isFromTemplateAtStartup
                                          userTemplates.CheckAndSetIsFromTemplateAtStartup(kEData.PatternProject);

                                          // Success for this method means the module data exists
                                          // and templates were processed, whether or not the
                                          // inter-process template applied.
                                          return true;
                                      }

                                      return false;
                                  })
                    .Result)
            {
                // On failure, a version error is looked for by taking the first FileReport error
                // whose type is OnlyForNewerRelease.
                FileReport.ErrorItem patternVersionError = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease);
                if (patternVersionError != null)
                {
                    // The instruction text formats CantLoadKE with the item name, and the body
                    // formats Loading_Version_Error with the error text and an empty second
                    // argument.
                    TaskDialog td = new TaskDialog
                                    {
                                        Icon = TaskDialogStandardIcon.Error,
                                        Caption = TranslationManager.Translation["Error"].ToString(),
                                        InstructionText = string.Format(TranslationManager.Translation["CantLoadKE"].ToString(), itemName),
                                        Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), patternVersionError.Text, string.Empty)
                                    };
                    td.Show();
                }
                else
                {
                    // Without a version error, a generic dialog is shown with the raw Guid as its
                    // text, so the id is still visible when no name was found.
                    TaskDialog td = new TaskDialog
                                    {
                                        Icon = TaskDialogStandardIcon.Error,
                                        Caption = TranslationManager.Translation["Error"].ToString(),
                                        InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextKnittingElementLoadError"].ToString(),
                                        Text = id.ToString()
                                    };
                    td.Show();
                }

                // The caller sees false and no editor state has been touched, because
                // InitKnittingElement is reached only on success.
                return false;
            }

            // InitKnittingElement runs after the task has completed, on the thread that called
            // this method.
            InitKnittingElement(kEData);
            // ResetModify is skipped when FileReport holds any error at all, not only version
            // errors.
            if (!FileReport.Errors.Any())
            {
                kEData.PatternProject.ResetModify();
            }

            // The success note comes last here, after the modify state has been handled.
            if (showInformationMessageBoxForTemplate)
            {
                ShowTemplateLoadedMessage();
            }

            return true;
        }

        /// <summary>
        /// Like OpenKnittingElement, but for pattern elements. The task switches off data change
        /// events during the load, and the failure path shows a dialog only for a version error.
        /// </summary>
        public bool OpenPatternElement(Guid id)
        {
            // The task lambda assigns this, and it is read after Result only when the task
            // returned true.
            IPatternElementData patternElementData = null;
            bool showInformationMessageBoxForTemplate = false;
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // The name comes from the item with this exact id, before any link is resolved.
            IRepositoryItemBase repositoryItem = repositoryProvider.GetItem(id);
            string itemName = string.Empty;
            if (repositoryItem != null)
            {
                itemName = repositoryItem.Name;
            }

            if (!Task.Factory
                    .StartNew(() =>
                                  {
                                      // The previous setting is saved so that both return paths
                                      // below can restore it rather than force it on.
                                      bool dataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                                      // Data change events stay off while the task fetches the
                                      // data, loads templates and applies the parameter template.
                                      ApplicationConfiguration.IsDataChangeEventEnabled = false;

                                      // Get element by id from database
                                      IRepositoryItemBase item = repositoryProvider.GetItem(id);

                                      // One level of link is followed; any other type, or null,
                                      // falls through to the restore and false at the end.
                                      if (item is IRepositoryLink repositoryLink)
                                      {
                                          item = repositoryLink.TargetItem;
                                      }

                                      if (item is IRepositoryPatternElement repositoryPatternElement)
                                      {
                                          patternElementData = repositoryPatternElement.PatternElementData;
                                          // Null pattern data gives the same false result as a
                                          // wrong type.
                                          if (patternElementData != null)
                                          {
                                              // This overload takes a second argument, passed as
                                              // null here.
                                              DependencyInjectionFactory.GetInstance<ITemplateManager>()
                                                                        .LoadTemplates(patternElementData, null);

                                              IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                                              // Check if base templates are defined by inter process service command line args
                                              if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                              {
                                                  // A failed template apply shows the shared error box
                                                  // from inside the task and does not stop the load.
                                                  if (!userTemplates.LoadSetupDataTemplateForKnittingElement(patternElementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                                                  {
                                                      ShowTemplateLoadFailedMessage();
                                                  }
                                                  else
                                                  {
                                                      showInformationMessageBoxForTemplate = true;
                                                  }
                                              }

                                              // Check and set isFromTemplateAtStartup
                                              userTemplates.CheckAndSetIsFromTemplateAtStartup(patternElementData.PatternProject);
                                              // The modify state is reset inside the task after
                                              // the template steps, and reset again after init
                                              // when FileReport has no errors.
                                              patternElementData.PatternProject.ResetModify();
                                              // Restored before returning true, so the setting is
                                              // back to its saved value before InitPatternElement
                                              // runs.
                                              ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;

                                              return true;
                                          }
                                      }

                                      // The failure path restores the same saved value before
                                      // returning false.
                                      ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;
                                      return false;
                                  })
                    .Result)
            {
                // Unlike OpenKnittingElement, no dialog appears when FileReport holds no
                // OnlyForNewerRelease error; the method just returns false.
                ShowVersionErrorIfAny("CantLoadPE", itemName);
                return false;
            }

            // Here the success note is shown after init but before the final ResetModify, the
            // reverse of the knitting-element order.
            InitPatternElement(patternElementData);
            if (showInformationMessageBoxForTemplate)
            {
                ShowTemplateLoadedMessage();
            }

            if (!FileReport.Errors.Any())
            {
                patternElementData.PatternProject.ResetModify();
            }

            return true;
        }

        /// <summary>
        /// Same flow as OpenPatternElement, for color arrangement data: events off in the task, one
        /// link level, templates, optional parameter template, then InitColorArrangement.
        /// </summary>
        public bool OpenColorArrangement(Guid id)
        {
            // The task lambda assigns this and it is read after Result; it is null whenever the
            // task returned false.
            IColorArrangementData colorArrangeElementData = null;
            bool showInformationMessageBoxForTemplate = false;
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // The name comes from the item with this exact id, before any link is resolved.
            IRepositoryItemBase repositoryItem = repositoryProvider.GetItem(id);
            string itemName = string.Empty;
            if (repositoryItem != null)
            {
                itemName = repositoryItem.Name;
            }

            if (!Task.Factory
                    .StartNew(() =>
                                  {
                                      // The saved setting is put back on both return paths of the
                                      // lambda.
                                      bool dataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                                      ApplicationConfiguration.IsDataChangeEventEnabled = false;

                                      // Get element by id from database
                                      IRepositoryItemBase item = repositoryProvider.GetItem(id);

                                      if (item is IRepositoryLink repositoryLink)
                                      {
                                          item = repositoryLink.TargetItem;
                                      }

                                      // Only an IRepositoryColorArrangement, reached directly or
                                      // through one link, with non-null data leads to true.
                                      if (item is IRepositoryColorArrangement repositoryColorArrangement)
                                      {
                                          colorArrangeElementData = repositoryColorArrangement.ColorArrangementData;
                                          if (colorArrangeElementData != null)
                                          {
                                              // The template manager overload for color
                                              // arrangement data takes a single argument.
                                              DependencyInjectionFactory.GetInstance<ITemplateManager>()
                                                                        .LoadTemplates(colorArrangeElementData);

                                              IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                                              // Check if base templates are defined by inter process service command line args
                                              if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                              {
                                                  // Same setup-data template call as the module and
                                                  // pattern element paths; on failure only the error
                                                  // box is shown.
                                                  if (!userTemplates.LoadSetupDataTemplateForKnittingElement(colorArrangeElementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                                                  {
                                                      ShowTemplateLoadFailedMessage();
                                                  }
                                                  else
                                                  {
                                                      showInformationMessageBoxForTemplate = true;
                                                  }
                                              }

                                              // Check and set isFromTemplateAtStartup
                                              userTemplates.CheckAndSetIsFromTemplateAtStartup(colorArrangeElementData.PatternProject);
                                              // The modify state is cleared after the template
                                              // steps, while events are still off.
                                              colorArrangeElementData.PatternProject.ResetModify();
                                              ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;

                                              return true;
                                          }
                                      }

                                      // Reached for a null item, a wrong type or null data.
                                      ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;
                                      return false;
                                  })
                    .Result)
            {
                // Shows the CantLoadCA instruction with the item name, and only when FileReport
                // holds a version error.
                ShowVersionErrorIfAny("CantLoadCA", itemName);
                return false;
            }

            // Runs on the calling thread once the task's data is known to be non-null.
            InitColorArrangement(colorArrangeElementData);
            if (showInformationMessageBoxForTemplate)
            {
                ShowTemplateLoadedMessage();
            }

            // The final reset is skipped if any FileReport error is recorded.
            if (!FileReport.Errors.Any())
            {
                colorArrangeElementData.PatternProject.ResetModify();
            }

            return true;
        }

        /// <summary>
        /// Opens a line shape. The flow matches the other methods except that the parameter
        /// template is applied through LoadParameterTableData with a false flag instead of the
        /// setup-data template call.
        /// </summary>
        public bool OpenLineShape(Guid id)
        {
            // The task lambda assigns this, and InitShape receives it only on the success path.
            IShapeCollection shapeCollection = null;
            bool showInformationMessageBoxForTemplate = false;
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // The name comes from the item with this exact id, before any link is resolved.
            IRepositoryItemBase repositoryItem = repositoryProvider.GetItem(id);
            string itemName = string.Empty;
            if (repositoryItem != null)
            {
                itemName = repositoryItem.Name;
            }

            if (!Task.Factory
                    .StartNew(() =>
                                  {
                                      // The saved setting is restored on both return paths of the
                                      // lambda.
                                      bool dataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                                      ApplicationConfiguration.IsDataChangeEventEnabled = false;

                                      // Get element by id from database
                                      IRepositoryItemBase item = repositoryProvider.GetItem(id);

                                      if (item is IRepositoryLink repositoryLink)
                                      {
                                          item = repositoryLink.TargetItem;
                                      }

                                      // Only an IRepositoryLineShape, reached directly or through
                                      // one link, with non-null ShapeData gives true.
                                      if (item is IRepositoryLineShape repositoryLineShape)
                                      {
                                          shapeCollection = repositoryLineShape.ShapeData;
                                          if (shapeCollection != null)
                                          {
                                              DependencyInjectionFactory.GetInstance<ITemplateManager>()
                                                                        .LoadTemplates(shapeCollection);

                                              IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                                              // Check if base templates are defined by inter process service command line args
                                              if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                              {
                                                  // For shapes, the template file is read as parameter
                                                  // table data; the third argument is passed as false
                                                  // here.
                                                  if (!userTemplates.LoadParameterTableData(shapeCollection.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule(), false))
                                                  {
                                                      ShowTemplateLoadFailedMessage();
                                                  }
                                                  else
                                                  {
                                                      showInformationMessageBoxForTemplate = true;
                                                  }
                                              }

                                              // Check and set isFromTemplateAtStartup
                                              userTemplates.CheckAndSetIsFromTemplateAtStartup(shapeCollection.PatternProject);
                                              // The modify state is cleared inside the task and
                                              // cleared again after InitShape when FileReport is
                                              // empty.
                                              shapeCollection.PatternProject.ResetModify();
                                              ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;

                                              return true;
                                          }
                                      }

                                      ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;
                                      return false;
                                  })
                    .Result)
            {
                // This call passes the CantLoadCA key, as OpenColorArrangement does.
                ShowVersionErrorIfAny("CantLoadCA", itemName);
                return false;
            }

            // The shape collection reaches InitShape only after the task reported success, so it
            // is non-null here.
            InitShape(shapeCollection);
            if (showInformationMessageBoxForTemplate)
            {
                ShowTemplateLoadedMessage();
            }

            if (!FileReport.Errors.Any())
            {
                shapeCollection.PatternProject.ResetModify();
            }

            return true;
        }

        /// <summary>
        /// Opens a grading shape. It works on the grading collection through its IShapeCollection
        /// view for the template calls, then hands the grading type itself to InitShapeGrading.
        /// </summary>
        public bool OpenGradingShape(Guid id)
        {
            // The task lambda assigns this; it is read after Result only when the task returned
            // true.
            IShapeCollectionGrading shapeCollection = null;
            bool showInformationMessageBoxForTemplate = false;
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // The name comes from the item with this exact id, before any link is resolved.
            IRepositoryItemBase repositoryItem = repositoryProvider.GetItem(id);
            string itemName = string.Empty;
            if (repositoryItem != null)
            {
                itemName = repositoryItem.Name;
            }

            if (!Task.Factory
                    .StartNew(() =>
                                  {
                                      // The saved setting is put back before either return in the
                                      // lambda.
                                      bool dataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                                      ApplicationConfiguration.IsDataChangeEventEnabled = false;

                                      // Get element by id from database
                                      IRepositoryItemBase item = repositoryProvider.GetItem(id);

                                      if (item is IRepositoryLink repositoryLink)
                                      {
                                          item = repositoryLink.TargetItem;
                                      }

                                      // Any other type, a null item or null ShapeData leads to the
                                      // restore and false below.
                                      if (item is IRepositoryGradingShape repositoryGradingShape)
                                      {
                                          shapeCollection = repositoryGradingShape.ShapeData;
                                          if (shapeCollection != null)
                                          {
                                              // This explicit cast throws InvalidCastException if
                                              // the grading collection does not also implement
                                              // IShapeCollection. All the template and
                                              // PatternProject calls below go through this base
                                              // view.
                                              IShapeCollection baseShapeCollection = (IShapeCollection)shapeCollection;
                                              DependencyInjectionFactory.GetInstance<ITemplateManager>()
                                                                        .LoadTemplates(baseShapeCollection);

                                              IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                                              // Check if base templates are defined by inter process service command line args
                                              if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                              {
                                                  // Same parameter table load as for line shapes, with
                                                  // the third argument false.
                                                  if (!userTemplates.LoadParameterTableData(baseShapeCollection.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule(), false))
                                                  {
                                                      ShowTemplateLoadFailedMessage();
                                                  }
                                                  else
                                                  {
                                                      showInformationMessageBoxForTemplate = true;
                                                  }
                                              }

                                              // Check and set isFromTemplateAtStartup
                                              userTemplates.CheckAndSetIsFromTemplateAtStartup(baseShapeCollection.PatternProject);
                                              // The modify state is cleared through the base view
                                              // before events are restored.
                                              baseShapeCollection.PatternProject.ResetModify();
                                              ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;

                                              return true;
                                          }
                                      }

                                      ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;
                                      return false;
                                  })
                    .Result)
            {
                // This call also passes the CantLoadCA key, and a dialog appears only for a
                // version error.
                ShowVersionErrorIfAny("CantLoadCA", itemName);
                return false;
            }

            // InitShapeGrading takes the grading type, not the base view, with its second argument
            // passed as false.
            InitShapeGrading(shapeCollection, false);
            if (showInformationMessageBoxForTemplate)
            {
                ShowTemplateLoadedMessage();
            }

            // PatternProject is reached through the same IShapeCollection cast the task used.
            if (!FileReport.Errors.Any())
            {
                ((IShapeCollection)shapeCollection).PatternProject.ResetModify();
            }

            return true;
        }

        /// <summary>
        /// Opens a module arrangement with the same flow as OpenColorArrangement, using the
        /// setup-data template call and InitModuleArrangement.
        /// </summary>
        public bool OpenModuleArrangement(Guid id)
        {
            // The task lambda assigns this, and it is read after Result only when the task
            // returned true.
            IModuleArrangementData moduleArrangeElementData = null;
            bool showInformationMessageBoxForTemplate = false;
            IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            // The name comes from the item with this exact id, before any link is resolved.
            IRepositoryItemBase repositoryItem = repositoryProvider.GetItem(id);
            string itemName = string.Empty;
            if (repositoryItem != null)
            {
                itemName = repositoryItem.Name;
            }

            if (!Task.Factory
                    .StartNew(() =>
                                  {
                                      // The saved setting is restored on both return paths of the
                                      // lambda.
                                      bool dataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                                      ApplicationConfiguration.IsDataChangeEventEnabled = false;

                                      // Get element by id from database
                                      IRepositoryItemBase item = repositoryProvider.GetItem(id);

                                      if (item is IRepositoryLink repositoryLink)
                                      {
                                          item = repositoryLink.TargetItem;
                                      }

                                      // Only an IRepositoryModuleArrangement, reached directly or
                                      // through one link, with non-null data gives true.
                                      if (item is IRepositoryModuleArrangement repositoryModuleArrangement)
                                      {
                                          moduleArrangeElementData = repositoryModuleArrangement.ModuleArrangementData;
                                          if (moduleArrangeElementData != null)
                                          {
                                              DependencyInjectionFactory.GetInstance<ITemplateManager>()
                                                                        .LoadTemplates(moduleArrangeElementData);

                                              IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                                              // Check if base templates are defined by inter process service command line args
                                              if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                                              {
                                                  // A failed template apply shows the shared error box
                                                  // and the load goes on.
                                                  if (!userTemplates.LoadSetupDataTemplateForKnittingElement(moduleArrangeElementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                                                  {
                                                      ShowTemplateLoadFailedMessage();
                                                  }
                                                  else
                                                  {
                                                      showInformationMessageBoxForTemplate = true;
                                                  }
                                              }

                                              // Check and set isFromTemplateAtStartup
                                              userTemplates.CheckAndSetIsFromTemplateAtStartup(moduleArrangeElementData.PatternProject);
                                              // The modify state is cleared after the template
                                              // steps, while data change events are still off.
                                              moduleArrangeElementData.PatternProject.ResetModify();
                                              ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;

                                              return true;
                                          }
                                      }

                                      ApplicationConfiguration.IsDataChangeEventEnabled = dataChangeEventEnabled;
                                      return false;
                                  })
                    .Result)
            {
                // Shows the CantLoadMA instruction with the item name, only when a version error
                // is recorded.
                ShowVersionErrorIfAny("CantLoadMA", itemName);
                return false;
            }

            // Runs only after the task has returned true, so the arrangement data is non-null
            // here.
            InitModuleArrangement(moduleArrangeElementData);
            if (showInformationMessageBoxForTemplate)
            {
                ShowTemplateLoadedMessage();
            }

            // The final reset is skipped when FileReport holds any error.
            if (!FileReport.Errors.Any())
            {
                moduleArrangeElementData.PatternProject.ResetModify();
            }

            return true;
        }

        /// <summary>
        /// Passes the command text to the ribbon's console handler, with this service as sender.
        /// When viewModel is not a MainWindowPatternViewModel, the null-conditional makes the call
        /// do nothing.
        /// </summary>
        public void ConsoleExecute(string cmd)
        {
            (viewModel as MainWindowPatternViewModel)?.RibbonViewModel.OnConsoleProcessCommand(this, new EventArgs<string>(cmd));
        }

        /// <summary>
        /// Shows a modal error box that names the parameter template path, read from
        /// InterProcessData at the moment the box is shown.
        /// </summary>
        private void ShowTemplateLoadFailedMessage()
        {
            System.Windows.MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                                           TranslationManager.Translation["Error"].ToString(),
                                           System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows an information note naming the template path, through PhxSuppressibleMessageBox
        /// under the LoadModule_TemplateLoadedSuccessful name rather than a plain MessageBox.
        /// </summary>
        private void ShowTemplateLoadedMessage()
        {
            PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful,
                                           string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                                           TranslationManager.Translation["MsgBox_Title_Note"].ToString(),
                                           System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Static shared failure dialog for every Open method except OpenKnittingElement. It does
        /// nothing unless FileReport holds an OnlyForNewerRelease error, so a plain load failure
        /// shows no dialog.
        /// </summary>
        private static void ShowVersionErrorIfAny(string instructionKey, string itemName)
        {
            // Only the first matching error is reported, even when several are recorded.
            FileReport.ErrorItem patternVersionError = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == FileReport.ErrorType.OnlyForNewerRelease);
            if (patternVersionError != null)
            {
                // instructionKey picks the translation for the heading, which is formatted with
                // the item name, for example CantLoadMA with the arrangement's name.
                TaskDialog td = new TaskDialog
                                {
                                    Icon = TaskDialogStandardIcon.Error,
                                    Caption = TranslationManager.Translation["Error"].ToString(),
                                    InstructionText = string.Format(TranslationManager.Translation[instructionKey].ToString(), itemName),
                                    Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), patternVersionError.Text, string.Empty)
                                };
                td.Show();
            }
        }
    }
}
