using System;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Change event arguments for the control data object
    /// </summary>
    internal class ControlDataChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets of sets the changed data object
        /// </summary>
        public ControlDataKind DataObject { get; set; }
    }
}
