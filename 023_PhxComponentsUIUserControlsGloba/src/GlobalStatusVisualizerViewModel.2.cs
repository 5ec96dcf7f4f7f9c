using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.DeliveryJob;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Vectors;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Localization;
using Phx.Components.Infrastructure.Resources;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Actions;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.AnimationRepositories;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.Screenplay.ScreenplayStepKnittingElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowCounterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.CarriageFront;
using Phx.Components.ViewModelFactory.StaticRepositories.CarriageRear;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralFunctionCall;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;
using Phx.Translation;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer
{
    public partial class GlobalStatusVisualizerViewModel : ViewModelBase, IEventAggregatorConsumer<ConfigurationDataChangedMessage>
    {
        /// <summary>
        /// Rebuilds the form data items from one attribute, which may be form needle data or a
        /// delete marker. Other types leave the current items unchanged, as does a missing shape
        /// flag view model; in both cases the old items are not removed.
        /// </summary>
        private void UpdateFormDrawingAttributeItem(object gsShapeAttribute)
        {
            var formDrawingAttributeData = gsShapeAttribute as IDrawingAttributeFormNeedleData;
            var drawingAttributeDelete = gsShapeAttribute as IDrawingAttributeDelete;
            if (formDrawingAttributeData == null && drawingAttributeDelete == null) return; // nothing to do here

            IShapeFlagViewModel shapeFlagViewModel = this.factory.GetShapeFlagViewModel();
            if (shapeFlagViewModel == null) return;

            // remove any previous form data items
            DrawingAttributeItems.Where(item => item.DrawingAttributeKind == DrawingAttributeKind.ShapeAttribute).ToList().
                ForEach(m => DrawingAttributeItems.Remove(m));

            IconResourceKeyAndTooltip header = new IconResourceKeyAndTooltip
            {
                ToolTip = this.Translation[Localization.ShapeAttributeSymbols_ToolWindowTitle].ToString(),
                IconResourceKey = "ShowBigShapeSymbols16_White",
            };

            // A delete marker produces a single item and returns, so module, shape flag and empty
            // form data items are never added with it.
            if (drawingAttributeDelete != null)
            {
                var item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);
                item.ItemHeader = header;
                item.ItemDetails = new IconResourceKeyAndTooltip
                {
                    IconResourceKey = "ShapeData16",
                    ToolTip = this.Translation[Localization.GlobalStatusVisualizer_DeleteFormSymbolAndFormModule_Tooltip].ToString(),
                };
                // Marks the item as a deletion of both the form symbol and the form module,
                // matching the tooltip.
                item.IsDelete = true;
                return;
            }
            // Reached only when the attribute is form needle data, because a delete marker has
            // already returned. The cast throws if form data does not also implement
            // IDrawingAttributeKnittingElement; a missing region host just gives no module.
            // IModuleData module = ((IDrawingAttributeKnittingElement)formDrawingAttributeData).ModuleRegionHost?.Module;
            // The eleven position, pocket and direction flags are the symbol's shape and go to the
            // brush; everything else is a shape flag listed separately below. Together the two
            // masks partition FormFlags, so no bit is lost or shown twice.
            // other version: the shape and shape flag items read the form flag layout of another version (position,
            // pocket, direction and end flags; narrowing and widening module types); this version's FormFlags has none of them.
            // FormFlags shapeShape = formDrawingAttributeData.FormFlags & (FormFlags.RightBack | FormFlags.RightFront | FormFlags.LeftBack | FormFlags.LeftFront |
                                                                         // FormFlags.SlotMachine | FormFlags.Pique | FormFlags.PocketOpening | FormFlags.DirectionFront |
                                                                         // FormFlags.DirectionBack | FormFlags.DirectionLeft | FormFlags.DirectionRight);
            // FormFlags shapeFlags = formDrawingAttributeData.FormFlags & ~(FormFlags.RightBack | FormFlags.RightFront | FormFlags.LeftBack | FormFlags.LeftFront |
                                                                            // FormFlags.SlotMachine | FormFlags.Pique | FormFlags.PocketOpening | FormFlags.DirectionFront |
                                                                            // FormFlags.DirectionBack | FormFlags.DirectionLeft | FormFlags.DirectionRight);
            // if (module != null)
            // {
                // // Added before its content is known so the module entry comes ahead of the shape
                // // flag entries in the list.
                // DrawingAttributeItemViewModel headerTwo = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);
                // headerTwo.ItemHeader = header;
                // Brush shapeSymbolBrush = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>().GetShapeSymbolBrush(module.ModuleType, KwLayerVisualInfo.None, shapeShape, module.MetaData.Color);
                // string toolTip = "-";
                // // The first matching branch wins, and the tooltip stays "-" when nothing matches,
                // // for example a narrowing direction paired with a widening module or a module of
                // // another type. Narrowing needs both a stepping direction and a look, widening
                // // only a direction.
                // if (FormFlagsEncoder.GetNarrowingSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Front &&
                    // FormFlagsEncoder.GetNarrowingLook(formDrawingAttributeData.FormFlags) == ShapeNarrowingLook.Underneath &&
                    // (module.ModuleType == ModuleTypes.NarrowingRight || module.ModuleType == ModuleTypes.NarrowingLeft))
                // {
                    // toolTip = TranslationManager.Translation["NarrowingUnderneathToolwinIconTooltip"].ToString();
                // }
                // else if (FormFlagsEncoder.GetNarrowingSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Rear &&
                         // FormFlagsEncoder.GetNarrowingLook(formDrawingAttributeData.FormFlags) == ShapeNarrowingLook.Underneath &&
                         // (module.ModuleType == ModuleTypes.NarrowingRight || module.ModuleType == ModuleTypes.NarrowingLeft))
                // {
                    // toolTip = TranslationManager.Translation["NarrowingUnderneathRightToolwinIconTooltip"].ToString();
                // }
                // else if (FormFlagsEncoder.GetNarrowingSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Left &&
                         // FormFlagsEncoder.GetNarrowingLook(formDrawingAttributeData.FormFlags) == ShapeNarrowingLook.Underneath &&
                         // (module.ModuleType == ModuleTypes.NarrowingRight || module.ModuleType == ModuleTypes.NarrowingLeft))
                // {
                    // toolTip = TranslationManager.Translation["NarrowingUnderneathLeftToolwinIconTooltip"].ToString();
                // }
                // else if (FormFlagsEncoder.GetNarrowingSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Front &&
                         // FormFlagsEncoder.GetNarrowingLook(formDrawingAttributeData.FormFlags) == ShapeNarrowingLook.Above &&
                         // (module.ModuleType == ModuleTypes.NarrowingRight || module.ModuleType == ModuleTypes.NarrowingLeft))
                // {
                    // toolTip = TranslationManager.Translation["NarrowingAboveToolwinIconTooltip"].ToString();
                // }
                // else if (FormFlagsEncoder.GetNarrowingSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Rear &&
                         // FormFlagsEncoder.GetNarrowingLook(formDrawingAttributeData.FormFlags) == ShapeNarrowingLook.Above &&
                         // (module.ModuleType == ModuleTypes.NarrowingRight || module.ModuleType == ModuleTypes.NarrowingLeft))
                // {
                    // toolTip = TranslationManager.Translation["NarrowingAboveRightToolwinIconTooltip"].ToString();
                // }
                // else if (FormFlagsEncoder.GetNarrowingSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Left &&
                         // FormFlagsEncoder.GetNarrowingLook(formDrawingAttributeData.FormFlags) == ShapeNarrowingLook.Above &&
                         // (module.ModuleType == ModuleTypes.NarrowingRight || module.ModuleType == ModuleTypes.NarrowingLeft))
                // {
                    // toolTip = TranslationManager.Translation["NarrowingAboveLeftToolwinIconTooltip"].ToString();
                // }
                // else if (FormFlagsEncoder.GetWideningSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Front &&
                         // (module.ModuleType == ModuleTypes.WideningRing || module.ModuleType == ModuleTypes.WideningRibbing))
                // {
                    // toolTip = TranslationManager.Translation["WideningToolwinIcon"].ToString();
                // }
                // else if (FormFlagsEncoder.GetWideningSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Rear &&
                         // (module.ModuleType == ModuleTypes.WideningRing || module.ModuleType == ModuleTypes.WideningRibbing))
                // {
                    // toolTip = TranslationManager.Translation["WideningRightToolwinIcon"].ToString();
                // }
                // else if (FormFlagsEncoder.GetWideningSteppingDirection(formDrawingAttributeData.FormFlags) == ShapeSteppingDirection.Left &&
                         // (module.ModuleType == ModuleTypes.WideningRing || module.ModuleType == ModuleTypes.WideningRibbing))
                // {
                    // toolTip = TranslationManager.Translation["WideningLeftToolwinIcon"].ToString();
                // }

                // // Local, attached modules are looked up by their region key, all others by element
                // // id. Each cast throws if the module does not implement that interface.
                // IKnittingActionViewModelBase actionViewModel = module.IsLocalAndAttached ?
                    // this.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(((IRegionizedModuleData)module).Key) :
                    // this.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(((IKnittingElementBaseData)module).Id);

                // // When no action view model is found, the item is still added but keeps the
                // // generic header and gets no details or delete state.
                // if (actionViewModel != null)
                // {
                    // headerTwo.ItemHeader = actionViewModel;
                    // headerTwo.ItemDetails = new ItemBrushAndTooltip
                    // {
                        // Brush = shapeSymbolBrush,
                        // ToolTip = actionViewModel.Name + " \n" + toolTip,
                        // BackgroundBrush = Brushes.Transparent,
                    // };
                    // // The module item carries the attribute's delete state like the shape flag
                    // // items do.
                    // headerTwo.IsDelete = formDrawingAttributeData.DoDelete;
                // }
            // }

            // if (shapeFlags != FormFlags.None)
            // {
                // FormFlags[] forms = [FormFlags.Alternate, FormFlags.Short1, FormFlags.Short2, FormFlags.Short3,
                    // FormFlags.Flat, FormFlags.EndFlat, FormFlags.EndFlatContinously, FormFlags.EndFlatSwitsching,
                    // FormFlags.EndOpenFoldRoundCarriages, FormFlags.EndOpenFoldThroughCarriages,
                    // FormFlags.EndLinking];
                // for (var i = 0; i < forms.Length; i++)
                // {
                    // FormFlags flag = forms[i];
                    // // Requires every bit of the flag, so a multi-bit value is listed only when all
                    // // its bits are set. Several listed flags can produce several items from one
                    // // attribute, in the order of this array.
                    // if ((shapeFlags & flag) == flag)
                    // {
                        // DrawingAttributeItemViewModel bar = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);
                        // bar.ItemHeader = header;
                        // // Null when the shape flag view model has no entry for this flag; the item
                        // // is then shown without details.
                        // IShapeFlagItemViewModel shapeFlagViewModelItem = shapeFlagViewModel.Items.FirstOrDefault(m => m.Value.Equals(flag));
                        // bar.ItemDetails = shapeFlagViewModelItem;
                        // bar.IsDelete = formDrawingAttributeData.DoDelete;
                    // }
                // }
            // }

            // Runs on every form data update, including ones with no module or flags, so the empty
            // form data marker is shown next to any other form items. It uses the None entry's
            // icon and keeps no details when that entry is missing.
            if (this.GlobalStatusDrawingAttributes.HasBigFormDataDelete)
            {
                DrawingAttributeItemViewModel item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);
                item.ItemHeader = header;
                IShapeFlagItemViewModel shapeFlagItemViewModel = shapeFlagViewModel.Items.FirstOrDefault(m => m.Value.Equals(FormFlags.None));
                if (shapeFlagItemViewModel != null)
                {
                    IconResourceKeyAndTooltip deleteHeader = new IconResourceKeyAndTooltip
                    {
                        IconResourceKey = shapeFlagItemViewModel.IndicatorIconResource,
                        ToolTip = this.Translation[Localization.GlobalStatusVisualizer_Tooltip_EmptyFormData].ToString(),
                    };

                    item.ItemDetails = deleteHeader;
                }
            }
        }

        /// <summary>
        /// Rebuilds the system modification items, one for the front and one for the rear when each
        /// is set. A null attribute or missing view model leaves the old items in place; when both
        /// sides are None the old items are removed and nothing is added.
        /// </summary>
        private void UpdateSystemModificationDrawingAttributeItem(IDrawingAttributeSystemModificationNeedleData drawingAttributeSystemModification)
        {
            if (drawingAttributeSystemModification == null) return; // nothing to do here

            ISystemModificationViewModel systemModificationViewModel = this.factory.GetSystemModificationViewModel();
            if (systemModificationViewModel == null) return;

            // Clears only this kind, so form data items stay untouched.
            DrawingAttributeItems.Where(item => item.DrawingAttributeKind == DrawingAttributeKind.SystemModification).ToList().
                ForEach(m => DrawingAttributeItems.Remove(m));

            IconResourceKeyAndTooltip header = new IconResourceKeyAndTooltip
            {
                ToolTip = this.Translation[Localization.ComponentControlsNaSymbolsControl_Expander_HeaderAdditionalNa].ToString(),
                IconResourceKey = "NeedleActionStitch_White",
            };
            if (drawingAttributeSystemModification.Front != SystemModificationKind.None)
            {
                var item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.SystemModification);
                item.ItemHeader = header;
                // Lookup entries are keyed by a (front, rear) pair, so a front-only entry is
                // searched with rear set to None. If no entry matches, the item is added without
                // details.
                ISystemModificationItemViewModel systemModificationItemViewModel =
                    systemModificationViewModel.Items.FirstOrDefault(m => m.Value.Equals((drawingAttributeSystemModification.Front, SystemModificationKind.None)));
                item.ItemDetails = systemModificationItemViewModel;
                item.IsDelete = drawingAttributeSystemModification.DoDelete;
            }

            if (drawingAttributeSystemModification.Rear != SystemModificationKind.None)
            {
                var item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.SystemModification);
                item.ItemHeader = header;
                // Same lookup as for the front, with the front side set to None.
                ISystemModificationItemViewModel systemModificationItemViewModel =
                    systemModificationViewModel.Items.FirstOrDefault(m => m.Value.Equals((SystemModificationKind.None, drawingAttributeSystemModification.Rear)));
                item.ItemDetails = systemModificationItemViewModel;
                item.IsDelete = drawingAttributeSystemModification.DoDelete;
            }
        }
    }
}
