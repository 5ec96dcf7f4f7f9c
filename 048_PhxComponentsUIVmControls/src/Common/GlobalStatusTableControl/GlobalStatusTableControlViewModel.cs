using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    public partial class GlobalStatusTableControlViewModel : BindingBase, Phx.Components.Infrastructure.ICleanup
    {
        public GlobalStatusTableControlViewModel(IGlobalStatus globalStatus, IEnumerable<DrawingAttributeKind> allowedDrawingAttributeKinds, IEnumerable<Enum> allowedTableEnumKinds, IPatternProjectDataViewModel patternProjectDataViewModel, IDrawingAttribute.TableSpecificDrawingAttribute tableSpecificDrawingAttribute)
        {
            GlobalStatus = globalStatus;
            AllowedDrawingAttributeKinds = allowedDrawingAttributeKinds;
            AllowedTableEnumKinds = allowedTableEnumKinds;
            PatternProjectDataViewModel = patternProjectDataViewModel;
            TableSpecificDrawingAttribute = tableSpecificDrawingAttribute;

            // The handler is attached before the initial fill, and Cleanup must detach it, or the
            // global status keeps this view model alive and keeps updating it.
            GlobalStatus.TableDrawingAttributes.Changed += GlobalStatus_DrawingAttributesChanged;
            GlobalStatusDrawingAttributes = new ObservableCollection<GlobalStatusDrawingAttributeItemViewModel>();
            CloseCommand = new ActionCommand<GlobalStatusDrawingAttributeItemViewModel>(OnCloseCommandExecute);

            // Passing None first leaves the list empty, so a None placeholder is added, which the
            // loop below then removes once a real kind is added.
            GlobalStatus_DrawingAttributesChanged(null, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.None));

            foreach (var kind in GlobalStatus.TableDrawingAttributes.Keys)
            {
                GlobalStatus_DrawingAttributesChanged(null, new EventArgs<DrawingAttributeKind>(kind));
            }

            // The initial fill may have changed the list without a final notification for this
            // property, so it is raised once more here.
            OnPropertyChanged(() => IsAnyDrawingAttributes);
        }

        public IGlobalStatus GlobalStatus { get; }

        public ActionCommand<GlobalStatusDrawingAttributeItemViewModel> CloseCommand { get; }

        public ObservableCollection<GlobalStatusDrawingAttributeItemViewModel> GlobalStatusDrawingAttributes { get; }

        public bool IsAnyDrawingAttributes
        {
            get
            {
                // The None placeholder does not count, so a list holding only the placeholder
                // reports false.
                return GlobalStatusDrawingAttributes.Any() && GlobalStatusDrawingAttributes.FirstOrDefault(x => x.DrawingAttributeKind != DrawingAttributeKind.None) != null;
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public IDrawingAttribute.TableSpecificDrawingAttribute TableSpecificDrawingAttribute { get; }

        public IEnumerable<DrawingAttributeKind> AllowedDrawingAttributeKinds { get; set; }

        public IEnumerable<Enum> AllowedTableEnumKinds { get; set; }

        public IRasterImageControlDataKindViewModel RasterImageControlDataKindViewModel => Factory.GetRasterImageControlDataKindViewModel();

        public void Cleanup()
        {
            // Without this, changes to the global table attributes would keep reaching a view
            // model that is no longer shown.
            GlobalStatus.TableDrawingAttributes.Changed -= GlobalStatus_DrawingAttributesChanged;
        }

        private void OnCloseCommandExecute(GlobalStatusDrawingAttributeItemViewModel obj)
        {
            switch (obj.DrawingAttributeKind)
            {
                // other version: case DrawingAttributeKind.Shape: (no such kind here; ShapeAttribute closes as a whole, by the default arm)

                    // var shapeKeyValue = GlobalStatus.TableDrawingAttributes.FirstOrDefault(valuePair => valuePair.Key == obj.DrawingAttributeKind);
                    // if (shapeKeyValue.Value is IDrawingAttribute.IDrawingAttributeFormNeedleData shapeAttributeData)
                    // {
                        // // With more than one Shape item in the list, only the part belonging to
                        // // this item is cleared; with a single Shape item the whole attribute is
                        // // removed.
                        // if (GlobalStatusDrawingAttributes.Count(itemViewModel => itemViewModel.DrawingAttributeKind == DrawingAttributeKind.Shape) > 1)
                        // {
                            // // An item without shape-flag details stands for the shape as a whole,
                            // // so all Shapes bits are cleared and the module region host is
                            // // detached.
                            // if (obj.ItemDetails is not IShapeFlagItemViewModel detailsViewModel)
                            // {
                                // var formFlag = shapeAttributeData.FormFlags & ~FormFlags.Shapes;
                                // shapeAttributeData.CheckAndSetShapeFlags(formFlag);
                                // shapeAttributeData.ModuleRegionHost = null;
                            // }
                            // else
                            // {
                                // // A flag value of 0 has no bits to clear, so the attribute is only
                                // // marked as not to be deleted.
                                // if (detailsViewModel.Value > 0)
                                // {
                                    // var formFlag = shapeAttributeData.FormFlags & ~detailsViewModel.Value;
                                    // shapeAttributeData.CheckAndSetShapeFlags(formFlag);
                                // }
                                // else
                                // {
                                    // shapeAttributeData.DoDelete = false;
                                // }
                            // }

                            // // The changed data is written back under the same key so that the
                            // // Changed event fires and the list refreshes. AddAdditive is used when
                            // // other kinds exist alongside Shape, Add when Shape is the only one.
                            // if (GlobalStatus.TableDrawingAttributes.Any(valuePair => valuePair.Key != DrawingAttributeKind.Shape))
                            // {
                                // GlobalStatus.TableDrawingAttributes.AddAdditive(obj.DrawingAttributeKind, shapeAttributeData);
                            // }
                            // else
                            // {
                                // GlobalStatus.TableDrawingAttributes.Add(obj.DrawingAttributeKind, shapeAttributeData);
                            // }
                        // }
                        // else
                        // {
                            // GlobalStatus.TableDrawingAttributes.Remove(obj.DrawingAttributeKind);
                        // }
                    // }

                    // break;
                // other version: case DrawingAttributeKind.Needle: (no such kind here)
                    // // If no needle data of this type is stored, closing the item does nothing.
                    // if (GlobalStatus.TableDrawingAttributes.TryGetValue(obj.DrawingAttributeKind, out IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData value))
                    // {
                        // if (obj.ItemDetails is ISystemModificationItemViewModel detailsViewModel)
                        // {
                            // // Only the rear bits are cleared when the details name only a rear
                            // // modification.
                            // if (detailsViewModel.Value.Item1 == SystemModificationKind.None && detailsViewModel.Value.Item2 != SystemModificationKind.None)
                            // {
                                // value.Rear &= ~detailsViewModel.Value.Item2;
                            // }
                            // // Only the front bits are cleared when the details name only a front
                            // // modification. Details naming both sides, or neither, change nothing.
                            // if (detailsViewModel.Value.Item1 != SystemModificationKind.None && detailsViewModel.Value.Item2 == SystemModificationKind.None)
                            // {
                                // value.Front &= ~detailsViewModel.Value.Item1;
                            // }

                            // // Once neither side holds a modification, the needle attribute is
                            // // removed entirely instead of being kept empty.
                            // if (value.Front == SystemModificationKind.None && value.Rear == SystemModificationKind.None)
                            // {
                                // GlobalStatus.TableDrawingAttributes.Remove(obj.DrawingAttributeKind);
                            // }
                            // else
                            // {
                                // // Notwendig, um das Event auszulösen
                                // if (GlobalStatus.TableDrawingAttributes.Any(valuePair => valuePair.Key != obj.DrawingAttributeKind))
                                // {
                                    // GlobalStatus.TableDrawingAttributes.AddAdditive(obj.DrawingAttributeKind, value);
                                // }
                                // else
                                // {
                                    // GlobalStatus.TableDrawingAttributes.Add(obj.DrawingAttributeKind, value);
                                // }
                            // }
                        // }
                    // }

                    // break;
                default:
                    // All other kinds have no partial state, so closing an item removes the whole
                    // attribute.
                    GlobalStatus.TableDrawingAttributes.Remove(obj.DrawingAttributeKind);
                    break;
            }
        }

        /// <summary>
        /// Display order of the items. None is first so the placeholder leads the list. A kind
        /// missing here gets index -1 from Array.IndexOf.
        /// </summary>
        private static readonly DrawingAttributeKind[] SortedDrawingAttributeKinds =
        {
            DrawingAttributeKind.None,
            // other version: DrawingAttributeKind.Guide, (no such kind here)
            // other version: DrawingAttributeKind.Track, (no such kind here)
            // other version: DrawingAttributeKind.Selvedge, (no such kind here)
            // other version: DrawingAttributeKind.Detent, (no such kind here)
            // other version: DrawingAttributeKind.Casting, (no such kind here)
            // other version: DrawingAttributeKind.CarrierTransverseMovement, (no such kind here)
            // other version: DrawingAttributeKind.MovableCarrier, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeight, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus1, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus2, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus3, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus4, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus5, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus6, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightMinus7, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus1, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus2, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus3, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus4, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus5, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus6, (no such kind here)
            // other version: DrawingAttributeKind.CarrierHeightPlus7, (no such kind here)
            // other version: DrawingAttributeKind.ThreadFinger, (no such kind here)
            // other version: DrawingAttributeKind.Needle, (no such kind here)
            // other version: DrawingAttributeKind.Brush, (no such kind here)
            // other version: DrawingAttributeKind.Machine, (no such kind here)
            // other version: DrawingAttributeKind.Tube, (no such kind here)
            DrawingAttributeKind.Jacquard,
            // other version: DrawingAttributeKind.Shape, (no such kind here)
            // other version: DrawingAttributeKind.RasterImage, (no such kind here)
            // other version: DrawingAttributeKind.Jumps, (no such kind here)
            // other version: DrawingAttributeKind.RoundingFactor, (no such kind here)
            // other version: DrawingAttributeKind.SinkerTension, (no such kind here)
            // other version: DrawingAttributeKind.WeftInsert, (no such kind here)
            // other version: DrawingAttributeKind.StichLength1_2, (no such kind here)
            // other version: DrawingAttributeKind.StichLength2_3, (no such kind here)
            // other version: DrawingAttributeKind.StichLength4_5, (no such kind here)
            // other version: DrawingAttributeKind.Transfer, (no such kind here)
        };

        private void GlobalStatus_DrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
        {
            if (AllowedDrawingAttributeKinds.Contains(e.Argument) && GlobalStatus.TableDrawingAttributes.ContainsKey(e.Argument))
            {
                // Abbruch bei Abweichung der Parser zur aktuellen Bildschirmtabelle
                if (GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.None &&
                    TableSpecificDrawingAttribute != GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute)
                {
                    return;
                }

                // other version: if (e.Argument == DrawingAttributeKind.StichLength4_5) (no such kind here), else if (e.Argument == DrawingAttributeKind.Needle) (no such kind here)
                // {
                    // GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.StichLength4_5, out var sl45Value);
                    // if (sl45Value != null)
                    // {
                        // // The stitch length 4-5 value is shown only if it, or the first key of its
                        // // short or ushort dictionary, is a kind allowed for this table; otherwise
                        // // any existing item is removed.
                        // if (AllowedTableEnumKinds.Contains(sl45Value))
                        // {
                            // UpdateDrawingAttributeItem(e.Argument);
                        // }
                        // else if (sl45Value is Dictionary<Enum, short?> enumShortValueDictionary && AllowedTableEnumKinds.Contains(enumShortValueDictionary.First().Key)
                            // || sl45Value is Dictionary<Enum, ushort?> enumUshortValueDictionary && AllowedTableEnumKinds.Contains(enumUshortValueDictionary.First().Key))
                        // {
                            // UpdateDrawingAttributeItem(e.Argument);
                        // }
                        // else
                        // {
                            // var item = GlobalStatusDrawingAttributes.FirstOrDefault(item => item.DrawingAttributeKind == e.Argument);
                            // if (item != null)
                            // {
                                // GlobalStatusDrawingAttributes.Remove(item);
                            // }
                        // }
                    // }
                // }
                // else if (e.Argument == DrawingAttributeKind.Needle)
                // {
                    // GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.Needle, out var needleData);
                    // // The needle item is added or updated only when a repository element has the
                    // // same front and rear needle actions as the stored value.
                    // if (needleData is IDrawingAttribute.IDrawingAttributeNeedleActions daNeedleActions && PatternProjectDataViewModel.RepositoryCollectionViewModel.Elements.FirstOrDefault(x => x is INeedleActionRepositoryViewModel repositoryViewModel
                    // && repositoryViewModel.FrontNeedleAction == daNeedleActions.NeedleActionFront && repositoryViewModel.RearNeedleAction == daNeedleActions.NeedleActionRear) != null)
                    // {
                        // UpdateDrawingAttributeItem(e.Argument);
                    // }
                // }
                // else
                {
                    UpdateDrawingAttributeItem(e.Argument);
                }
            }
            else
            {
                var item = GlobalStatusDrawingAttributes.FirstOrDefault(item => item.DrawingAttributeKind == e.Argument);
                if (item != null)
                {
                    GlobalStatusDrawingAttributes.Remove(item);
                }
            }

            // This keeps the list non-empty: a None placeholder stands in when no real kind is
            // shown, and is dropped below as soon as a real item joins it.
            if (GlobalStatusDrawingAttributes == null || !GlobalStatusDrawingAttributes.Any())
            {
                UpdateDrawingAttributeItem(DrawingAttributeKind.None);
            }
            else if (GlobalStatusDrawingAttributes.FirstOrDefault(item => item.DrawingAttributeKind == DrawingAttributeKind.None) != null && GlobalStatusDrawingAttributes.Count > 1)
            {
                GlobalStatusDrawingAttributes.Remove(GlobalStatusDrawingAttributes.FirstOrDefault(item => item.DrawingAttributeKind == DrawingAttributeKind.None));
            }

            OnPropertyChanged(() => IsAnyDrawingAttributes);
        }

        /// <summary>
        /// Ensures at most one item per kind: an existing item is reused rather than duplicated.
        /// </summary>
        private GlobalStatusDrawingAttributeItemViewModel GetDrawingAttributeItemWithCreationIfNotExists(DrawingAttributeKind kind)
        {
            var existItem = GlobalStatusDrawingAttributes.FirstOrDefault(item => item.DrawingAttributeKind.Equals(kind));

            if (existItem != null)
            {
                return existItem;
            }
            return CreateAndAddDrawingAttributeItemViewModel(kind);
        }

        private GlobalStatusDrawingAttributeItemViewModel CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind kind)
        {
            var viewModel = new GlobalStatusDrawingAttributeItemViewModel() { DrawingAttributeKind = kind };

            GlobalStatusDrawingAttributes.Add(viewModel);
            // The list is re-sorted after every addition, so items always appear in the order of
            // SortedDrawingAttributeKinds, whatever order the change events arrive in.
            GlobalStatusDrawingAttributes.Sort(x => Array.IndexOf(SortedDrawingAttributeKinds, x.DrawingAttributeKind));

            return viewModel;
        }
    }
}
