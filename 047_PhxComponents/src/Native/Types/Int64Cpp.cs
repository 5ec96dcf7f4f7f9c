/*
 * Groups eight Int8Cpp values, M11–M14 and M21–M24, in one sequentially laid-out object;
 * ConstantBufferCpp uses it as the type of YarnCarrierRenderingOrder. Each property forwards to
 * one private field, and each setter stores the value before calling BindingBase's
 * OnAutoPropertyChanged. The order of the private fields at the bottom, not the order of the
 * properties, decides the layout.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Types
{
    /// <summary>
    /// Contains eight Int8Cpp rows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class Int64Cpp : BindingBase
    {       
        public Int8Cpp M11
        {
            get { return m11; }
            // The setter accepts any instance, including null, with no check. After a null
            // assignment the getter returns null.
            set
            {
                m11 = value;
                OnAutoPropertyChanged();
            }
        }

        public Int8Cpp M12
        {
            get { return m12; }
            set
            {
                m12 = value;
                OnAutoPropertyChanged();
            }
        }

        public Int8Cpp M13
        {
            get { return m13; }
            set
            {
                m13 = value;
                OnAutoPropertyChanged();
            }
        }

        public Int8Cpp M14
        {
            get { return m14; }
            set
            {
                m14 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The second group of four starts here. The names switch from M1x to M2x, but the fields
        /// continue directly in the same sequence.
        /// </summary>
        public Int8Cpp M21
        {
            get { return m21; }
            set
            {
                m21 = value;
                OnAutoPropertyChanged();
            }
        }

        public Int8Cpp M22
        {
            get { return m22; }
            set
            {
                m22 = value;
                OnAutoPropertyChanged();
            }
        }

        public Int8Cpp M23
        {
            get { return m23; }
            set
            {
                m23 = value;
                OnAutoPropertyChanged();
            }
        }

        public Int8Cpp M24
        {
            get { return m24; }
            set
            {
                m24 = value;
                OnAutoPropertyChanged();
            }
        }

        // For the fields we want to keep the same memory layout with DX10 
        private Int8Cpp m11 = new Int8Cpp();
        /// <summary>
        /// Like m11, each field starts as a fresh Int8Cpp. Every getter on a new Int64Cpp therefore
        /// returns a non-null value until a setter replaces it.
        /// </summary>
        private Int8Cpp m12 = new Int8Cpp();
        private Int8Cpp m13 = new Int8Cpp();
        private Int8Cpp m14 = new Int8Cpp();
        private Int8Cpp m21 = new Int8Cpp();
        private Int8Cpp m22 = new Int8Cpp();
        private Int8Cpp m23 = new Int8Cpp();
        private Int8Cpp m24 = new Int8Cpp();
    }
}
