/*
 * Groups of four and eight ints as bindable objects on BindingBase: each property reads its own
 * private field, and each setter stores the new value and then calls OnAutoPropertyChanged without
 * comparing it to the old one.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
    /// <summary>
    /// Four independent ints named M1 to M4, single-digit names unlike the two-digit scheme of
    /// Int8Cpp; all start at 0.
    /// </summary>
    public class Int4Cpp : BindingBase
    {
        private int m1;
        private int m2;
        private int m3;
        private int m4;

        public int M1
        {
            get => m1;
            set
            {
                // The store happens before OnAutoPropertyChanged, so anything reading M1 during
                // that call sees the new value; any int, negative included, is accepted.
                m1 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M2
        {
            get => m2;
            set
            {
                m2 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M3
        {
            get => m3;
            set
            {
                m3 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M4
        {
            get => m4;
            set
            {
                m4 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Eight independent ints named M11 to M14 and M21 to M24, matching the member names of
    /// Float8Cpp but with int storage; a new instance holds all zeros.
    /// </summary>
    public class Int8Cpp : BindingBase
    {
        private int m11;
        private int m12;
        private int m13;
        private int m14;
        private int m21;
        private int m22;
        private int m23;
        private int m24;

        public int M11
        {
            get => m11;
            set
            {
                m11 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M12
        {
            get => m12;
            set
            {
                m12 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M13
        {
            get => m13;
            set
            {
                m13 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M14
        {
            get => m14;
            set
            {
                m14 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M21
        {
            get => m21;
            set
            {
                m21 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M22
        {
            get => m22;
            set
            {
                m22 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M23
        {
            get => m23;
            set
            {
                m23 = value;
                OnAutoPropertyChanged();
            }
        }

        public int M24
        {
            get => m24;
            set
            {
                // Last setter of the group, with the same store-then-notify order as the others.
                m24 = value;
                OnAutoPropertyChanged();
            }
        }
    }
}
