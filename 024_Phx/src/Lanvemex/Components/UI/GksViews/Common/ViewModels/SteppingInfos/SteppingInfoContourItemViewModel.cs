/*
 * Turns one contour shape line into a multi-line stepping text, and keeps a selection flag in step
 * with the application-wide shape line selection. The constructor subscribes to the line's
 * fade-out, bind-off, narrowing and widening view models, to its mark collection and to each mark.
 * Every change from any of them rebuilds the whole text from scratch. Selection runs both ways:
 * setting IsSelected writes the line into or out of the global selected list, and a change of that
 * list sets IsSelected again. Cleanup undoes the subscriptions and must be called before an item
 * is discarded, because the global selection service otherwise keeps the item alive through its
 * event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos
{
    public class SteppingInfoContourItemViewModel : BindingBase
    {
        #region Fields

        private bool isSelected;
        private string steppingDeclaration;
        private string steppingDescription;
        /// <summary>
        /// The line this item describes; every subscription and every part of the text comes from
        /// it.
        /// </summary>
        private ITableItemShapeLineViewModel tableItemShapeLineViewModel;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The field is set before AttachEvents because AttachEvents reads it, and the text is
        /// built last so the first description already reflects the line's current state; the
        /// declaration is stored as given and is not part of the built text.
        /// </summary>
        public SteppingInfoContourItemViewModel(ITableItemShapeLineViewModel tableItemShapeLineViewModel, string declaration)
        {
            this.tableItemShapeLineViewModel = tableItemShapeLineViewModel;
            AttachEvents();
            steppingDeclaration = declaration;
            RebuildSteppingDescription();
        }

        #endregion

        #region PROPERTIES

        public ITableItemShapeLineViewModel TableItemShapeLineViewModel
        {
            get => tableItemShapeLineViewModel;
            set
            {
                // Compares with Equals rather than by reference, so assigning an equal line
                // changes nothing and raises no notification.
                if(value.Equals(tableItemShapeLineViewModel)) return;
                tableItemShapeLineViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public string SteppingDeclaration
        {
            get => steppingDeclaration;
            set
            {
                if(value == steppingDeclaration) return;
                steppingDeclaration = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if(value == isSelected) return;
                isSelected = value;
                OnAutoPropertyChanged();

                // The selected list is copied, edited and assigned back as a whole rather than
                // changed in place. If the service reports that assignment back, the handler below
                // sets IsSelected to the value it already has, and the equality check at the top
                // of this setter returns, which ends the round trip.
                var selectedElements = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLineViewModels;
                var list = selectedElements.SelectedItems.ToList();
                if(isSelected)
                {
                    // The line is already selected, so returning here skips the assignment: the
                    // service sees no change and no duplicate is added.
                    if(list.Contains(TableItemShapeLineViewModel)) return;
                    list.Add(TableItemShapeLineViewModel);
                }
                else
                {
                    // Remove on a line that is not in the list does nothing, and the unchanged
                    // list is still assigned back.
                    list.Remove(TableItemShapeLineViewModel);
                }

                selectedElements.SelectedItems = list;
            }
        }

        public string SteppingDescription
        {
            get => steppingDescription;
            set
            {
                if(steppingDescription == value) return;
                steppingDescription = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion


        /// <summary>
        /// The two strings are cleared through their fields, so no property change is raised for
        /// them.
        /// </summary>
        public void Cleanup()
        {
            steppingDescription = null;
            steppingDeclaration = null;

            this.tableItemShapeLineViewModel.FadeOutViewModel.ItemChanged -= FadeOutViewModelOnItemChanged;
            this.tableItemShapeLineViewModel.BindOffViewModel.ItemChanged -= BindOffViewModelOnItemChanged;
            this.tableItemShapeLineViewModel.NarrowingViewModel.ItemChanged -= NarrowingViewModelOnItemChanged;
            this.tableItemShapeLineViewModel.WideningViewModel.ItemChanged -= WideningViewModelOnItemChanged;

            this.tableItemShapeLineViewModel.TableItemShapeMarkCollection.RemoveCollectionChanged(TableItemShapeMarkCollection_OnCollectionChanged);
            // Only marks present now are detached. A mark added after construction is subscribed
            // by the collection handler, so it is detached here as well.
            foreach(var tableItemShapeMarkViewModel in this.tableItemShapeLineViewModel.TableItemShapeMarkCollection)
            {
                tableItemShapeMarkViewModel.ItemChanged -= this.TableItemShapeMarkViewModelOnItemChanged;
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -= SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged;
        }

        /// <summary>
        /// Rebuilds the whole text so that module names are looked up again.
        /// </summary>
        public void OnLanguageChanged()
        {
            RebuildSteppingDescription();
        }

        private void AttachEvents()
        {
            this.tableItemShapeLineViewModel.FadeOutViewModel.ItemChanged += FadeOutViewModelOnItemChanged;
            this.tableItemShapeLineViewModel.BindOffViewModel.ItemChanged += BindOffViewModelOnItemChanged;
            this.tableItemShapeLineViewModel.NarrowingViewModel.ItemChanged += NarrowingViewModelOnItemChanged;
            this.tableItemShapeLineViewModel.WideningViewModel.ItemChanged += WideningViewModelOnItemChanged;

            // The collection is subscribed first and each present mark after it; marks added later
            // are wired by the collection handler.
            this.tableItemShapeLineViewModel.TableItemShapeMarkCollection.AddCollectionChanged(TableItemShapeMarkCollection_OnCollectionChanged);
            foreach(var tableItemShapeMarkViewModel in this.tableItemShapeLineViewModel.TableItemShapeMarkCollection)
            {
                tableItemShapeMarkViewModel.ItemChanged += this.TableItemShapeMarkViewModelOnItemChanged;
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged;
        }

        /// <summary>
        /// Any collection change, whatever its action, re-wires all current marks and rebuilds the
        /// text. Removing before adding keeps exactly one subscription per mark: with marks A and B
        /// already wired and C added, A and B end with one handler each and C gains its first.
        /// </summary>
        private void TableItemShapeMarkCollection_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach(var tableItemShapeMarkViewModel in this.tableItemShapeLineViewModel.TableItemShapeMarkCollection)
            {
                tableItemShapeMarkViewModel.ItemChanged -= this.TableItemShapeMarkViewModelOnItemChanged;
                tableItemShapeMarkViewModel.ItemChanged += this.TableItemShapeMarkViewModelOnItemChanged;
            }

            RebuildSteppingDescription();
        }

        private void RebuildSteppingDescription()
        {
            SteppingDescription = BuildSteppingDescription();
        }

        /// <summary>
        /// Which mark property changed is not looked at; any change rebuilds the text.
        /// </summary>
        private void TableItemShapeMarkViewModelOnItemChanged(object sender, EventArgs<TableItemRefShapeMarkProperties> eventArgs)
        {
            RebuildSteppingDescription();
        }

        private void FadeOutViewModelOnItemChanged(object sender, EventArgs<FadeOutRefProperties> eventArgs)
        {
            // Only a sender of the expected view model type triggers a rebuild, and the changed
            // property is ignored; the three handlers below follow the same rule.
            if(sender is not IFadeOutRefViewModel fadeOutRefViewModel) return;
            RebuildSteppingDescription();
        }

        private void WideningViewModelOnItemChanged(object sender, EventArgs<WideningRefProperties> eventArgs)
        {
            if(sender is not IWideningRefViewModel wideningRefViewModel) return;
            RebuildSteppingDescription();
        }

        private void NarrowingViewModelOnItemChanged(object sender, EventArgs<NarrowingRefProperties> eventArgs)
        {
            if(sender is not INarrowingRefViewModel narrowingRefViewModel) return;
            RebuildSteppingDescription();
        }

        private void BindOffViewModelOnItemChanged(object sender, EventArgs<BindOffRefProperties> eventArgs)
        {
            if(sender is not IBindOffRefViewModel bindOffRefViewModel) return;
            RebuildSteppingDescription();
        }

        /// <summary>
        /// Recomputes membership from the whole new selection using Equals, so the flag becomes
        /// false for any selection that lacks this line, an empty one included.
        /// </summary>
        private void SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged(object sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            this.IsSelected = eventArgs.Argument.Any(m => m.Equals(this.TableItemShapeLineViewModel));
        }

        /// <summary>
        /// Builds the text in a fixed order: the fade-out part, then one part chosen by the line's
        /// function type, then one block per mark. Each part after the fade-out starts with a
        /// newline, so when the fade-out width is zero the text begins with a newline, and a line
        /// with none of the parts yields an empty string.
        /// </summary>
        private string BuildSteppingDescription()
        {
            var result = new StringBuilder();
            // These casts supply the filling key and its default for the module name lookups
            // below.
            var narrowingRefViewModel = this.tableItemShapeLineViewModel.NarrowingViewModel as IFillingKnittingElement;
            var wideningRefViewModel = this.tableItemShapeLineViewModel.WideningViewModel as IFillingKnittingElement;
            var bindOffRefViewModel = this.tableItemShapeLineViewModel.BindOffViewModel as IFillingKnittingElement;
            var fadeOutRefViewModel = this.tableItemShapeLineViewModel.FadeOutViewModel as IFillingKnittingElement;

            // A null Width falls back to the default width. With Width null, DefaultWidth 3 and a
            // module named Rib, this part reads "\3  Rib"; a resulting width of 0 leaves the
            // fade-out part out.
            var fadeOutWidth = this.tableItemShapeLineViewModel.FadeOutViewModel.Width ?? this.tableItemShapeLineViewModel.FadeOutViewModel.DefaultWidth;
            if(fadeOutWidth != 0)
            {
                result.Append("\\");
                result.Append(fadeOutWidth);
                result.Append("  ");
                result.Append(this.GetModuleName(fadeOutRefViewModel.FillingUnionKeyOrId ?? fadeOutRefViewModel.DefaultFillingUnionKeyOrId));
            }

            // Function types without a case below add nothing here.
            switch(this.tableItemShapeLineViewModel.ShapeLineFunctionType)
            {
                case ShapeLineFunctionType.Narrowing:
                    // A narrowing is described only for a line running to negative X with a
                    // non-zero height. A line with X -4 and Y 6 qualifies, while a flat line with
                    // Y 0 or any line to positive X adds nothing.
                    if(this.tableItemShapeLineViewModel.LineSizeXInStitches < 0 && this.tableItemShapeLineViewModel.LineSizeYInStitches != 0)
                    {
                        result.Append("\n");
                        var narrowingWidth = this.tableItemShapeLineViewModel.NarrowingViewModel.Width ?? this.tableItemShapeLineViewModel.NarrowingViewModel.DefaultWidth;
                        var shapeNarrowingLook = this.tableItemShapeLineViewModel.NarrowingViewModel.ShapeNarrowingLook ?? this.tableItemShapeLineViewModel.NarrowingViewModel.DefaultShapeNarrowingLook;
                        if(false /* other version: shapeNarrowingLook.Equals(ShapeNarrowingLook.TransverseFadeOutUpwards) (ShapeNarrowingLook holds no TransverseFadeOutUpwards) */)
                        {
                            result.Append(@"<¯>" + narrowingWidth);
                        }
                        else
                        {
                            result.Append(@"<_>" + narrowingWidth);
                        }

                        result.Append("  ");
                        result.Append(this.GetModuleName(narrowingRefViewModel.FillingUnionKeyOrId ?? narrowingRefViewModel.DefaultFillingUnionKeyOrId));
                    }

                    break;
                case ShapeLineFunctionType.Widening:
                    // Widening mirrors narrowing but needs positive X. X 5 and Y 8 with width 2
                    // appends a new line reading "\/2", then two spaces and the module name.
                    if(this.tableItemShapeLineViewModel.LineSizeXInStitches > 0 && this.tableItemShapeLineViewModel.LineSizeYInStitches != 0)
                    {
                        result.Append("\n");
                        var wideningWidth = this.tableItemShapeLineViewModel.WideningViewModel.Width ?? this.tableItemShapeLineViewModel.WideningViewModel.DefaultWidth;
                        result.Append(@"\/" + wideningWidth);
                        result.Append("  ");
                        result.Append(this.GetModuleName(wideningRefViewModel.FillingUnionKeyOrId ?? wideningRefViewModel.DefaultFillingUnionKeyOrId));
                    }

                    break;
                // A bind-off line is described whatever its size and carries no width.
                case ShapeLineFunctionType.BindOff:
                    result.Append("\n");
                    result.Append("==  ");
                    result.Append(this.GetModuleName(bindOffRefViewModel.FillingUnionKeyOrId ?? bindOffRefViewModel.DefaultFillingUnionKeyOrId));
                    break;
                // case ShapeLineFunctionType.LineMarker: (other version: ShapeLineFunctionType holds no LineMarker)
                    // //leer
                    // break;
                // case ShapeLineFunctionType.GlueMarker: (other version: ShapeLineFunctionType holds no GlueMarker)
                    // //leer
                    // break;
                // case ShapeLineFunctionType.Casting: (other version: ShapeLineFunctionType holds no Casting)
                    // //leer
                    // break;
                // case ShapeLineFunctionType.Stretching: (other version: ShapeLineFunctionType holds no Stretching)
                    // //leer
                    // break;
                // case ShapeLineFunctionType.None: (other version: ShapeLineFunctionType holds no None)
                    // //leer
                    // break;
            }

            // Each mark adds two lines: a marker symbol with the module name of the mark's
            // knitting element, then an indented offset line. An offset of 3 and -2 stitches gives
            // "  X: 3  Y:-2".
            foreach(var markerItem in this.tableItemShapeLineViewModel.TableItemShapeMarkCollection)
            {
                result.Append("\n");
                result.Append(false /* other version: markerItem.PositionAtShapeLine.Equals(ShapeMarkLinePos.OnLift) (ShapeMarkLinePos holds no OnLift) */ ? "●→  " : "→●  ");
                result.Append(this.GetModuleName(markerItem.KnittingElement));
                result.Append("\n  ");
                result.AppendFormat("X: {0}  Y:{1}", markerItem.OffsetInStitchesAtShapeLine.X, markerItem.OffsetInStitchesAtShapeLine.Y);
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns an empty string for a missing key or a key whose Id is Guid.Empty, without any
        /// repository lookup. Otherwise it asks the pattern project's repository collection and
        /// returns the item's Name, or null when no item is found; appending that null to the
        /// StringBuilder adds nothing.
        /// </summary>
        private string GetModuleName(UnionKeKeyOrId? fillingUnionKeyOrId)
        {
            if(fillingUnionKeyOrId is not null)
            {
                if(fillingUnionKeyOrId.Value.Id != Guid.Empty)
                {
                    var knittingActionItemViewModel = this.tableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(fillingUnionKeyOrId.Value);
                    return knittingActionItemViewModel?.Name;
                }
            }

            return string.Empty;
        }
    }
}
