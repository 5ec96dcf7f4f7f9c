/*
 * Turns a selected knitting action view model into drawing attributes kept in the global status's
 * DrawingAttributes map, keyed by DrawingAttributeKind. SetKnittingActionToGlobalStatus unwraps
 * repository links and hands the action to the color-arrangement, module-arrangement, module,
 * pattern-element or needle-action setter by type. Where possible, repository items are matched to
 * the open pattern project by Id, and modules picked from the repository get a freshly resolved
 * region host instead of the project's own. Holding Ctrl changes how new attributes combine with
 * stored ones: form attributes and system modifications are added additively, and needle actions
 * are derived from the existing entries. Each method resolves the global status from
 * DependencyInjectionFactory itself rather than receiving it.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Enums;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Helpers;

public static partial class GlobalStatusHelper
{
   /// <summary>
   /// Stores a color arrangement as the CA drawing attribute; repository view models get a
   /// drawing-attribute wrapper around the arrangement data, while every other view model gets a
   /// control-data reader keyed by the arrangement's key.
   /// </summary>
   public static void SetColorArrangementToGlobalStatus(IColorArrangementViewModelBase colorArrangementViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel)
   {

      // Resolved on every call, so the method needs no global status from its caller.
      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      if (colorArrangementViewModelBase is IColorArrangementRepositoryViewModel colorArrangementRepositoryViewModel)
      {
         // The match below compares against the repository view model's Id, not the data's own Id,
         // and falls back to the repository data when the project has no arrangement with that Id.
         if (colorArrangementViewModelBase.ColorArrangementData is { } colorArrangementData)
         {
            // Find mather from patternProjectData itself, to get the current data for color display
            var colorArrangementFromPatternProjectData = patternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection.ColorArrangements
               .FirstOrDefault(a => a.Id == (colorArrangementRepositoryViewModel).Id);

            // Check if the data is local repository data.
            colorArrangementFromPatternProjectData ??= colorArrangementData;
            if (colorArrangementFromPatternProjectData is { } colorArrangementDataFromPatternProject)
            {
               {
                  // A new drawing-attribute instance is resolved for each selection and holds the
                  // chosen arrangement data, either the project copy or the repository copy.
                  IDrawingAttribute.IDrawingAttributeColorArrangeElement drawingAttributeColorArrangeElement = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeColorArrangeElement>();
                  drawingAttributeColorArrangeElement.ColorArrangeElement = colorArrangementDataFromPatternProject;
                  globalStatus.DrawingAttributes.Add(DrawingAttributeKind.CA, drawingAttributeColorArrangeElement);
               }
            }
         }
      }
      else
      {
         // Only arrangement data whose metadata version is 1 or higher is stored; for anything
         // older the whole DrawingAttributes map is cleared, not just the CA entry.
         if (colorArrangementViewModelBase.ColorArrangementData.MetaData.ValidOfVersion >= 1)
         {
            IControlDataCARw controlDataCARw = DependencyInjectionFactory.GetInstance<IControlDataCARw>();
            // The reader is bound by key only; the arrangement data object itself is not handed
            // over.
            controlDataCARw.SetKey(colorArrangementViewModelBase.ColorArrangementData.Key);
            globalStatus.DrawingAttributes.Add(DrawingAttributeKind.CA, controlDataCARw);
         }
         else
         {
            // Clearing here also drops any needle-action, module or color attributes set earlier.
            globalStatus.DrawingAttributes.Clear();
         }
      }

   }

   /// <summary>
   /// Works like the color-arrangement setter but stores under MA; for non-repository data below
   /// version 1 nothing is stored and nothing is cleared.
   /// </summary>
   public static void SetModuleArrangementToGlobalStatus(IModuleArrangementViewModelBase moduleArrangementViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel)
   {
      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      if (moduleArrangementViewModelBase is IModuleArrangementRepositoryViewModel moduleArrangementRepositoryViewModel)
      {
         // Unlike the color setter, the Id used for matching comes from the same repository view
         // model that supplies the fallback data.
         if (moduleArrangementRepositoryViewModel.ModuleArrangementData is { } moduleArrangementData)
         {
            // Find mather from patternProjectData itself, to get the current data for color display
            var moduleArrangementFromPatternProjectData = patternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection.ModuleArrangements
               .FirstOrDefault(a => a.Id == moduleArrangementRepositoryViewModel.Id);

            // Check if the data is local repository data.
            moduleArrangementFromPatternProjectData ??= moduleArrangementRepositoryViewModel.ModuleArrangementData;
            if (moduleArrangementFromPatternProjectData is { } moduleArrangementDataFromPatternProject)
            {
               {
                  IDrawingAttribute.IDrawingAttributeModuleArrangementElement drawingAttributeModuleArrangementElement = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeModuleArrangementElement>();
                  drawingAttributeModuleArrangementElement.ModuleArrangeElement = moduleArrangementDataFromPatternProject;
                  globalStatus.DrawingAttributes.Add(DrawingAttributeKind.MA, drawingAttributeModuleArrangementElement);
               }
            }
         }
      }
      else
      {
         if (moduleArrangementViewModelBase.ModuleArrangementData.MetaData.ValidOfVersion >= 1)
         {
            IControlDataMaRw controlDataMaRw = DependencyInjectionFactory.GetInstance<IControlDataMaRw>();
            // The key comes from the view model's KeyOrId, not from the arrangement data.
            controlDataMaRw.SetKey(moduleArrangementViewModelBase.KeyOrId.Key);
            globalStatus.DrawingAttributes.Add(DrawingAttributeKind.MA, controlDataMaRw);
         }
      }
   }

   /// <summary>
   /// Chooses the repetition variant when the element's metadata marks it as a repetition, then
   /// stores it under PatternElement.
   /// </summary>
   public static void SetPatternElementToGlobalStatus(IPatternElementViewModelBase patternElementViewModelBase)
   {
      IDrawingAttribute.IDrawingAttributePatternElement drawingAttributePatternElement;
      if (patternElementViewModelBase.PatternElementData.MetaData.IsRepetition)
      {
         drawingAttributePatternElement = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributePatternElementRepetition>();
      }
      else
      {
         drawingAttributePatternElement = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributePatternElement>();
      }
      // The source data is assigned before the transformed copy is reset, so the attribute never
      // keeps a transformation computed for an earlier element.
      drawingAttributePatternElement.SourcePatternElementData = patternElementViewModelBase.PatternElementData;
      drawingAttributePatternElement.PatternElementDataWithTransformation = null; // Remove cached data from element
      DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.Add(DrawingAttributeKind.PatternElement, drawingAttributePatternElement);
   }

   /// <summary>
   /// A repository link is replaced by the action it points to before dispatch, so links and direct
   /// actions are handled the same way.
   /// </summary>
   public static void SetKnittingActionToGlobalStatus(IKnittingActionViewModelBase knittingActionViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel)
   {
      if (knittingActionViewModelBase is IKnittingActionRepositoryLinkViewModel knittingActionRepositoryLinkViewModel)
      {
         knittingActionViewModelBase = knittingActionRepositoryLinkViewModel.RealAction;
      }

      // The type checks run in this order and the first match returns; a view model implementing
      // several of these interfaces is handled only by the earliest one, and an action matching
      // none leaves the global status unchanged.
      if (knittingActionViewModelBase is IColorArrangementViewModelBase colorArrangementViewModelBase)
      {
         SetColorArrangementToGlobalStatus(colorArrangementViewModelBase, patternProjectDataViewModel);
         return;
      }
      if (knittingActionViewModelBase is IModuleArrangementViewModelBase moduleArrangementViewModelBase)
      {
         SetModuleArrangementToGlobalStatus(moduleArrangementViewModelBase, patternProjectDataViewModel);
         return;
      }
      if (knittingActionViewModelBase is IModuleViewModelBase moduleViewModelBase)
      {
         SetKnittingElementToGlobalStatus(moduleViewModelBase);
         return;
      }
      if (knittingActionViewModelBase is IPatternElementViewModelBase patternElementViewModelBase)
      {
         SetPatternElementToGlobalStatus(patternElementViewModelBase);
         return;
      }
      if (knittingActionViewModelBase is INeedleActionRepositoryViewModel needleActionRepositoryViewModel)
      {
         // Front and rear needle actions of the repository item are bundled into one
         // NeedleActionIds value for the needle-action path.
         SetNeedleActionToGlobalStatus(new NeedleActionIds(needleActionRepositoryViewModel.FrontNeedleAction, needleActionRepositoryViewModel.RearNeedleAction));
         return;
      }
   }


   /// <summary>
   /// Computes the new needle-action and system-modification attributes from the current Ctrl state
   /// and the stored entries, then writes them back; a null result removes that kind from the map.
   /// </summary>
   public static void SetNeedleActionToGlobalStatus(NeedleActionIds needleActionIds)
   {
      // The map is read once and reused for every add and remove below.
      var globalStatus     = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      var drawingAttributes= globalStatus.DrawingAttributes;

      // 1) Zustände aus Tasten und Eingaben holen
      bool ctrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
      bool isTransparent = false /* other version: needleActionIds.Front == NeedleActionId.Transparent && needleActionIds.Rear == NeedleActionId.Transparent (no Transparent needle action here) */;

      // 2) Neue Aktion und evtl. Sysmod berechnen
      var (needleActionsAction, systemModificationNeedleDataAction)
          = AdjustNeedleActionAndSystemModification(needleActionIds, ctrlDown, isTransparent);

      // 3) In das DrawingAttribut schreiben
      if (needleActionsAction is not null)
         drawingAttributes.Add(DrawingAttributeKind.NeedleActions, needleActionsAction);
      else
         drawingAttributes.Remove(DrawingAttributeKind.NeedleActions);

      // The system modification is added additively, whereas needle actions above replace the
      // stored entry through Add.
      if (systemModificationNeedleDataAction is not null)
         drawingAttributes.AddAdditive(DrawingAttributeKind.SystemModification, systemModificationNeedleDataAction);
      else
         drawingAttributes.Remove(DrawingAttributeKind.SystemModification);

      // 4) Wenn conditional aktiv, muss die aktuelle Farbe noch gesetzt werden
      if (false /* other version: needleActionIds.Front == NeedleActionId.Conditional
       || needleActionIds.Rear  == NeedleActionId.Conditional (no Conditional needle action here) */)
      {
         if (!drawingAttributes.ContainsKey(DrawingAttributeKind.Color))
         {
            var currentColor = globalStatus.PatternProjectDataViewModel.TableColorViewModel.DeleteColorItemViewModel.DataItem;
            drawingAttributes.AddAdditive(DrawingAttributeKind.Color, currentColor);
         }
      }
   }

   private static IDrawingAttribute.IDrawingAttributeNeedleActions GetGsNeedleActionsDrawingAttribute(NeedleActionIds needleActionIds)
   {
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
         if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeNeedleActions>(DrawingAttributeKind.NeedleActions, out var drawingAttributeNeedleActions))
         {
            bool deleteTrigger = false /* other version: needleActionIds.Front == NeedleActionId.Transparent && needleActionIds.Rear == NeedleActionId.Transparent (no Transparent needle action here) */;
            drawingAttributeNeedleActions.DoDelete = deleteTrigger;
            return drawingAttributeNeedleActions;
         }
      }

      var drawingAttributeNeedleActions1 = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeNeedleActions>(needleActionIds);
      drawingAttributeNeedleActions1.DoDelete = false /* other version: needleActionIds.Front == NeedleActionId.Transparent && needleActionIds.Rear == NeedleActionId.Transparent (no Transparent needle action here) */;
      return drawingAttributeNeedleActions1;
   }

   private static IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData GetGsSystemModificationNeedleDataDrawingAttribute()
   {
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
         if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData>(DrawingAttributeKind.SystemModification, out var drawingAttributeSystemModificationNeedleData))
         {
            return drawingAttributeSystemModificationNeedleData;
         }
      }

      var drawingAttributeSystemModificationNeedleData1 = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData>();
      return drawingAttributeSystemModificationNeedleData1;
   }

   /// <summary>
   /// Stores a module as a form, jacquard or plain knitting-element drawing attribute, depending on
   /// the module type, and only when its metadata version is 1 or higher.
   /// </summary>
   public static void SetKnittingElementToGlobalStatus(IModuleViewModelBase moduleViewModelBase)
   {
      // Decided from the view model as passed in, before it may be swapped for the project's local
      // view model below, so a repository module still counts as a clone.
      bool doClone = moduleViewModelBase is IModuleRepositoryViewModel;
      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      IModuleRegionHost? moduleRegionHost = moduleViewModelBase.ModuleRegionHost;
      if (moduleRegionHost != null)
      {
         // When the project already has a region host with the same Id, that host and the
         // project's local module view model take the place of the caller's, so the attribute
         // refers to project data.
         IModuleRegionHost? moduleRegionHostFound = globalStatus.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection.ModuleRegionHosts.FirstOrDefault(a => a.Id == moduleRegionHost.Id);
         if (moduleRegionHostFound != null)
         {
            moduleRegionHost = moduleRegionHostFound;
            moduleViewModelBase = globalStatus.PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(moduleRegionHostFound.Module);
         }
      }

      if (moduleViewModelBase.ModuleData.MetaData.ValidOfVersion >= 1)
      {
         // Form modules, jacquard elements and every other type take separate paths; the outer
         // switch reads ModuleData.ModuleType.
         switch (moduleViewModelBase.ModuleData.ModuleType)
         {

            // case ModuleTypes.WideningRepetition: (other version)
            // case ModuleTypes.NarrowingRepetition: (other version)
            case ModuleTypes.WideningFormModule:
            case ModuleTypes.NarrowingFormModule:
            // case ModuleTypes.NarrowingWideningSingle: (other version)
            // case ModuleTypes.WideningNarrowingSingle: (other version)
               bool isShiftPressed = false;
               // A fresh form attribute is resolved first; with Ctrl down it is swapped for the
               // stored ShapeAttribute entry so the existing attribute is edited in place.
               IDrawingAttribute.IDrawingAttributeFormNeedleData drawingAttributeFormNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeFormNeedleData>();
               object drawingAttributeOldObject;
               if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
               {
                  isShiftPressed = true;
                  if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out drawingAttributeOldObject))
                  {
                     // If the stored entry is not a form needle attribute, the as-cast yields null
                     // and the whole form block below is skipped, leaving the map unchanged.
                     drawingAttributeFormNeedleData = drawingAttributeOldObject as IDrawingAttribute.IDrawingAttributeFormNeedleData;
                  }
               }
               if (drawingAttributeFormNeedleData != null)
               {
                  if (doClone)
                  {
                     // A repository module gets a newly resolved region host, so the project's
                     // host is not reassigned to a repository module.
                     drawingAttributeFormNeedleData.ModuleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                  }
                  else
                  {
                     drawingAttributeFormNeedleData.ModuleRegionHost = moduleRegionHost;
                  }
                  drawingAttributeFormNeedleData.ModuleRegionHost.Module = moduleViewModelBase.ModuleData;
                  // The active region must be settled before the flag corrections, which read the
                  // possible looks and widths from the active regionized module view model.
                  drawingAttributeFormNeedleData.ModuleRegionHost.CheckAndSetActiveRegion();
                  if (!doClone)
                  {
                     // For project modules the module's active form flags are OR-ed into the
                     // attribute's current flags, so flags already set on a reused attribute are
                     // kept.
                     drawingAttributeFormNeedleData.CheckAndSetShapeFlags(drawingAttributeFormNeedleData.ModuleRegionHost.Module.MetaData.ActiveFormFlags | drawingAttributeFormNeedleData.FormFlags);
                  }
                  // FormFlags correction: Make sure they are in valid range.
                  FormFlags formFlags = drawingAttributeFormNeedleData.FormFlags;
                  // This inner switch reads the view model's ModuleType, and each case checks the
                  // encoded flags against what the active region allows.
                  switch (moduleViewModelBase.ModuleType)
                  {
                     case ModuleTypes.NarrowingFormModule:
                     // case ModuleTypes.NarrowingWideningSingle: (other version)
                        IList<ShapeNarrowingLook> shapeNarrowingLooks = moduleViewModelBase.ActiveRegionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeNarrowingLook;
                        // An unsupported narrowing look is replaced by the first allowed one; with
                        // an empty list FirstOrDefault returns the type's default value.
                        if (!shapeNarrowingLooks.Contains(FormFlagsEncoder.GetNarrowingLook(formFlags)))
                        {
                           ShapeNarrowingLook narrowingLook = shapeNarrowingLooks.FirstOrDefault();
                           formFlags = FormFlagsEncoder.SetNarrowingLook(formFlags, narrowingLook);
                        }
                        IList<ShapeOverlapWidthNarrowing> shapeOverlapWidthNarrowings = moduleViewModelBase.ActiveRegionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowing;

                        if (shapeOverlapWidthNarrowings.Contains(FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags)))
                        {
                           // A valid overlap width leaves the switch early, so only invalid widths
                           // are rewritten to the first allowed one.
                           break;
                        }
                        ShapeOverlapWidthNarrowing shapeOverlapWidthNarrowing = shapeOverlapWidthNarrowings.FirstOrDefault();
                        formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(formFlags, shapeOverlapWidthNarrowing);
                        break;
                     case ModuleTypes.WideningFormModule:
                     // case ModuleTypes.WideningNarrowingSingle: (other version)
                        IList<ShapeOverlapWidthWidening> shapeOverlapWidthWideings = moduleViewModelBase.ActiveRegionizedModuleViewModel.ModuleWideningInfoViewModel.PossibleShapeOverlapWidthWidening;
                        // Widening modules have only their overlap width checked; narrowing-look
                        // bits are left as they are.
                        if (!shapeOverlapWidthWideings.Contains(FormFlagsEncoder.GetWideningOverlapWidth(formFlags)))
                        {
                           ShapeOverlapWidthWidening wideningOverlapWidth = shapeOverlapWidthWideings.FirstOrDefault();
                           formFlags = FormFlagsEncoder.SetWideningOverlapWidth(formFlags, wideningOverlapWidth);
                        }
                        break;
                  }

                  // The flags are applied again only when a correction changed them, avoiding a
                  // second CheckAndSetShapeFlags call with the same value.
                  if (formFlags != drawingAttributeFormNeedleData.FormFlags)
                  {
                     drawingAttributeFormNeedleData.CheckAndSetShapeFlags(formFlags);
                  }

                  globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out drawingAttributeOldObject);
                  // With Ctrl down the form attribute is combined additively with the stored shape
                  // attribute; otherwise it replaces it.
                  if (isShiftPressed)
                  {
                     globalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
                  }
                  else
                  {
                     globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
                  }
               }
               break;
            case ModuleTypes.JacquardElement:
               // A new jacquard attribute is resolved each time and never reuses the stored
               // Jacquard entry.
               IDrawingAttribute.IDrawingAttributeJacquard drawingAttributeJacquard = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeJacquard>();
               if (doClone)
               {
                  drawingAttributeJacquard.ModuleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
               }
               else
               {
                  drawingAttributeJacquard.ModuleRegionHost = moduleRegionHost;
               }
               drawingAttributeJacquard.ModuleRegionHost.Module = moduleViewModelBase.ModuleData;
               IList<JacquardPictureSide> pictureSides = moduleViewModelBase.ActiveRegionizedModuleViewModel.ModuleJacquardInfoViewModel.PossiblePictureSides;

               // The first picture side the active region allows is chosen; an empty list gives
               // the type's default value.
               drawingAttributeJacquard.PictureSide = pictureSides.FirstOrDefault();
               globalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, drawingAttributeJacquard);
               break;
            default:
               IDrawingAttribute.IDrawingAttributeKnittingElement drawingAttributeKnittingElement;
               // Repetition modules get the repetition variant of the knitting-element attribute.
               if (moduleViewModelBase.ModuleData.MetaData.IsRepetition)
               {
                  drawingAttributeKnittingElement = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeKnittingElementRepetition>();
               }
               else
               {
                  drawingAttributeKnittingElement = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeKnittingElement>();
               }

               // Prefering clone of module.
               if (doClone)
               {
                  // Only the clone path sets the module on the host here; the project host was
                  // already bound to its module when it was found.
                  IModuleRegionHost moduleRegionHostForDrawingAttribute = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                  moduleRegionHostForDrawingAttribute.Module = moduleViewModelBase.ModuleData;
                  drawingAttributeKnittingElement.ModuleRegionHost = moduleRegionHostForDrawingAttribute;
               }
               else
               {
                  drawingAttributeKnittingElement.ModuleRegionHost = moduleRegionHost;
               }

               // When no region is active, the first non-null regionized view model's kind becomes
               // active, so later readers of the active region see a value.
               if (moduleViewModelBase.ActiveRegionizedModuleViewModel == null)
               {
                  var activeRegionViewModel = moduleViewModelBase.RegionizedModuleViewModels.FirstOrDefault(a => a != null);
                  if (activeRegionViewModel != null)
                  {
                     moduleViewModelBase.ActiveRegionKind = activeRegionViewModel.RegionKind;
                  }
               }


               globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out drawingAttributeOldObject);
               // The attribute is stored only when it differs from the current KnittingElement
               // entry, so choosing an equal element leaves the stored instance untouched.
               if (!drawingAttributeKnittingElement.Equals(drawingAttributeOldObject))
               {
                  globalStatus.DrawingAttributes.Add(DrawingAttributeKind.KnittingElement, drawingAttributeKnittingElement);
               }
               break;
         }
      }
   }


   /// <summary>
   /// Builds the needle-action and system-modification attributes from fresh instances and the two
   /// stored entries; a null in the returned pair tells the caller to remove that kind. Without
   /// Ctrl the new ids replace the stored ones, and with Ctrl the stored entries are carried over
   /// or reshaped.
   /// </summary>
   private static (IDrawingAttribute.IDrawingAttributeNeedleActions Actions, IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData Mod) AdjustNeedleActionAndSystemModification(NeedleActionIds needleActionIds, bool isCtrlPressed, bool isDeletePressed)
   {
      var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      var needleActions = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeNeedleActions>();
      var systemModificationNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData>();
      // Both stored entries are read up front; every branch below compares them with null to pick
      // its case.
      globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out IDrawingAttribute.IDrawingAttributeNeedleActions drawingAttributeNeedleActionsExisting);
      globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.SystemModification, out IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData drawingAttributeSystemModificationNeedleDataExisting);

      // True when either stored entry is already a delete marker, and the branches below keep or
      // flip that mode from it.
      bool doDeleteDefault = (drawingAttributeNeedleActionsExisting is {DoDelete: true})
                             || (drawingAttributeSystemModificationNeedleDataExisting is {DoDelete: true});

      // Without Ctrl the new needle-action ids are always written to the fresh instance first, and
      // the delete flag follows isDeletePressed.
      if (!isCtrlPressed)
      {
         needleActions.DoDelete = isDeletePressed;
         needleActions.SetNeedleActionIds(needleActionIds);
         if (isDeletePressed)
         {
            // Pressing delete again while a delete marker is stored returns two nulls, so the
            // caller removes both entries.
            if (doDeleteDefault)
            {
               needleActions = null;
               systemModificationNeedleData = null;
            }
            else
            {
               systemModificationNeedleData.DoDelete = true;
            }
         }
         else
         {
            // Either branch ends with systemModificationNeedleData null, so without Ctrl and
            // delete the caller removes the SystemModification entry.
            if (drawingAttributeSystemModificationNeedleDataExisting is not null)
            {
               systemModificationNeedleData = drawingAttributeSystemModificationNeedleDataExisting;
               systemModificationNeedleData = null;
            }
            else
            {
               systemModificationNeedleData = null;
               systemModificationNeedleData = drawingAttributeSystemModificationNeedleDataExisting;
            }

            // Choosing the same ids as the stored needle actions returns null, so the caller
            // removes the NeedleActions entry and the selection is toggled off.
            if (drawingAttributeNeedleActionsExisting?.NeedleActionIds == needleActionIds)
            {
               needleActions.DoDelete = drawingAttributeNeedleActionsExisting?.DoDelete ?? default;
               needleActions = null;
            }
         }
      }
      else if (false /* other version: drawingAttributeNeedleActionsExisting is {NeedleActionFront: NeedleActionId.Transparent, NeedleActionRear: NeedleActionId.Transparent} 
               && needleActionIds.Front == NeedleActionId.Transparent && needleActionIds.Rear == NeedleActionId.Transparent (no Transparent needle action here) */
               && drawingAttributeSystemModificationNeedleDataExisting is {Front: SystemModificationKind.None, Rear: SystemModificationKind.None})
      {
         needleActions = null;
         systemModificationNeedleData = null;
      }
      else
      {
         // With Ctrl and delete, stored entries are copied into the fresh instances with DoDelete
         // set to the opposite of doDeleteDefault. Example: both stored with DoDelete false gives
         // doDeleteDefault false, so both results carry DoDelete true and the stored ids, front
         // and rear values.
         if (isDeletePressed)
         {
            if (drawingAttributeNeedleActionsExisting != null && drawingAttributeSystemModificationNeedleDataExisting != null)
            {
               needleActions.DoDelete = !doDeleteDefault;
               needleActions.SetNeedleActionIds(drawingAttributeNeedleActionsExisting.NeedleActionIds);
               systemModificationNeedleData.DoDelete = !doDeleteDefault;
               systemModificationNeedleData.Front = drawingAttributeSystemModificationNeedleDataExisting.Front;
               systemModificationNeedleData.Rear = drawingAttributeSystemModificationNeedleDataExisting.Rear;
            }
            else if (drawingAttributeNeedleActionsExisting == null && drawingAttributeSystemModificationNeedleDataExisting != null)
            {
               needleActions = null;
               systemModificationNeedleData.DoDelete = !doDeleteDefault;
               systemModificationNeedleData.Front = drawingAttributeSystemModificationNeedleDataExisting.Front;
               systemModificationNeedleData.Rear = drawingAttributeSystemModificationNeedleDataExisting.Rear;
            }
            else if (drawingAttributeNeedleActionsExisting != null)
            {
               needleActions.DoDelete = !doDeleteDefault;
               needleActions.SetNeedleActionIds(drawingAttributeNeedleActionsExisting.NeedleActionIds);
               systemModificationNeedleData = null;

            }
            else
            {
               // With nothing stored, both fresh instances become delete markers, and the system
               // modification's sides are set to None.
               needleActions.DoDelete = true;
               // needleActions.SetNeedleActionIds(new NeedleActionIds(NeedleActionId.Transparent, NeedleActionId.Transparent)); (other version: no Transparent needle action here)

               systemModificationNeedleData.DoDelete = true;
               systemModificationNeedleData.Front = SystemModificationKind.None;
               systemModificationNeedleData.Rear = SystemModificationKind.None;
            }
         }
         else
         {

            // With Ctrl and no delete, the new ids get the stored delete mode, and the stored
            // system modification is kept unless it is a delete marker with both sides None, which
            // is dropped.
            if (drawingAttributeNeedleActionsExisting != null && drawingAttributeSystemModificationNeedleDataExisting != null)
            {

               needleActions.DoDelete = doDeleteDefault;
               needleActions.SetNeedleActionIds(needleActionIds);

               if (drawingAttributeSystemModificationNeedleDataExisting.DoDelete 
                   && drawingAttributeSystemModificationNeedleDataExisting.Front == SystemModificationKind.None
                   && drawingAttributeSystemModificationNeedleDataExisting.Rear == SystemModificationKind.None)
               {
                  systemModificationNeedleData = null;
               }
               else
               {
                  systemModificationNeedleData = drawingAttributeSystemModificationNeedleDataExisting;
               }

            }
            else if (drawingAttributeNeedleActionsExisting == null && drawingAttributeSystemModificationNeedleDataExisting != null)
            {
               // Only a system modification is stored, so it is returned as is next to needle
               // actions carrying the new ids.
               needleActions.DoDelete = doDeleteDefault;

               needleActions.SetNeedleActionIds(needleActionIds);
               systemModificationNeedleData = drawingAttributeSystemModificationNeedleDataExisting;
            }
            else if (drawingAttributeNeedleActionsExisting != null)
            {
               needleActions.DoDelete = doDeleteDefault;
               // In delete mode, choosing the ids already stored leaves the fresh instance's ids
               // unset instead of writing the same ids again.
               if (doDeleteDefault && drawingAttributeNeedleActionsExisting.NeedleActionIds.Equals(needleActionIds))
               {
                  // needleActions.SetNeedleActionIds(new NeedleActionIds(NeedleActionId.Transparent, NeedleActionId.Transparent)); (other version: no Transparent needle action here)
               }
               else
               {
                  needleActions.SetNeedleActionIds(needleActionIds);
               }

               if (doDeleteDefault && false /* other version: needleActions.NeedleActionFront == NeedleActionId.Transparent && needleActions.NeedleActionRear == NeedleActionId.Transparent (no Transparent needle action here) */)
               {
                  systemModificationNeedleData.DoDelete = true;
                  systemModificationNeedleData.Front = SystemModificationKind.None;
                  systemModificationNeedleData.Rear = SystemModificationKind.None;
               }
               else
               {
                  systemModificationNeedleData = null;
               }
            }
            else
            {
               // With nothing stored, a plain needle-action attribute with the new ids is returned
               // and no system modification.
               needleActions.DoDelete = false;
               needleActions.SetNeedleActionIds(needleActionIds);
               systemModificationNeedleData = null;

            }
         }
      }

      // Either element may be null; SetNeedleActionToGlobalStatus turns each null into a removal
      // of its map entry.
      return (needleActions, systemModificationNeedleData);
   }

}
