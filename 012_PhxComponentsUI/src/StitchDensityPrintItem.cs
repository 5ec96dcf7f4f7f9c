/*
 * Bindable row for a printed stitch density table, holding an index label, a description and
 * optional needle and row values. Each setter stores its value and raises a change notification
 * under the property's name.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI
{
    /// <summary>
    /// This is a special attribute for printing stitch density
    /// </summary>
    public class StitchDensityPrintItem : BindingBase
    {
        private string index;
        public string Index
        {
            get { return this.index; }
            // This notifies even when the value is unchanged, like every other setter in this
            // class.
            set 
            { 
                this.index = value;
                this.OnAutoPropertyChanged("Index");
            }
        }

        private string description;
        public string Description
        {
            get { return this.description; }
            set 
            { 
                this.description = value;
                this.OnAutoPropertyChanged("Description");
            }
        }

        /// <summary>
        /// The value is nullable so a row can leave needles empty; null is stored and notified like
        /// any other value.
        /// </summary>
        private double? needles;
        public double? Needles
        {
            get { return this.needles; }
            set 
            { 
                this.needles = value;
                this.OnAutoPropertyChanged("Needles");
            }
        }

        private double? rows;
        public double? Rows
        {
            get { return this.rows; }
            set 
            { 
                this.rows = value;
                this.OnAutoPropertyChanged("Rows");
            }
        }
    }
}
