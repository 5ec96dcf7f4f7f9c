// Stand-in for the event arguments of the Actipro pan pad (ActiproSoftware.Windows.Controls.Navigation
// .Primitives): the offset of the pan from the pad's centre, as the ribbon's pan pad commands read it.
using System;

namespace ActiproSoftware.Windows.Controls.Navigation.Primitives
{
    public class PanEventArgs : EventArgs
    {
        public PanEventArgs(double xOffset, double yOffset)
        {
            XOffset = xOffset;
            YOffset = yOffset;
        }

        public double XOffset { get; }

        public double YOffset { get; }
    }
}
