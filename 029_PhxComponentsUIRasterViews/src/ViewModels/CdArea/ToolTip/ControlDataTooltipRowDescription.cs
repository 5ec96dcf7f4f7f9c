/*
 * Tooltip row description like the jacquard row variant, which adds a visible row number, a stroke
 * number and SintralRowNo; only RowNumberVisual can never be null.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip {
	/// <summary>
	/// Klasse welche zur Beschreibung der Zeile im Tooltip des Rasterwidgets verwendet wird.
	/// </summary>
	class ControlDataTooltipRowDescription : BindingBase, IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged {
		/// <summary>
		/// The last three parameters are optional and default to null, so callers that leave them
		/// out get null in those properties.
		/// </summary>
		public ControlDataTooltipRowDescription(int? rowNumber, uint rowUid, int rowNumberVisual, int? strokeNumber = null, int? jacquardNumber = null, int? sintralRowNo = null) {
			RowNumber = rowNumber;
			// Same rule as the jacquard row: the uid is kept only if the ScientificMethod right is
			// granted when the object is built.
			RowUid = AccessSecurity.IsRightGranted(SecurityRights.ScientificMethod) ? rowUid : null;
			RowNumberVisual = rowNumberVisual;
			StrokeNumber = strokeNumber;
			JacquardNumber = jacquardNumber;
			SintralRowNo = sintralRowNo;
		}

		public int? RowNumber { get; set; }

		public uint? RowUid { get; set; }

		public int RowNumberVisual { get; set; }

		public int? StrokeNumber { get; set; }

		public int? JacquardNumber { get; set; }

		public int? SintralRowNo { get; set; }

		/// <summary>
		/// Both interface methods do nothing.
		/// </summary>
		public void Cleanup() {
		}

		public void ChangeLanguage() {
		}
	}
}
