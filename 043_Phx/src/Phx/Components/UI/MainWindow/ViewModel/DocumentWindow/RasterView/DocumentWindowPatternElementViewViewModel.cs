/*
 * Presents one pattern element in a document window, with its drawing view, jacquard symbol
 * modules and two inner tool windows for the element's form border colors and form marks. The
 * constructor picks the drawing view model by state kind, gives each tool window a serialization
 * id derived from the element Id, and builds a default dock layout when the view options hold
 * none. The layout lives on the shared view options object: GetDockSiteLayout and SetLayout read
 * and write it, and SaveLayout first raises a weak event so the view can hand its current layout
 * back. CanCloseInstance decides whether the window may close. For McJacquard elements it exports
 * them; for changed elements it asks the user whether to replace, discard, copy or cancel, then
 * takes the element out of edit mode. SetActiveAndCreateContent and SetInactiveAndCleanContent
 * create the drawing view when the window becomes active and tear it down when it becomes
 * inactive.
 */
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UserSettings.SettingsData;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;
using Phx.Components.UI.VmControls.Common.Tables.FormMarks;
using Phx.Components.UI.VmControls.KnittingElement.McJacquardSymbolModules;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
   /// <summary>
   /// Stellt die DocumentWindow - Daten eines Einzelmusters dar.
   /// </summary>
   public class DocumentWindowPatternElementViewViewModel : DocumentWindowKnittingActionItemViewViewModelBase<IPatternElementLocalViewModel>,
      IDocumentWindowPatternElementViewViewModel, IDocumentWindowLayoutStorageProvider
   {
      /// <summary>
      /// View options fetched once for the open parameter. The same instance is handed to every
      /// drawing view model built here and holds the dock layout. Because it is readonly, the
      /// layout survives when the drawing view is torn down and rebuilt.
      /// </summary>
      private readonly IVmfPatternElementViewOptionsViewModel viewOptionBackup;
      /// <summary>
      /// Backing store for RequestReloadLayout. As a weak event, subscribers such as the view are
      /// not kept alive by this view model.
      /// </summary>
      private readonly UiWeakEvent requestReloadLayoutWeakEvent = new UiWeakEvent("RequestReloadLayoutEvent");
      private readonly UiWeakEvent requestSaveLayoutWeakEvent = new UiWeakEvent("RequestSaveLayoutEvent");

      /// <summary>
      /// Backing field for the symbols-control flag. It is restored from InterProcessData in the
      /// constructor and written back when the windows close.
      /// </summary>
      private bool isPatternElementSymbolsControlExpanded;

      /// <summary>
      /// Creates a new instance of the <see cref = "DocumentWindowPatternElementViewViewModel" /> class.
      /// </summary>
      public DocumentWindowPatternElementViewViewModel(
            [NotNull] MainWindowViewModelBase mainWindowViewModel, 
            [NotNull] OpenRasterViewPatternElementParameter openRasterViewSinglePatternParameter, 
            [NotNull] IPatternElementLocalViewModel patternElementInEditModeViewModel)
            : base(mainWindowViewModel, DocumentWindowType.PatternElementView, openRasterViewSinglePatternParameter.StateData, openRasterViewSinglePatternParameter.PatternElementLocalViewModel)
      {
         Icon16 = "PatternElement16";
         // Stored through the hiding property, so the base keeps it and the typed getter can cast
         // it back.
         this.OpenViewParameter = openRasterViewSinglePatternParameter;

         // Same instance as viewOptionBackup. It is kept in a local here only to read
         // InitialFloatingSize below.
         var viewOptions = this.MainWindowViewModel.FileOptionViewModel.GetRasterViewPatternElementOptionViewModel(openRasterViewSinglePatternParameter);
         this.viewOptionBackup = viewOptions;
         this.PatternElementLocalInEditModeViewModel = patternElementInEditModeViewModel;
         // The state kind picks the drawing view model variant. SetActiveAndCreateContent repeats
         // this choice when the view is rebuilt. Assigning through the property also
         // re-initializes the knitting element symbols view model.
         if (this.PatternElementLocalInEditModeViewModel.StateViewModel.IsStateKw)
         {
            this.PatternElementViewViewModel = new PatternElementKwViewViewModel(this.PatternElementLocalInEditModeViewModel.StateViewModel, this.viewOptionBackup);
         }
         else
         {
            this.PatternElementViewViewModel = new PatternElementViewViewModel(this.PatternElementLocalInEditModeViewModel.StateViewModel, this.viewOptionBackup);
         }

         var vmProject = this.MainWindowViewModel.PatternProjectDataViewModel;
         // Uses the typed StateData, which casts the state the base constructor received from the
         // open parameter.
         this.McJacquardSymbolModulesViewModel = new McJacquardSymbolModulesViewModel(vmProject, this.StateData);

         this.InitialFloatingSize = viewOptions.InitialFloatingSize;
         // Both tool windows must exist before the lines below. ResetIsOpen walks the inner tool
         // window list, and GetToolWindowLayoutConfig reads the SerializationId of the two tool
         // window properties set by these calls.
         this.InitToolWindowFormBorder();
         this.InitToolWindowFormMarks();

         this.InnerToolWindowViewModelsInternal.ForEach(itm => itm.ResetIsOpen());

         // Unsubscribed again in Cleanup.
         this.OnWindowsClosing += this.OnOnWindowsClosing;

         // Restores the flag that OnOnWindowsClosing stored for the last closed window.
         this.IsPatternElementSymbolsControlExpanded = this.InterProcessData.GetPeViewSymbolsControlExpanded();

         // A default layout is built only when none is stored. Passing initial = true lets each
         // tool window's open state come from InterProcessData.
         if (this.viewOptionBackup.Layout == null)
         {
            var toolWindowLayoutConfig = this.GetToolWindowLayoutConfig(true);

            this.viewOptionBackup.Layout = InnerToolwindowDefaultLayoutBuilder.CreateNewLayout(toolWindowLayoutConfig);
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether the pattern element symbols controls are expanded.
      /// </summary>
      public bool IsPatternElementSymbolsControlExpanded
      {
         get
         {
            return this.isPatternElementSymbolsControlExpanded;
         }

         set
         {
            // Skips PropertyChanged when the value does not change, so bindings are not notified
            // needlessly.
            if (value == this.isPatternElementSymbolsControlExpanded)
            {
               return;
            }

            this.isPatternElementSymbolsControlExpanded = value;
            this.OnPropertyChanged("IsPatternElementSymbolsControlExpanded");
         }
      }

      /// <summary>
      /// Holt die McJacquard View Model.
      /// </summary>
      public McJacquardSymbolModulesViewModel McJacquardSymbolModulesViewModel { get; private set; }

      /// <inheritdoc/>
      public PatternElementViewViewModel PatternElementViewViewModel
      {
         [CanBeNull]
         get
         {
            // Null while no drawing view exists, or if the base holds a drawing view model of
            // another type.
            return this.DrawingViewViewModelBase as PatternElementViewViewModel;
         }

         set
         {
            // The base property is set first. Then the symbols view model is rebuilt for the new
            // drawing view, both in the constructor and on every reactivation.
            this.DrawingViewViewModelBase = value;
            this.InitKnittingElementSymbolsViewModel();
         }
      }

      /// <summary>
      /// Gets the <see cref = "ToolWindowFormBorderColorViewModel" />.
      /// </summary>
      public ToolWindowFormBorderColorViewModel ToolWindowFormBorderColorViewModel { get; private set; }

      /// <summary>
      /// Gets the <see cref = "ToolWindowFormMarksViewModel" />.
      /// </summary>
      public ToolWindowFormMarksViewModel ToolWindowFormMarksViewModel { get; private set; }

      /// <summary>
      /// Occurs when [request save layout].
      /// </summary>
      public event EventHandler RequestSaveLayout
      {
         add => this.requestSaveLayoutWeakEvent.Add(value);
         remove => this.requestSaveLayoutWeakEvent.Remove(value);
      }

      /// <summary>
      /// Occurs when [request reload layout].
      /// </summary>
      public event EventHandler RequestReloadLayout
      {
         add => this.requestReloadLayoutWeakEvent.Add(value);
         remove => this.requestReloadLayoutWeakEvent.Remove(value);
      }

      /// <inheritdoc />
      public XmlDockSiteLayout GetDockSiteLayout()
      {
         // Returns null when no option object exists; otherwise returns whatever layout was last
         // stored or built.
         return this.viewOptionBackup?.Layout;
      }

      /// <inheritdoc />
      public void SetLayout(XmlDockSiteLayout layout)
      {
         // Without an option object, the incoming layout is dropped.
         if (this.viewOptionBackup == null)
         {
            return;
         }

         this.viewOptionBackup.Layout = layout;
      }

      /// <inheritdoc/>
      public IPatternElementLocalViewModel PatternElementLocalViewModel
      {
         get
         {
            // This is the element the base constructor took from the open parameter. It is
            // distinct from PatternElementLocalInEditModeViewModel, which the constructor received
            // separately.
            return this.KnittingActionViewModelBase;
         }
      }

      /// <inheritdoc/>
      public IPatternElementStateData StateData
      {
         get
         {
            // Casts the base state. A null state stays null; a state of another type throws
            // InvalidCastException.
            return (IPatternElementStateData)base.StateData;
         }
      }

      /// <inheritdoc/>
      public IVmfPatternElementViewOptionsViewModel VmfRasterViewOptionsBaseViewModel
      {
         get
         {
            // Null until a drawing view model is set.
            return this.PatternElementViewViewModel?.VmfRasterViewOptionsBaseViewModel;
         }
      }

      /// <inheritdoc/>
      public new OpenRasterViewPatternElementParameter OpenViewParameter
      {
         get
         {
            // Hides the base property with the typed parameter. Reading it throws
            // InvalidCastException if the base holds another parameter type.
            return (OpenRasterViewPatternElementParameter)base.OpenViewParameter;
         }

         protected set
         {
            base.OpenViewParameter = value;
         }
      }

      /// <summary>
      /// Holt die PE die im EditMode wäre(bei Anzeige in DocumentWindow dann nur ReadOnly)
      /// </summary>
      public IPatternElementLocalViewModel PatternElementLocalInEditModeViewModel { get; }

      /// <inheritdoc />
      public override void Cleanup()
      {
         // Inner tool windows are cleaned before the base cleanup. The symbols modules are cleaned
         // afterwards and nulled, so a second Cleanup call skips them through the
         // null-conditional.
         this.InnerToolWindowViewModelsInternal.ForEach(x => x.Cleanup());
         this.OnWindowsClosing -= this.OnOnWindowsClosing;
         base.Cleanup();

         this.McJacquardSymbolModulesViewModel?.Cleanup();
         this.McJacquardSymbolModulesViewModel = null;
      }

      /// <inheritdoc />
      public override void OnActivated()
      {
         // Without state data, the ribbon and status are left as they are and only the base
         // activation runs.
         if (this.StateData != null)
         {
            this.MainWindowViewModel.RibbonViewModel.UpdateLabelFormBorderAndFormMarkCommands();
            this.MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
            // Marks the edit-mode element as active in the project status; OnClosed marks it
            // inactive again.
            this.MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementActive(this.PatternElementLocalInEditModeViewModel.PatternElementData);
         }

         base.OnActivated();
      }

      /// <inheritdoc />
      public override void OnClosed()
      {
         // The layout is saved before the element is marked inactive and the base closes the
         // window.
         this.SaveLayout();
         this.MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementInactive(this.PatternElementLocalInEditModeViewModel.PatternElementData);

         base.OnClosed();
      }

      /// <inheritdoc/>
      public override void OnDeactivated()
      {
         // The ribbon is refreshed on deactivation as on activation, but the status is not touched
         // here.
         this.MainWindowViewModel.RibbonViewModel.UpdateLabelFormBorderAndFormMarkCommands();
         this.MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();

         base.OnDeactivated();
      }

      /// <inheritdoc />
      public override void SaveLayout()
      {
         // Raised before the base save, so subscribers can push the current dock layout in through
         // SetLayout first.
         this.requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);

         base.SaveLayout();
      }

      /// <inheritdoc />
      protected override bool CanCloseInstance()
      {
         // A true result lets the window close. A missing state or element allows closing at once,
         // with no dialog and no cleanup.
         var stateData = this.StateData;
         if (stateData == null)
         {
            return true;
         }

         var patternElementData = stateData.PatternElement;
         if (patternElementData == null)
         {
            return true;
         }

         if (false /* other version: patternElementData.MetaData.Source == PatternElementSource.Repository (no such source here) */)
         {// no question in modified repos
            return true;
         }

         // Only a cancel choice sets this to false. Every other path, including an unchanged
         // element, lets the window close.
         bool saveSucceeded = true;
         // McJacquard elements are exported to their file path without asking. In this branch the
         // element is not removed from the edit-mode collection, but it is still cleaned up below.
         if (patternElementData.IsMcJacquard)
         {
            var impExp = DependencyInjectionFactory.GetInstance<IMcJacImportExport>();
            impExp.ExportMcJac(this.StateData, patternElementData.MetaData.FilePath, false);
         }
         else
         {
            // Compares the edit-mode state with the stored one. An unchanged element skips the
            // dialog and is simply removed from edit mode.
            if (patternElementData.PatternProject.PatternElementCollectionInEditMode.CompareStateInEditMode(patternElementData.Key).IsChanged)
            {//state Modified
               var replace = false;
               var copyElement = false;
               var discard = false;
               var cancel = false;
               // Diamond-sourced elements get a four-button dialog that adds a copy option; all
               // others get Yes/No/Cancel.
               if (patternElementData.MetaData.Source == PatternElementSource.Diamond)
               {
                  var msgBoxDiag = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
                  var saveReplace = msgBoxDiag.Show(TranslationManager.Translation[@"MainWindow_PhxMessageBox_WindowPatternElementArgyleSaveCaption"].ToString(), TranslationManager.Translation[@"MainWindow_PhxMessageBox_WindowPatternElementArgyleSaveText"].ToString(), MessageBoxImage.Question,
                     new[]
                     {
                        TranslationManager.Translation[@"MainWindow_PhxMessageBox_Button_Replace"].ToString(),
                        TranslationManager.Translation[@"MainWindow_PhxMessageBox_Button_Throw"].ToString(),
                        TranslationManager.Translation[@"MainWindow_PhxMessageBox_Button_Copy"].ToString(),
                        TranslationManager.Translation[@"CancelDiaButtonIconName"].ToString()
                     });

                  // The dialog returns the text of the clicked button, so it is compared with the
                  // same translated strings. A null or empty result counts as cancel, and any
                  // unknown text throws.
                  if (string.IsNullOrEmpty(saveReplace) || saveReplace == TranslationManager.Translation[@"CancelDiaButtonIconName"].ToString())
                  {
                     cancel = true;
                  }
                  else if (saveReplace == TranslationManager.Translation[@"MainWindow_PhxMessageBox_Button_Replace"].ToString())
                  {
                     replace = true;
                  }
                  else if (saveReplace == TranslationManager.Translation[@"MainWindow_PhxMessageBox_Button_Throw"].ToString())
                  {
                     discard = true;
                  }
                  else if (saveReplace == TranslationManager.Translation[@"MainWindow_PhxMessageBox_Button_Copy"].ToString())
                  {
                     copyElement = true;
                  }
                  else
                  {
                     throw new NotImplementedException();
                  }
               }
               else
               {
                  // The caption appends the element name, for example "<caption> - Name".
                  var description = this.Translation[@"MainWindowPatternView_MessageBoxDescription_ApplyChangesInPatternElement"].ToString();
                  var caption = this.Translation[@"MainWindowPatternView_MessageBoxCaption_ChangesInPatternElement"] + @" - " + patternElementData.MetaData.Name;
                  // Yes or OK means replace, No or None means discard, and Cancel keeps the window
                  // open. Any other result throws ArgumentOutOfRangeException.
                  switch (PhxMessageBox.Show(description, caption, MessageBoxButton.YesNoCancel))
                  {
                     case MessageBoxResult.OK:
                     case MessageBoxResult.Yes:
                        replace = true;
                        break;
                     case MessageBoxResult.None:
                     case MessageBoxResult.No:
                        discard = true;
                        break;
                     case MessageBoxResult.Cancel:
                        cancel = true;
                        break;
                     default:
                        throw new ArgumentOutOfRangeException();
                  }
               }

               if (replace)
               {
                  var paternCollection = patternElementData.Collection;
                  // Makes the element's collection the active data contract before the transaction
                  // unit opens around the replacement.
                  DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = paternCollection;
                  using (var transactionUnit = new TransactionUnit((TransactionId)60148))
                  {
                     // Firmware elements get a new identity before they replace the stored
                     // element.
                     if (patternElementData.MetaData.IsFirmware)// change Firmware math
                     {
                        patternElementData.ChangeIdentity(true); // ggf. wird das nur noch bei "replace" gemacht
                     }

                     paternCollection.ReplacePatternElement(patternElementData, false);

                     // The element is re-read by key after replacement. The check, the knitting
                     // range update and the Diamond cleanup run only if it is found.
                     var patternElementDataToCheck = paternCollection.GetPatternElement(patternElementData.Key);
                     if (patternElementDataToCheck != null)
                     {
                        var checkApp = DependencyInjectionFactory.GetInstance<IPECheck>();
                        checkApp.PatternElement = patternElementDataToCheck;
                        checkApp.Check(true);

                        // With shapes present, every knitting range row whose fill key equals this
                        // element's key is updated. Rows pointing at other elements are left
                        // alone.
                        if (paternCollection.PatternProject.ShapeCollection != null)
                        {
                           var measuring = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                           foreach (var tableItemViewModel in this.MainWindowViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items)
                           {
                              if (tableItemViewModel.FillPatternElementKeyOrId.Equals(new UnionKeyOrId(patternElementData.Key)))
                              {
                                 measuring.KnittingRangeBusiness.UpdateKnittingRange(tableItemViewModel, TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId /* other version: FillPatternElementKey | FillPatternElementIdentifier */);
                              }
                           }
                        }

                        // Diamond data is stripped from the stored element after the replacement.
                        if (patternElementDataToCheck.MetaData.Source == PatternElementSource.Diamond)
                        {
                           patternElementDataToCheck.RemoveDiamondData();
                        }
                     }
                  }

                  // Once the changes are committed, the drawing view's recorded transaction tasks
                  // are removed.
                  if (this.DrawingViewViewModelBase != null)
                  {
                     TransactionManagerInstance.RemoveTaskOfGroup(this.DrawingViewViewModelBase.TransactionGroupId);
                  }
               }
               else if (copyElement)
               {
                  var paternCollection = patternElementData.Collection;
                  DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = paternCollection;
                  // The edit-mode entry is removed first. The clone then gets an empty key, a name
                  // with the translated copy suffix and a new identity, so it does not collide
                  // with the original.
                  patternElementData.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(patternElementData.Key);

                  var copy = patternElementData.PhxClone();
                  copy.Key = Key16.Empty;
                  copy.MetaData.Name += TranslationManager.Translation[@"MainWindow_KeCopy"].ToString();
                  copy.ChangeIdentity(true);

                  if (copy.MetaData.Source == PatternElementSource.Diamond)
                  {
                     copy.RemoveDiamondData();
                  }

                  using (var transactionUnit = new TransactionUnit((TransactionId)60147))
                  {
                     // The clone is localized into the collection inside its own transaction unit.
                     // The check runs only if a local element comes back.
                     DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(copy, paternCollection, out var localPatternElement, true);
                     if (localPatternElement != null)
                     {
                        var checkApp = DependencyInjectionFactory.GetInstance<IPECheck>();
                        checkApp.PatternElement = localPatternElement;
                        checkApp.Check(true);
                     }
                  }

                  if (this.DrawingViewViewModelBase != null)
                  {
                     TransactionManagerInstance.RemoveTaskOfGroup(this.DrawingViewViewModelBase.TransactionGroupId);
                  }
               }
               else if (discard)
               {
                  // Discard does extra work only for Design projects. There it drops jacquard
                  // table entries whose first color sequence consists only of user-added colors,
                  // judged against the other states of the project.
                  var create = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                  var patternProject = patternElementData.PatternProject;
                  if (patternProject.ProjectKind == PatternProjectKind.Design
                      || false /* other version: patternProject.ProjectKind == PatternProjectKind.DesignSelectionSet (no such project kind here) */)
                  {
                     // A set, so a state reached through several paths is counted once.
                     var statesToCheck = new HashSet<IStateDataBase>();

                     // Collects the design state of every single pattern in every order, then the
                     // state of every pattern element.
                     patternProject.PatternCollection.Orders.SelectMany(d => d.SinglePatterns.Select(_2 => _2.DesignState)).ForEach(d => statesToCheck.Add(d));
                     patternProject.PatternElementCollection.PatternElements.Select(d => d.StateData).ForEach(d => statesToCheck.Add(d));
                     DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetAllViews().OfType<IDocumentWindowStateDataViewModelBase>().Where(d => false /* other version: d.StateData?.StateKind == StateKind.FabricStateData (no such state kind here) */).ForEach(d => statesToCheck.Add(d.StateData));

                     // den aktiven Zustand aus den zu prüfenden Zuständen herausnehmen
                     if (statesToCheck.Contains(stateData))
                     {
                        statesToCheck.Remove(stateData);
                     }

                     // Entries are collected first and removed in a second loop, so the table is
                     // not changed while it is being enumerated.
                     var colorsToRemove = new List<ITableItemRefJacquard>();
                     foreach (var jacquard in patternProject.TableJacquard)
                     {
                        // Recomputes the user-added flags of each jacquard's colors against the
                        // remaining states, leaving out the state being discarded.
                        create.UpdateUserAddedInfoOfJacquardColors(jacquard, statesToCheck.ToArray()); // get the Info if a jacquar is colored by the user

                        // For example, three colors all added by the user mark the entry for
                        // removal, while one color not added by the user keeps it. All is true for
                        // an empty sequence, so an entry with no colors is also removed.
                        if (jacquard.ColorSequence1Items.All(d => d.IsColorAddedByUser))
                        {
                           colorsToRemove.Add(jacquard);
                        }
                     }

                     foreach (var index in colorsToRemove)
                     {
                        patternProject.TableJacquard.Remove(index.Key);
                     }
                  }
               }
               else if (cancel)
               {
                  // The window stays open and the element stays in edit mode.
                  saveSucceeded = false;
               }
            }

            // Leaving edit mode follows every non-cancel outcome for non-McJacquard elements,
            // including unchanged ones.
            if (saveSucceeded)
            {
               patternElementData.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(patternElementData.Key);
            }
         }

         // Cleanup runs only when the window may close; on cancel the element stays in edit mode.
         if (saveSucceeded)
         {
            patternElementData.Cleanup();
         }

         return saveSucceeded;
      }

      internal override void SetActiveAndCreateContent()
      {
         // The drawing view is built only once per activation. With no state data, nothing is
         // built and CanClose stays as it was.
         if (!this.IsViewInitialized)
         {
            if (this.StateData == null)
            {
               return;
            }

            if (this.StateData.IsStateKw)
            {
               // If the edit-mode view model were null, a null state view model is passed on.
               this.PatternElementViewViewModel = new PatternElementKwViewViewModel(this.PatternElementLocalInEditModeViewModel?.StateViewModel, this.viewOptionBackup);
            }
            else
            {
               this.PatternElementViewViewModel = new PatternElementViewViewModel(this.PatternElementLocalInEditModeViewModel?.StateViewModel, this.viewOptionBackup);
            }

            // Closing is allowed only while the view content exists; SetInactiveAndCleanContent
            // resets both flags.
            this.IsViewInitialized = true;
            this.CanClose = true;
         }
      }

      internal override void SetInactiveAndCleanContent()
      {
         if (this.IsViewInitialized)
         {
            // The layout is saved while the view still exists, before the drawing view is cleaned.
            this.SaveLayout();
            this.IsViewInitialized = false;
            this.CanClose = false;

            this.PatternElementViewViewModel?.Cleanup();

            this.CloseFormToolWindows();
         }
      }

      private void CloseFormToolWindows()
      {
         // Stand-alone elements keep their form tool windows. For the others, the first border
         // color window and the first form marks window whose selected element has this element's
         // Id are cleaned and removed from the list.
         if (!this.OpenViewParameter.StateData.PatternElement.IsStandAlone)
         {
            var toRemove = this.InnerToolWindowViewModelsInternal.OfType<ToolWindowFormBorderColorViewModel>()
               .FirstOrDefault(itm => itm.ToolWindowContentViewModel.SelectedPatternElementLocalViewModel?.PatternElementData.Id == this.PatternElementLocalInEditModeViewModel.PatternElementData.Id);
            if (toRemove != null)
            {
               toRemove.Cleanup();
               this.InnerToolWindowViewModelsInternal.Remove(toRemove);
            }

            var toRemove2 = this.InnerToolWindowViewModelsInternal.OfType<ToolWindowFormMarksViewModel>()
               .FirstOrDefault(itm => itm.ToolWindowContentViewModel.SelectedPatternElementLocalViewModel?.PatternElementData.Id == this.PatternElementLocalInEditModeViewModel.PatternElementData.Id);
            if (toRemove2 != null)
            {
               toRemove2.Cleanup();
               this.InnerToolWindowViewModelsInternal.Remove(toRemove2);
            }
         }
      }

      /// <summary>
      /// Builds the configs for the two form tool windows. UniqueId is new on each call, while
      /// SerializationId comes from the tool windows and stays stable. With initial = false every
      /// tool window starts closed.
      /// </summary>
      private List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> GetToolWindowLayoutConfig(bool initial)
      {
         var toolWindowLayoutConfig = new List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig>();

         // Filled by object initializer. The form marks entry below passes the same values through
         // the constructor.
         toolWindowLayoutConfig.Add(new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig
         {
            UniqueId = Guid.NewGuid(),
            SerializationId = ToolWindowFormBorderColorViewModel.SerializationId,
            DefaultDockSide = ToolWindowFormBorderColorViewModel.DefaultDockSide,
            IsOpenInitially = this.InterProcessData.GetOpenTableFormBorderColorInitially(),
            OpenFloating = ToolWindowFormBorderColorViewModel.OpenFloating,
            FloatingSize = ToolWindowFormBorderColorViewModel.InitialFloatingSize,
            FloatingPoint = ToolWindowFormBorderColorViewModel.InitialFloatingPoint
         });

         var toolWindowLayoutConfigFormMarks = new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig(Guid.NewGuid(), ToolWindowFormMarksViewModel.SerializationId,
            ToolWindowFormMarksViewModel.DefaultDockSide, this.InterProcessData.GetOpenTableFormMarksInitially(),
            ToolWindowFormMarksViewModel.OpenFloating, ToolWindowFormMarksViewModel.InitialFloatingSize,
            ToolWindowFormMarksViewModel.InitialFloatingPoint);

         toolWindowLayoutConfig.Add(toolWindowLayoutConfigFormMarks);

         if (!initial)
         {
            toolWindowLayoutConfig.ForEach(itm => itm.IsOpenInitially = false);
         }

         return toolWindowLayoutConfig;
      }

      private void InitToolWindowFormBorder()
      {
         // Derives a stable tool window id from the element Id text by replacing its last four
         // characters with "0001". For example, "00000000-0000-0000-0000-00000000abcd" becomes
         // "00000000-0000-0000-0000-000000000001". new Guid throws if the resulting text does not
         // parse.
         var uniqueToolWindow = this.PatternElementLocalInEditModeViewModel.PatternElementData.Id.ToString();
         uniqueToolWindow = uniqueToolWindow.Substring(0, uniqueToolWindow.Length - 4);
         uniqueToolWindow += "0001";

         var key = new Guid(uniqueToolWindow);
         var formBorderToolWindow = new ToolWindowFormBorderColorViewModel(
            this.MainWindowViewModel,
            () => new TableFormBorderColorControlViewModel(this.PatternElementLocalInEditModeViewModel.TableFormBorderColorViewModel, null, this.PatternElementLocalInEditModeViewModel))
         {
            Icon16 = "FormBorderColors16",
            DataContract = this.PatternElementLocalInEditModeViewModel.TableFormBorderColorViewModel.DataTable,
            SerializationId = key
         };

         this.ToolWindowFormBorderColorViewModel = formBorderToolWindow;

         // Registering the window in the inner list puts it under ResetIsOpen, Cleanup and
         // CloseFormToolWindows.
         this.InnerToolWindowViewModelsInternal.Add(this.ToolWindowFormBorderColorViewModel);
      }

      private void InitToolWindowFormMarks()
      {
         var uniqueToolWindow = this.PatternElementLocalInEditModeViewModel.PatternElementData.Id.ToString();
         uniqueToolWindow = uniqueToolWindow.Substring(0, uniqueToolWindow.Length - 4);
         // Same derivation as the border window, but ending in "0002", so the two windows of one
         // element get different ids that repeat across sessions.
         uniqueToolWindow += "0002";

         var key = new Guid(uniqueToolWindow);
         var formMarksToolWindow = new ToolWindowFormMarksViewModel(
            this.MainWindowViewModel,
            () => new TableFormMarksControlViewModel(this.PatternElementLocalInEditModeViewModel.TableFormMarksViewModel, null, this.PatternElementLocalInEditModeViewModel))
         {
            Icon16 = "ShapeMarkings16",
            DataContract = this.PatternElementLocalInEditModeViewModel.TableFormMarksViewModel.DataTable,
            SerializationId = key
         };

         this.ToolWindowFormMarksViewModel = formMarksToolWindow;

         this.InnerToolWindowViewModelsInternal.Add(this.ToolWindowFormMarksViewModel);
      }

      private void OnOnWindowsClosing(object sender, EventArgs e)
      {
         // Records the last active and container layouts, then persists the symbols flag that the
         // next constructor reads back.
         this.DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
         this.DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
         this.InterProcessData.SetPeViewSymbolsControlExpanded(this.IsPatternElementSymbolsControlExpanded);
      }
   }
}
