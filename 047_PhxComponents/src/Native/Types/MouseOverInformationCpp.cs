/*
 * Exposes what the pointer is over as bindable properties: an index, a type, and a column and row
 * position, all starting at zero or the enum default.
 */
using System;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
    public class MouseOverInformationCpp : BindingBase
    {
        private int index = 0;

        public int Index
        {
            get { return index; }
            // Unlike the GPU memory counters, these setters raise a change notification on every
            // assignment, even when the value is unchanged.
            set
            {
                index = value;
                OnAutoPropertyChanged(nameof(Index));
            }
        }

        private MouseOverTypeCpp type;

        public MouseOverTypeCpp Type
        {
            get { return type; }
            set
            {
                type = value;
                OnAutoPropertyChanged(nameof(Type));
            }
        }

        private int positionColumn = 0;

        public int Position_Column
        {
            get { return positionColumn; }
            set
            {
                positionColumn = value;
                OnAutoPropertyChanged(nameof(Position_Column));
            }
        }

        private int positionRow = 0;

        public int Position_Row
        {
            get { return positionRow; }
            set
            {
                positionRow = value;
                OnAutoPropertyChanged(nameof(Position_Row));
            }
        }
    }
}
