using Phx.Components.UI.BasicControls.BaseClasses;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Types
{
	/// <summary>
	/// Display options.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DisplayOptionsCpp : BindingBase
	{
		/// <summary>
		/// Gets or sets the show yarn texture.
		/// </summary>
		/// <value>
		/// The show yarn texture.
		/// </value>
		public bool ShowYarnTexture
        {
            // All switches are bools with the default marshaling. The field order below, not this
            // property order, decides the layout.
            get { return showYarnTexture; }
            set
            {
                showYarnTexture = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show multisampling.
        /// </summary>
        /// <value>
        /// The show multisampling.
        /// </value>
        public bool ShowMultisampling
        {
            get { return showMultisampling; }
            set
            {
                showMultisampling = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show lines.
        /// </summary>
        /// <value>
        /// The show lines.
        /// </value>
        public bool ShowLines
        {
            get { return showLines; }
            set
            {
                showLines = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show crosses.
        /// </summary>
        /// <value>
        /// The show crosses.
        /// </value>
        public bool ShowCrosses
        {
            get { return showCrosses; }
            set
            {
                showCrosses = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show stitches.
        /// </summary>
        /// <value>
        /// The show stitches.
        /// </value>
        public bool ShowStitches
        {
            get { return showStitches; }
            set
            {
                showStitches = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces.
        /// </summary>
        /// <value>
        /// The show forces.
        /// </value>
        public bool ShowForces
        {
            get { return showForces; }
            set
            {
                showForces = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show normals.
        /// </summary>
        /// <value>
        /// The show normals.
        /// </value>
        public bool ShowNormals
        {
            get { return showNormals; }
            set
            {
                showNormals = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show stitch distortion.
        /// </summary>
        /// <value>
        /// The show stitch distortion.
        /// </value>
        public bool ShowStitchDistortion
        {
            get { return showStitchDistortion; }
            set
            {
                showStitchDistortion = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show dropped stitches.
        /// </summary>
        /// <value>
        /// The show dropped stitches.
        /// </value>
        public bool ShowDroppedStitches
        {
            get { return showDroppedStitches; }
            set
            {
                showDroppedStitches = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show yarn carrier colors.
        /// </summary>
        /// <value>
        /// The show yarn carrier colors.
        /// </value>
        public bool ShowYarnCarrierColors
        {
            get { return showYarnCarrierColors; }
            set
            {
                showYarnCarrierColors = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the draw thread should regullarly draw or wait until a change occured (pulled by other threads, or something)
        /// </summary>
        public bool PullDrawThread
        {
            // Like the other switches, this raises a notification on every set. Bound views see a
            // change even when the same value is assigned again.
            get { return pullDrawThread; }
            set
            {
                pullDrawThread = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show protection rows.
        /// </summary>
        /// <value>
        /// The show protection rows.
        /// </value>
        public bool ShowProtectionRows
        {
            get { return showProtectionRows; }
            set
            {
                showProtectionRows = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show knit in.
        /// </summary>
        /// <value>
        /// The show knit in.
        /// </value>
        public bool ShowKnitIn
        {
            get { return showKnitIn; }
            set
            {
                showKnitIn = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show knit out.
        /// </summary>
        /// <value>
        /// The show knit out.
        /// </value>
        public bool ShowKnitOut
        {
            get { return showKnitOut; }
            set
            {
                showKnitOut = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show DxfShape.
        /// </summary>
        /// <value>
        /// The show DxfShape.
        /// </value>
        public bool ShowDxfShape
        {
            get { return showDxfShape; }
            set
            {
                showDxfShape = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces Point.
        /// </summary>
        /// <value>
        /// The show forces Point.
        /// </value>
        public bool ShowForcesPoint
        {
            get { return showForcesPoint; }
            set
            {
                showForcesPoint = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces torsion.
        /// </summary>
        /// <value>
        /// The show forces torsion.
        /// </value>
        public bool ShowForcesTorsion
        {
            get { return showForcesTorsion; }
            set
            {
                showForcesTorsion = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces float left.
        /// </summary>
        /// <value>
        /// The show forces float left.
        /// </value>
        public bool ShowForcesFloatLeft
        {
            get { return showForcesFloatLeft; }
            set
            {
                showForcesFloatLeft = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces float right.
        /// </summary>
        /// <value>
        /// The show forces float right.
        /// </value>
        public bool ShowForcesFloatRight
        {
            get { return showForcesFloatRight; }
            set
            {
                showForcesFloatRight = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces loop lower.
        /// </summary>
        /// <value>
        /// The show forces loop lower.
        /// </value>
        public bool ShowForcesLoopLower
        {
            get { return showForcesLoopLower; }
            set
            {
                showForcesLoopLower = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the show forces loop upper.
        /// </summary>
        /// <value>
        /// The show forces loop upper.
        /// </value>
        public bool ShowForcesLoopUpper
        {
            get { return showForcesLoopUpper; }
            set
            {
                showForcesLoopUpper = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the switch tessellation factor and density.
        /// </summary>
        /// <value>
        /// The switch tessellation factor and density.
        /// </value>
        public bool SwitchTessellationFactorAndDensity
        {
            // This switch only stores the request. It does not exchange CTessellationLineFactor
            // and CTessellationLineDensity in ConstantBufferCpp.
            get { return switchTessellationFactorAndDensity; }
            set
            {
                switchTessellationFactorAndDensity = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the pad2.
        /// </summary>
        /// <value>
        /// The pad2.
        /// </value>
        public bool Pad2
        {
            // Pad2 and Pad3 are placeholders in the layout. Removing them moves displayMode.
            get { return pad2; }
            set
            {
                pad2 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the pad3.
        /// </summary>
        /// <value>
        /// The pad3.
        /// </value>
        public bool Pad3
        {
            get { return pad3; }
            set
            {
                pad3 = value;
                OnAutoPropertyChanged();
            }
        }

		/// <summary>
		/// Gets or sets the display mode.
		/// </summary>
		/// <value>
		/// The display mode.
		/// </value>
		public DisplayModeCpp DisplayMode
		{
			// The type DisplayModeCpp comes last in the field order. Its size decides the end of
			// the record.
			get { return displayMode; }
			set
			{
				displayMode = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// The field order sets the layout: twenty-four bools, then displayMode. Add new switches
		/// in place of a pad, or match the change on the reading side.
		/// </summary>
		private bool showYarnTexture;
		private bool showMultisampling;
        private bool showLines;
		private bool showCrosses;
		private bool showStitches;
		private bool showForces;
		private bool showNormals;
		private bool showStitchDistortion;
		private bool showDroppedStitches;
		private bool showYarnCarrierColors;
		private bool pullDrawThread;
		private bool showProtectionRows;
		private bool showKnitIn;
		private bool showKnitOut;
		private bool showDxfShape;
		private bool showForcesPoint;
		private bool showForcesTorsion;
		private bool showForcesFloatLeft;
		private bool showForcesFloatRight;
		private bool showForcesLoopLower;
		private bool showForcesLoopUpper;
		private bool switchTessellationFactorAndDensity;
		private bool pad2;
		private bool pad3;
		private DisplayModeCpp displayMode;
	}
}
