/*
 * Pairs a display name with a wheel number as a mutable value type, so each copy is independent. A
 * default instance has a null name and number zero.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BasicDialogs;
using Phx.Components.UI.VmControls.Pattern.PlaitPatternEditorView.Parts;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties.YarnWheelMeasure;
using Phx.CpsClientModule.Client.Contracts;
using Phx.CpsClientModule.Client.DataContracts;
using Phx.CpsClientModule.Client.ViewModel.ProjectRelated;
using Phx.Framework;
using Phx.Framework.MVVM;
using Dalranix.Sys;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties
{
    public struct YarnMeasureWheelInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// The byte type limits the number to 0–255.
        /// </summary>
        public byte YarnMeasureWheelNumber { get; set; }
    }
}
