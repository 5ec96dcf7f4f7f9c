/*
 * Picks the control-data area context-menu template for a drawing view. It reads the StateKind of
 * a DrawingViewViewModelBase and tests conditions in order for the pattern-element, expanded and
 * technic view templates. An item that is not such a view model, or a view model that passes no
 * condition, is handed to the base DataTemplateSelector.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class DrawingViewContextMenuCdAreaTemplateSelector : DataTemplateSelector {
		public DataTemplate PatternElementViewCdAreaContextMenuTemplate { get; set; }
 
		public DataTemplate ExpandedViewCdAreaContextMenuTemplate { get; set; }
 
		public DataTemplate TechnicViewCdAreaContextMenuTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item is DrawingViewViewModelBase drawingViewViewModelBase) {
				if(false /* drawingViewViewModelBase.StateData.StateKind == StateKind.PatternElementView (other version) */) {
					return this.PatternElementViewCdAreaContextMenuTemplate;
				}
				// StateData is dereferenced here, so a DrawingViewViewModelBase that reaches this
				// line must have its StateData set.
				StateKind stateKind = drawingViewViewModelBase.StateData.StateKind;
				bool arg;
				if(true /* stateKind != StateKind.ExpandedView (other version) */ && true /* stateKind != StateKind.KnittingActionView (other version) */) {
					arg = false;
				}
				else {
					arg = true;
				}
				if(arg) {
					return this.ExpandedViewCdAreaContextMenuTemplate;
				}
				if(false /* drawingViewViewModelBase.StateData.StateKind == StateKind.TechnicView (other version) */) {
					return this.TechnicViewCdAreaContextMenuTemplate;
				}
			}
			// Both non-drawing-view items and drawing views that match no state condition end up
			// here.
			return base.SelectTemplate(item, container);
		}
	}
}
