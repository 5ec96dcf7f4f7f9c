/*
 * Pairs two floats, X and Y; each setter stores its value and calls OnAutoPropertyChanged every
 * time, with no equality check.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
	public class ExportVectorCpp : BindingBase
	{
		private float x;
		private float y;

		public float X
		{
			get { return x; }
			set
			{
				x = value;
				OnAutoPropertyChanged();
			}
		}
		public float Y
		{
			get { return y; }
			set
			{
				y = value;
				OnAutoPropertyChanged();
			}
		}
	}
}
