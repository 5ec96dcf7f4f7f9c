/*
 * Holds one primitive's Bezier data as a sequentially laid-out object: two Vector4 clip planes
 * followed by nine four-byte scalars, which gives 16 + 16 + 9 × 4 = 68 bytes, matching the
 * summary. Each public property reads or writes one private field. Every setter stores the value
 * first and then calls BindingBase's OnAutoPropertyChanged, so that call runs after the field
 * already holds the new value. The order of the private fields at the bottom fixes the layout, not
 * the order of the properties.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Runtime.InteropServices;
using System.Numerics;

namespace Phx.Components.Native.Types
{
    /// <summary>
    /// Contains 68 bytes with 2 Vector4 and 9 four-byte values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class BezierPerPrimitiveDataCpp : BindingBase
    {
        /// <summary>
        /// Gets or sets the clip plane0.
        /// </summary>
        /// <value>
        /// The clip plane0.
        /// </value>
        public Vector4 ClipPlane0
        {
            get { return clipPlane0; }
            set
            {
                // There is no equality check, so assigning the value the field already holds still
                // calls OnAutoPropertyChanged.
                clipPlane0 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// ClipPlane1 is the second 16-byte Vector4. Together with ClipPlane0 it takes the first 32
        /// bytes of the field block.
        /// </summary>
        public Vector4 ClipPlane1
        {
            get { return clipPlane1; }
            set
            {
                clipPlane1 = value;
                OnAutoPropertyChanged();
            }
        }

        public float OriginalD0
        {
            get { return originalD0; }
            set
            {
                originalD0 = value;
                OnAutoPropertyChanged();
            }
        }

        public float OriginalD1
        {
            get { return originalD1; }
            set
            {
                originalD1 = value;
                OnAutoPropertyChanged();
            }
        }

        public float RefLength0
        {
            get { return refLength0; }
            set
            {
                refLength0 = value;
                OnAutoPropertyChanged();
            }
        }

        public float RefLength1
        {
            get { return refLength1; }
            set
            {
                refLength1 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This property is a signed int, unlike the two uint fields at the end. Every scalar here
        /// occupies one four-byte slot.
        /// </summary>
        public int ClipPartnerIndex0
        {
            get { return clipPartnerIndex0; }
            set
            {
                clipPartnerIndex0 = value;
                OnAutoPropertyChanged();
            }
        }

        public int ClipPartnerIndex1
        {
            get { return clipPartnerIndex1; }
            set
            {
                clipPartnerIndex1 = value;
                OnAutoPropertyChanged();
            }
        }

        public float BaseLength
        {
            get { return baseLength; }
            set
            {
                baseLength = value;
                OnAutoPropertyChanged();
            }
        }

        public uint BaseLengthOver128
        {
            get { return baseLengthOver128; }
            set
            {
                baseLengthOver128 = value;
                OnAutoPropertyChanged();
            }
        }

        public uint FlagsAndKeIndex
        {
            get { return flagsAndKeIndex; }
            set
            {
                flagsAndKeIndex = value;
                OnAutoPropertyChanged();
            }
        }

        // This is just to be sure that the data is consecutive in memory
        private Vector4 clipPlane0;
        private Vector4 clipPlane1;
        /// <summary>
        /// The nine four-byte scalars start here, at offset 32 counted from clipPlane0, and run to
        /// 32 + 36 = 68.
        /// </summary>
        private float originalD0;
        private float originalD1;
        private float refLength0;
        private float refLength1;
        private int clipPartnerIndex0;
        private int clipPartnerIndex1;
        private float baseLength;
        /// <summary>
        /// Sequential layout keeps declared order, so swapping any two of these fields changes
        /// which slot each value occupies while the total stays 68 bytes.
        /// </summary>
        private uint baseLengthOver128;
        private uint flagsAndKeIndex;
    }
}
