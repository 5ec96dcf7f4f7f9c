/*
 * Turns a table item the user picked into a drawing attribute and stores it, keyed by
 * DrawingAttributeKind, in the TableDrawingAttributes of the IGlobalStatus instance resolved from
 * DependencyInjectionFactory. SetKnittingActionToGlobalStatus is the entry point for knitting
 * actions: it unwraps repository links and routes each view model kind to a dedicated setter for
 * color arrangements, module arrangements, modules, pattern elements or needle actions. Needle
 * actions and form modules read whether Ctrl is held when the call is made and compare against the
 * attributes already stored, so results depend on earlier calls. The only state these static
 * methods share is that global attribute table.
 */
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.StateCollection;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.Helpers
{
    /// <summary>
    /// This static class provides common methods/extensions for table control view models.
    /// </summary>
    public static class TableGlobalStatusHelper
    {
        /// <summary>
        /// True for Color and Both; a KnittingElement-only pick-up type returns false.
        /// </summary>
        public static bool CanPickColor(PickUpType pickUpType) => pickUpType == PickUpType.Color || pickUpType == PickUpType.Both;

        /// <summary>
        /// Counterpart of CanPickColor: true for KnittingElement and Both, false for Color.
        /// </summary>
        public static bool CanPickKnittingElement(PickUpType pickUpType) => pickUpType == PickUpType.KnittingElement || pickUpType == PickUpType.Both;

        /// <summary>
        /// Stores a color arrangement under ElementArrangeColor in one of three ways. Repository
        /// view models are resolved by Id against the project's collection, falling back to their
        /// own data. Other view models with a positive ValidOfVersion are stored as a key
        /// reference. In every remaining case all table drawing attributes are cleared.
        /// </summary>
        public static void SetColorArrangementToGlobalStatus(IColorArrangementViewModelBase colorArrangementViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            if (colorArrangementViewModelBase is IColorArrangementRepositoryViewModel repCA)
            {
                if (colorArrangementViewModelBase.ColorArrangementData != null)
                {
                    // FirstOrDefault yields null when the project collection holds no arrangement
                    // with the repository Id.
                    var caData = patternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection
                        .ColorArrangements.FirstOrDefault(a => a.Id == repCA.Id);

                    // The fallback was checked non-null two lines above, so caData is always set
                    // once this line runs.
                    caData ??= colorArrangementViewModelBase.ColorArrangementData;

                    if (caData != null)
                    {
                        // The resolved arrangement is wrapped in a drawing attribute, so the
                        // project's instance is used whenever it exists.
                        var drEle = DependencyInjectionFactory.GetInstance<IDrawingAttributeColorArrangeElement>();
                        drEle.ColorArrangeElement = caData;
                        globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.ElementArrangeColor, drEle);
                    }
                }
            }
            else if (colorArrangementViewModelBase.ColorArrangementData.MetaData.ValidOfVersion > 0)
            {
                // Non-repository arrangements are stored by key through IControlDataCARw rather
                // than as the arrangement data itself.
                var c = DependencyInjectionFactory.GetInstance<IControlDataCARw>();
                c.SetKey(colorArrangementViewModelBase.ColorArrangementData.Key);

                globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.ElementArrangeColor, c);
            }
            else
            {
                // Clear drops every stored kind, not only ElementArrangeColor. The module
                // arrangement setter below has no such branch and leaves the table unchanged in
                // the matching case.
                globalStatus.TableDrawingAttributes.Clear();
            }
        }

        /// <summary>
        /// Same three-way shape as SetColorArrangementToGlobalStatus, but under
        /// ElementArrangeModule. The key comes from KeyOrId.Key. When ValidOfVersion is not
        /// positive, nothing is stored or removed.
        /// </summary>
        public static void SetModuleArrangementToGlobalStatus(IModuleArrangementViewModelBase moduleArrangementViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            if (moduleArrangementViewModelBase is IModuleArrangementRepositoryViewModel repMA)
            {
                if (repMA.ModuleArrangementData != null)
                {
                    // Lookup by the repository Id; a miss gives null and falls back to the view
                    // model's own data on the next step.
                    var maData = patternProjectDataViewModel.ModuleArrangementCollectionViewModel.ModuleArrangementCollection
                        .ModuleArrangements.FirstOrDefault(a => a.Id == repMA.Id);

                    maData ??= repMA.ModuleArrangementData;

                    if (maData != null)
                    {
                        // Wraps the resolved module arrangement so drawing uses the project's
                        // instance when one matches.
                        var drEle = DependencyInjectionFactory.GetInstance<IDrawingAttributeModuleArrangementElement>();
                        drEle.ModuleArrangeElement = maData;
                        globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.ElementArrangeModule, drEle);
                    }
                }
            }
            else if (moduleArrangementViewModelBase.ModuleArrangementData.MetaData.ValidOfVersion > 0)
            {
                // Key-based reference through IControlDataMaRw, built from the view model's
                // KeyOrId rather than from ModuleArrangementData.Key.
                var c = DependencyInjectionFactory.GetInstance<IControlDataMaRw>();
                c.SetKey(moduleArrangementViewModelBase.KeyOrId.Key);

                globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.ElementArrangeModule, c);
            }
        }

        /// <summary>
        /// The IsRepetition flag in the element's metadata selects the repetition variant of the
        /// attribute. Both variants are typed as IDrawingAttributePatternElement.
        /// </summary>
        public static void SetPatternElementToGlobalStatus(IPatternElementViewModelBase patternElementViewModelBase)
        {
            IDrawingAttributePatternElement patternElement =
                patternElementViewModelBase.PatternElementData.MetaData.IsRepetition
                ? DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElementRepetition>()
                : DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
            // Only the source data is set. The transformed copy is set to null explicitly, so the
            // stored attribute carries no transformation.
            patternElement.SourcePatternElementData = patternElementViewModelBase.PatternElementData;
            patternElement.PatternElementDataWithTransformation = null;

            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Add stores under PatternElement; no other kind is touched.
            globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.PatternElement, patternElement);
        }

        /// <summary>
        /// Dispatches by runtime type. The first matching branch wins, so a view model implementing
        /// several of these interfaces is handled as the earliest one. Types matching no branch
        /// leave the global status unchanged.
        /// </summary>
        public static void SetKnittingActionToGlobalStatus(IKnittingActionViewModelBase knittingActionViewModelBase, IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            if (knittingActionViewModelBase is IKnittingActionRepositoryLinkViewModel link)
            {
                // A repository link is replaced by the action it points to before dispatch. A link
                // to a color arrangement therefore reaches the color arrangement branch.
                knittingActionViewModelBase = link.RealAction;
            }

            if (knittingActionViewModelBase is IColorArrangementViewModelBase colorArrangementViewModelBase)
            {
                SetColorArrangementToGlobalStatus(colorArrangementViewModelBase, patternProjectDataViewModel);
            }
            else if (knittingActionViewModelBase is IModuleArrangementViewModelBase moduleArrangementViewModelBase)
            {
                SetModuleArrangementToGlobalStatus(moduleArrangementViewModelBase, patternProjectDataViewModel);
            }
            else if (knittingActionViewModelBase is IModuleViewModelBase moduleViewModelBase)
            {
                SetKnittingElementToGlobalStatus(moduleViewModelBase);
            }
            else if (knittingActionViewModelBase is IPatternElementViewModelBase patternElementViewModelBase)
            {
                SetPatternElementToGlobalStatus(patternElementViewModelBase);
            }
            else if (knittingActionViewModelBase is INeedleActionRepositoryViewModel needleActionRepositoryViewModel)
            {
                // Needle action repositories carry front and rear actions separately; they are
                // paired here into the structure the needle action logic expects.
                NeedleActionIds needleActionIds = new(needleActionRepositoryViewModel.FrontNeedleAction, needleActionRepositoryViewModel.RearNeedleAction);
                SetNeedleActionToGlobalStatus(needleActionIds);
            }
        }

        /// <summary>
        /// Holding Ctrl selects additive mode, and Hook on both front and rear counts as a delete
        /// press. AdjustNeedleActionAndSystemModification returns the attributes to store. A null
        /// result removes that kind from the table instead.
        /// </summary>
        public static void SetNeedleActionToGlobalStatus(NeedleActionIds needleActionIds)
        {
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            var tableDrawingAttributes = globalStatus.TableDrawingAttributes;

            // Keyboard state is sampled at call time, so the same selection behaves differently
            // depending on whether Ctrl is held.
            bool isCtrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            // Example: Front = Hook and Rear = Hook gives true; Hook with any other rear action
            // gives false.
            bool isDeletePressed = needleActionIds.Front == NeedleActionId.Hook && needleActionIds.Rear == NeedleActionId.Hook;

            var (newNeedleActionAttribute, newSystemModificationAttribute) = AdjustNeedleActionAndSystemModification(
                needleActionIds,
                isCtrlPressed,
                isDeletePressed);

            if (newNeedleActionAttribute != null)
            {
                // NeedleActions is stored with Add, while ModificationRapport below uses
                // AddAdditive.
                tableDrawingAttributes.Add(DrawingAttributeKind.NeedleActions, newNeedleActionAttribute);
            }
            else
            {
                // A null needle attribute means the adjustment toggled it off or deleted it, so
                // the stored entry is removed.
                tableDrawingAttributes.Remove(DrawingAttributeKind.NeedleActions);
            }

            if (newSystemModificationAttribute != null)
            {
                // Additive storage for the system modification attribute, which may be the very
                // instance already stored.
                tableDrawingAttributes.AddAdditive(DrawingAttributeKind.ModificationRapport, newSystemModificationAttribute);
            }
            else
            {
                tableDrawingAttributes.Remove(DrawingAttributeKind.ModificationRapport);
            }

            // Check (and add color) if needleactionId is pickup lines
            if (needleActionIds.Front == NeedleActionId.Tuck || needleActionIds.Rear == NeedleActionId.Tuck)
            {
                // A Color entry is added only when none exists, so a color the user chose earlier
                // is kept.
                if (!tableDrawingAttributes.ContainsKey(DrawingAttributeKind.Color))
                {
                    // The fallback color is the data item of the color table's delete color entry.
                    var color = globalStatus.PatternProjectDataViewModel.TableColorViewModel.DeleteColorItemViewModel.DataItem;
                    tableDrawingAttributes.AddAdditive(DrawingAttributeKind.Color, color);
                }
            }
        }

        /// <summary>
        /// Combines the new press with the stored NeedleActions and ModificationRapport attributes
        /// and decides what to store. A null element in the returned pair tells the caller to
        /// remove that kind. Without Ctrl, the new ids replace the stored ones. With Ctrl, the
        /// stored state is kept and the delete flags are toggled or carried over.
        /// </summary>
        private static (IDrawingAttributeNeedleActions? needleActionAttribute, IDrawingAttributeSystemModificationNeedleData? systemModificationAttribute)
            AdjustNeedleActionAndSystemModification(
                NeedleActionIds needleActionIds,
                bool isCtrlPressed,
                bool isDeletePressed)
        {
            // Fresh attributes for both kinds are taken up front. Each branch below fills them,
            // swaps in a stored one, or sets them to null.
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            IDrawingAttributeNeedleActions? newNeedleActionAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeNeedleActions>();
            IDrawingAttributeSystemModificationNeedleData? newSystemModificationAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();

            // Retrieve current drawing attributes for SystemModification and NeedleActions
            IDrawingAttributeNeedleActions? currentNeedleActionAttribute;
            // TryGetValue leaves the out variable null when no NeedleActions attribute is stored;
            // the null-conditional checks below rely on that.
            globalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out currentNeedleActionAttribute);

            IDrawingAttributeSystemModificationNeedleData? currentSystemModificationNeedleDataAttribute;
            globalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.ModificationRapport, out currentSystemModificationNeedleDataAttribute);

            // The current state counts as delete if either stored attribute has DoDelete set.
            bool currentIsDeletePressed = (currentNeedleActionAttribute?.DoDelete == true) || (currentSystemModificationNeedleDataAttribute?.DoDelete == true);

            if (!isCtrlPressed)
            {
                // Normal (replace) mode

                // Directly assign new state
                newNeedleActionAttribute.DoDelete = isDeletePressed;
                // In replace mode, the new ids and the delete flag come only from this press.
                newNeedleActionAttribute.SetNeedleActionIds(needleActionIds);

                // adjust SystemModification
                if (isDeletePressed)
                {
                    // Example: the first Hook/Hook press with nothing stored returns a needle
                    // attribute with DoDelete true and a system modification with DoDelete true. A
                    // second Hook/Hook press finds currentIsDeletePressed true and returns (null,
                    // null), which removes both.
                    if (currentIsDeletePressed)
                    {
                        // Second delete pressed, remove attributes
                        newNeedleActionAttribute = null;
                        newSystemModificationAttribute = null;
                    }
                    else
                    {
                        // If delete pressed by first deleting hook with SystemModification: delete SystemModification, too.
                        newSystemModificationAttribute.DoDelete = true;
                    }
                }
                else
                {
                    // In normal mode no SystemModification attribute is kept.
                    if (currentSystemModificationNeedleDataAttribute != null)
                    {
                        // The stored system modification is discarded; the result is null.
                        newSystemModificationAttribute = currentSystemModificationNeedleDataAttribute;
                        newSystemModificationAttribute = null;
                    }
                    else
                    {
                        newSystemModificationAttribute = null;
                        // In this branch the stored value is null, so the result is null as well.
                        newSystemModificationAttribute = currentSystemModificationNeedleDataAttribute;
                    }

                    // If same action already pressed, set no attribute (user wants to "toggle on and off").
                    if (currentNeedleActionAttribute?.NeedleActionIds == needleActionIds)
                    {
                        // Example: Tuck/Tuck is stored and Tuck/Tuck is pressed again without
                        // Ctrl. The needle result becomes null, so the caller removes
                        // NeedleActions.
                        newNeedleActionAttribute.DoDelete = currentNeedleActionAttribute?.DoDelete ?? false;
                        newNeedleActionAttribute = null;
                    }
                }
            }
            else
            {
                // Additive mode

                // Check if all hooks were deleted, then delete attribute
                if (currentNeedleActionAttribute is not null
                    && currentNeedleActionAttribute.NeedleActionFront == NeedleActionId.Hook
                    && currentNeedleActionAttribute.NeedleActionRear == NeedleActionId.Hook
                    && needleActionIds.Front == NeedleActionId.Hook
                    && needleActionIds.Rear == NeedleActionId.Hook
                    && currentSystemModificationNeedleDataAttribute is not null
                    && currentSystemModificationNeedleDataAttribute.Front == SystemModificationKind.Release
                    && currentSystemModificationNeedleDataAttribute.Rear == SystemModificationKind.Release)
                {
                    // Example: with Ctrl held, the store holds Hook/Hook and Release/Release, and
                    // Hook/Hook is pressed again. Both kinds are removed.
                    newNeedleActionAttribute = null;
                    newSystemModificationAttribute = null;
                }
                else if (isDeletePressed)
                {
                    // A delete press with both attributes stored toggles delete on both. The
                    // stored ids and sides are kept.
                    if (currentNeedleActionAttribute != null && currentSystemModificationNeedleDataAttribute != null)
                    {
                        // Set Modification not deleted, if there's a current SystemModification to set (and the current attribute is not for deleting)
                        bool doNotDelete = !currentIsDeletePressed;

                        // Remove needle + system attribute or negate doNotDelete
                        newNeedleActionAttribute.DoDelete = doNotDelete;
                        newNeedleActionAttribute.SetNeedleActionIds(currentNeedleActionAttribute.NeedleActionIds);

                        newSystemModificationAttribute.DoDelete = doNotDelete;
                        newSystemModificationAttribute.Front = currentSystemModificationNeedleDataAttribute.Front;
                        newSystemModificationAttribute.Rear = currentSystemModificationNeedleDataAttribute.Rear;
                    }
                    else if (currentNeedleActionAttribute == null && currentSystemModificationNeedleDataAttribute != null)
                    {
                        // Only SystemModification (keep needle attribute as is, but negate doNotDelete)
                        newNeedleActionAttribute = null;

                        bool doNotDelete = !currentIsDeletePressed;

                        newSystemModificationAttribute.DoDelete = doNotDelete;
                        newSystemModificationAttribute.Front = currentSystemModificationNeedleDataAttribute.Front;
                        newSystemModificationAttribute.Rear = currentSystemModificationNeedleDataAttribute.Rear;
                    }
                    else if (currentNeedleActionAttribute != null)
                    {
                        // Only needle attribute with delete reset, keep needle, don't delete
                        newNeedleActionAttribute.DoDelete = !currentIsDeletePressed;
                        newNeedleActionAttribute.SetNeedleActionIds(currentNeedleActionAttribute.NeedleActionIds);

                        newSystemModificationAttribute = null;
                    }
                    else
                    {
                        // Nothing at all, create basic attributes
                        newNeedleActionAttribute.DoDelete = true;
                        newNeedleActionAttribute.SetNeedleActionIds(new(NeedleActionId.Hook, NeedleActionId.Hook));

                        newSystemModificationAttribute.DoDelete = true;
                        newSystemModificationAttribute.Front = SystemModificationKind.Release;
                        newSystemModificationAttribute.Rear = SystemModificationKind.Release;
                    }
                }
                else if (currentNeedleActionAttribute != null && currentSystemModificationNeedleDataAttribute != null)
                {
                    // Keep current state (don't remove), unless Release-Release
                    newNeedleActionAttribute.DoDelete = currentIsDeletePressed;
                    newNeedleActionAttribute.SetNeedleActionIds(needleActionIds);

                    // If new state if release-release, delete
                    if (currentSystemModificationNeedleDataAttribute.DoDelete
                        && currentSystemModificationNeedleDataAttribute.Front == SystemModificationKind.Release
                        && currentSystemModificationNeedleDataAttribute.Rear == SystemModificationKind.Release)
                    {
                        newSystemModificationAttribute = null;
                    }
                    else
                    {
                        newSystemModificationAttribute = currentSystemModificationNeedleDataAttribute;
                    }
                }
                else if (currentNeedleActionAttribute == null && currentSystemModificationNeedleDataAttribute != null)
                {
                    // Keep current SystemModification, if it exists
                    newNeedleActionAttribute.DoDelete = currentIsDeletePressed;
                    newNeedleActionAttribute.SetNeedleActionIds(needleActionIds);

                    newSystemModificationAttribute = currentSystemModificationNeedleDataAttribute;
                }
                else if (currentNeedleActionAttribute != null)
                {
                    // Keep previous, check if new state is hook-hook
                    newNeedleActionAttribute.DoDelete = currentIsDeletePressed;

                    // Pressing the same ids again while the stored attribute is delete-flagged
                    // resets the ids to Hook/Hook instead of taking the pressed ids.
                    if (currentIsDeletePressed && currentNeedleActionAttribute.NeedleActionIds.Equals(needleActionIds))
                    {
                        newNeedleActionAttribute.SetNeedleActionIds(new(NeedleActionId.Hook, NeedleActionId.Hook));
                    }
                    else
                    {
                        newNeedleActionAttribute.SetNeedleActionIds(needleActionIds);
                    }

                    // Check edge case that hook-hook and CurrentIsDeletePressed only deletes needleActions, but we must "set" a SystemModification again.
                    // Might be unnecessary if we can't delete needleActions on the path for single hooks.
                    if (currentIsDeletePressed
                        && newNeedleActionAttribute.NeedleActionFront == NeedleActionId.Hook
                        && newNeedleActionAttribute.NeedleActionRear == NeedleActionId.Hook)
                    {
                        newSystemModificationAttribute.DoDelete = true;
                        newSystemModificationAttribute.Front = SystemModificationKind.Release;
                        newSystemModificationAttribute.Rear = SystemModificationKind.Release;
                    }
                    else
                    {
                        newSystemModificationAttribute = null;
                    }
                }
                else
                {
                    // Current is nothing at all, create new needle action attribute with current state
                    newNeedleActionAttribute.DoDelete = false;
                    newNeedleActionAttribute.SetNeedleActionIds(needleActionIds);

                    newSystemModificationAttribute = null;
                }
            }

            // The caller maps each null element of this pair to a removal of its kind.
            return (newNeedleActionAttribute, newSystemModificationAttribute);
        }

        /// <summary>
        /// With Ctrl held and a NeedleActions attribute stored, returns that stored attribute with
        /// only its delete flag updated. Otherwise returns a new attribute from DI built with the
        /// given ids. In both cases DoDelete is true only for Hook/Hook.
        /// </summary>
        private static IDrawingAttributeNeedleActions GetGsNeedleActionsDrawingAttribute(NeedleActionIds needleActionIds)
        {
            IDrawingAttributeNeedleActions newNeedleActionAttribute;

            // Retrieve current drawing attribute for NeedleActions
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            IDrawingAttributeNeedleActions? currentNeedleActionAttribute;

            // Checks if Ctrl key is currently pressed
            if ((Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl)) &&
                globalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out currentNeedleActionAttribute))
            {
                bool isDeletePressed = needleActionIds.Front == NeedleActionId.Hook && needleActionIds.Rear == NeedleActionId.Hook;

                // The stored attribute is reused rather than copied. The pressed ids only affect
                // the delete flag, not the ids it holds.
                newNeedleActionAttribute = currentNeedleActionAttribute;
                newNeedleActionAttribute.DoDelete = isDeletePressed;
            }
            // If not, create new attribute from current pressed key
            else
            {
                // This overload of GetInstance receives the ids as a construction argument.
                newNeedleActionAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeNeedleActions>(needleActionIds);
                newNeedleActionAttribute.DoDelete = needleActionIds.Front == NeedleActionId.Hook && needleActionIds.Rear == NeedleActionId.Hook;
            }

            return newNeedleActionAttribute;
        }

        /// <summary>
        /// With Ctrl held, returns the stored ModificationRapport attribute when one exists.
        /// Otherwise returns a new attribute from DI.
        /// </summary>
        private static IDrawingAttributeSystemModificationNeedleData? GetGsSystemModificationNeedleDataDrawingAttribute()
        {
            // Checks if Ctrl key is currently pressed
            if ((Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl)) &&
                DependencyInjectionFactory.GetInstance<IGlobalStatus>().TableDrawingAttributes.TryGetValue(DrawingAttributeKind.ModificationRapport, out IDrawingAttributeSystemModificationNeedleData? systemModificationAttribute))
            {
                // If key was pressed, return with most recent attribute
                return systemModificationAttribute;
            }

            // If not, return with a blank SystemModification attribute from DI
            return DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();
        }

        /// <summary>
        /// Acts only when the module's ValidOfVersion is positive. Form modules (single, multi and
        /// the four gallery sizes) are stored as a Form attribute, Jacquard elements as
        /// ModuleJacquard, and every other type as a KnittingElement attribute. Repository view
        /// models get a new region host from DI; others reuse the view model's own host.
        /// </summary>
        public static void SetKnittingElementToGlobalStatus(IModuleViewModelBase moduleViewModelBase)
        {
            // Repository view models count as the edit-or-add case, which decides where the region
            // host comes from.
            bool isEditOrAdd = moduleViewModelBase is IModuleRepositoryViewModel;

            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Holds the view model's ModuleRegionHost, not its ModuleData.
            var moduleData = moduleViewModelBase.ModuleRegionHost;
            if (moduleViewModelBase.ModuleData.MetaData.ValidOfVersion > 0)
            {
                switch (moduleViewModelBase.ModuleData.ModuleType)
                {
                    case ModuleTypes.SingleformModule:
                    case ModuleTypes.MultiformModule:
                    case ModuleTypes.GalleryModule1X1:
                    case ModuleTypes.GalleryModule1X2:
                    case ModuleTypes.GalleryModule2X1:
                    case ModuleTypes.GalleryModule2X2:
                        {
                            // isSpZone records whether Ctrl was held. It later selects AddAdditive
                            // over Add.
                            bool isSpZone = false;

                            var drawingAttributeForm = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
                            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                            {
                                isSpZone = true;
                                // With Ctrl, the stored Form attribute is reused. If the stored
                                // value is of another type, the as cast yields null and the whole
                                // form update below is skipped.
                                if (globalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.Form, out var existingFormAttribute))
                                {
                                    drawingAttributeForm = existingFormAttribute as IDrawingAttributeFormNeedleData;
                                }
                            }

                            if (drawingAttributeForm is not null)
                            {
                                // Assigning a host from DI keeps the repository module's data off
                                // the view model's own host. The module is written into the host
                                // right after.
                                if (isEditOrAdd)
                                {
                                    //Deep Copy of actual form
                                    drawingAttributeForm.ModuleRegionHost = DependencyInjectionFactory
                                         .GetInstance<IModuleRegionHost>();
                                }
                                else
                                {
                                    drawingAttributeForm.ModuleRegionHost = moduleData;
                                }

                                // In the non-repository case, this writes the module into the view
                                // model's own region host.
                                drawingAttributeForm.ModuleRegionHost.Module = moduleViewModelBase.ModuleData;

                                // Set RegioMode & Zone Flag to create ok & anchor is right.
                                drawingAttributeForm.ModuleRegionHost.CheckAndSetActiveRegion();

                                // Only for non-repository modules, the module's active form flags
                                // are merged into the attribute's flags by bitwise OR before the
                                // shape check.
                                if (!isEditOrAdd)
                                {
                                    drawingAttributeForm.CheckAndSetShapeFlags(
                                            (FormFlags)drawingAttributeForm.ModuleRegionHost.Module.MetaData.ActiveFormFlags
                                            | (FormFlags)drawingAttributeForm.FormFlags);
                                }

                                // A working copy of the flags. It is corrected below against what
                                // the module allows and written back only if it changed.
                                var gsBackupFormFlags = drawingAttributeForm.FormFlags;

                                // Switches on the view model's ModuleType. Gallery 2x1 and 2x2
                                // have no case here, so their flags are not adjusted.
                                switch (moduleViewModelBase.ModuleType)
                                {
                                    case ModuleTypes.SingleformModule:
                                    case ModuleTypes.MultiformModule:

                                        // Narrowing year can only be when Look is 1x1, 1x2, 2x1
                                        var possibleNarrowingLooks = moduleViewModelBase.ActiveRegionizedModuleViewModel!.ModuleNarrowingInfoViewModel.PossibleShapeNarrowingLook;
                                        // Adapt inappropriate formflag in compensatedAttribute
                                        if (!possibleNarrowingLooks.Contains(gsBackupFormFlags.GetNarrowingLook()))
                                        {
                                            // An unsupported narrowing look is replaced by the
                                            // first allowed one. FirstOrDefault yields the type's
                                            // default when the list is empty.
                                            var firstNarrowingLook = possibleNarrowingLooks.FirstOrDefault();
                                            gsBackupFormFlags = gsBackupFormFlags.SetNarrowingLook(firstNarrowingLook);
                                        }

                                        // Adapt year width in compensated Attribute
                                        var possibleOverLapWidthNarrowing = moduleViewModelBase.ActiveRegionizedModuleViewModel!.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowing;
                                        if (!possibleOverLapWidthNarrowing.Contains(gsBackupFormFlags.GetNarrowingOverlapWidth()))
                                        {
                                            // The overlap width for narrowing gets the same
                                            // fallback to the first allowed value.
                                            var firstOverLapWidthNarrowing = possibleOverLapWidthNarrowing.FirstOrDefault();
                                            gsBackupFormFlags = gsBackupFormFlags.SetNarrowingOverlapWidth(firstOverLapWidthNarrowing);
                                        }

                                        break;

                                    case ModuleTypes.GalleryModule1X1:
                                    case ModuleTypes.GalleryModule1X2:

                                        // Only Wideningyear possible
                                        var shapes = moduleViewModelBase.ActiveRegionizedModuleViewModel!.ModuleWideningInfoViewModel.PossibleShapeOverlapWidthWidening;
                                        // Adapt inappropriate formflag in compensatedAttribute
                                        if (!shapes.Contains(gsBackupFormFlags.GetWideningOverlapWidth()))
                                        {
                                            // For 1x1 and 1x2 galleries, only the widening overlap
                                            // width is checked and falls back to the first allowed
                                            // value.
                                            var shape = shapes.FirstOrDefault();
                                            gsBackupFormFlags = gsBackupFormFlags.SetWideningOverlapWidth(shape);
                                        }

                                        break;
                                }

                                // The flags are written back through CheckAndSetShapeFlags only
                                // when a correction changed them.
                                if (gsBackupFormFlags != drawingAttributeForm.FormFlags)
                                {
                                    drawingAttributeForm.CheckAndSetShapeFlags(gsBackupFormFlags);
                                }

                                // Check if FormATts Ctrl pressed is available and take possible last attribute
                                globalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.Form, out var compensatedAttribute);

                                if (isSpZone)
                                {
                                    // With Ctrl held, the form is stored additively; otherwise Add
                                    // stores it under Form.
                                    globalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.Form, drawingAttributeForm);
                                }
                                else
                                {
                                    globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.Form, drawingAttributeForm);
                                }
                            }
                        }
                        break;

                    case ModuleTypes.JacquardElement:
                        // A Jacquard element gets its own attribute kind, with the same choice of
                        // region host as form modules.
                        var drawingAttributeJacquard = DependencyInjectionFactory.GetInstance<IDrawingAttributeJacquard>();
                        if (isEditOrAdd)
                        {
                            drawingAttributeJacquard.ModuleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                        }
                        else
                        {
                            drawingAttributeJacquard.ModuleRegionHost = moduleData;
                        }
                        drawingAttributeJacquard.ModuleRegionHost.Module = moduleViewModelBase.ModuleData;
                        var jacquardPictureSides = moduleViewModelBase.ActiveRegionizedModuleViewModel!.ModuleJacquardInfoViewModel.PossiblePictureSides;

                        // The picture side defaults to the first possible side, or to the type's
                        // default when none is listed.
                        drawingAttributeJacquard.PictureSide = jacquardPictureSides.FirstOrDefault();

                        globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.ModuleJacquard, drawingAttributeJacquard);
                        break;

                    default:
                        // The IsRepetition metadata flag picks the repetition variant, as for
                        // pattern elements.
                        var drawingAttribute = (moduleViewModelBase.ModuleData.MetaData.IsRepetition) ?
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElementRepetition>() :
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElement>();
                        if (isEditOrAdd)
                        {
                            // Only the new host from DI receives the module here. The view model's
                            // own host is used as it is.
                            var md = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                            md.Module = moduleViewModelBase.ModuleData;
                            drawingAttribute.ModuleRegionHost = md;
                        }
                        else
                        {
                            drawingAttribute.ModuleRegionHost = moduleData;
                        }

                        // prevent empty region for table edit case if elements are toggled in the first view (or some other combinations)
                        if (moduleViewModelBase.ActiveRegionizedModuleViewModel == null)
                        {
                            // When no region is active, the first non-null regionized view model's
                            // RegionKind becomes active. If there is none, the active region stays
                            // unset.
                            var newRegionKind = moduleViewModelBase.RegionizedModuleViewModels.FirstOrDefault(a => a != null);
                            if (newRegionKind != null)
                            {
                                moduleViewModelBase.ActiveRegionKind = newRegionKind.RegionKind;
                            }
                        }

                        // update knitting element global status only, if something changed.
                        globalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out object? value);

                        // Add runs only when the new attribute does not Equal the stored
                        // KnittingElement value, which is null when that kind is absent.
                        if (!drawingAttribute.Equals(value))
                        {
                            globalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.KnittingElement, drawingAttribute);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// A null item is ignored. Otherwise any stored Color is removed before the item is added.
        /// </summary>
        public static void SetColorToGlobalStatus(ITableItemRefColor dataItem)
        {
            if (dataItem == null)
            {
                return;
            }

            var gs = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            gs.TableDrawingAttributes.Remove(DrawingAttributeKind.Color);
            gs.TableDrawingAttributes.Add(DrawingAttributeKind.Color, dataItem);
        }

        /// <summary>
        /// Without an explicit kind, the item's own Kind is mapped through GetDrawingAttributeKind;
        /// an explicit kind takes precedence. A null item is ignored.
        /// </summary>
        public static void SetTableItemToGlobalStatus(ITableItemRefBase tableItem, DrawingAttributeKind? kind = null)
        {
            if (tableItem == null)
            {
                return;
            }

            var gs = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            kind ??= gs.TableDrawingAttributes.GetDrawingAttributeKind(tableItem.Kind);

            gs.TableDrawingAttributes.Add(kind.Value, tableItem);
        }

        /// <summary>
        /// Same as SetTableItemToGlobalStatus, except the item is stored through AddAdditive
        /// instead of Add.
        /// </summary>
        public static void SetTableItemToGlobalStatusAdditive(ITableItemRefBase tableItem, DrawingAttributeKind? kind = null)
        {
            if (tableItem == null)
            {
                return;
            }

            var gs = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            kind ??= gs.TableDrawingAttributes.GetDrawingAttributeKind(tableItem.Kind);

            gs.TableDrawingAttributes.AddAdditive(kind.Value, tableItem);
        }
    }
}
