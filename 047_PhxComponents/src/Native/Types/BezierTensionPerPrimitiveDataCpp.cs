using Phx.Components.UI.BasicControls.BaseClasses;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Types
{
	/// <summary>
	/// Contains 4 bytes with a float.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
    public class BezierTensionPerPrimitiveDataCpp : BindingBase
    {
        /// <summary>
        /// Gets or sets the tension.
        /// </summary>
        /// <value>
        /// The tension.
        /// </value>
        public float Tension
        {
            // The record is exactly one four-byte float. Adding a field changes its size for every
            // consumer that steps through an array of these records.
            get { return tension; }
            set
            {
                tension = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This is the only field, so it alone decides the record's layout.
        /// </summary>
        private float tension;
    }
}
