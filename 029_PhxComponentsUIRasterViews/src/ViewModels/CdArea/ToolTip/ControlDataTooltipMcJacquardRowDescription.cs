/*
 * Row description data for the raster widget tooltip, holding a row number, a row uid and a
 * jacquard number.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip {
	/// <summary>
	/// Klasse welche zur Beschreibung der Zeile im Tooltip des Rasterwidgets verwendet wird.
	/// </summary>
	class ControlDataTooltipMcJacquardRowDescription : BindingBase, IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged {
		public ControlDataTooltipMcJacquardRowDescription(int? rowNumber, uint rowUid, int? jacquardNumber) {
			RowNumber = rowNumber;
			// The uid is checked against the ScientificMethod right only here, at construction;
			// without the right it stays null, and a later grant does not fill it in.
			RowUid = AccessSecurity.IsRightGranted(SecurityRights.ScientificMethod) ? rowUid : null;
			JacquardNumber = jacquardNumber;
		}

		public int? RowNumber { get; set; }

		public uint? RowUid { get; set; }

		public int? JacquardNumber { get; set; }

		/// <summary>
		/// Both interface methods do nothing.
		/// </summary>
		public void Cleanup() {
		}

		public void ChangeLanguage() {
		}
	}
}
