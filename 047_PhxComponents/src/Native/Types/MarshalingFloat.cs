/*
 * Holds groups of eight and sixteen floats as bindable objects derived from BindingBase. Every
 * property is a plain get/set pair over its own private field, and each setter writes the field
 * and then calls OnAutoPropertyChanged, the only BindingBase member this code uses. No property
 * depends on another, so values can be set in any order, and no setter checks range, NaN or
 * infinity.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
    

    /// <summary>
    /// Eight independent float values named M11 to M14 and M21 to M24; a new instance has all of
    /// them at 0 because the fields are never initialised.
    /// </summary>
    public class Float8Cpp : BindingBase
    {
        /// <summary>
        /// Each backing field is touched only by its own property, so reading a field gives what
        /// that property last stored.
        /// </summary>
        private float m11;
        private float m12;
        private float m13;
        private float m14;
        private float m21;
        private float m22;
        private float m23;
        private float m24;

        public float M11
        {
            get => m11;
            set
            {
                // The field is written before OnAutoPropertyChanged runs, so code reacting to that
                // call and reading M11 gets the new value. Assigning the same value again still
                // makes the call, since the setter does no equality check.
                m11 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M12
        {
            get => m12;
            set
            {
                m12 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M13
        {
            get => m13;
            set
            {
                m13 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M14
        {
            get => m14;
            set
            {
                m14 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M21
        {
            get => m21;
            set
            {
                m21 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M22
        {
            get => m22;
            set
            {
                m22 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M23
        {
            get => m23;
            set
            {
                m23 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M24
        {
            get => m24;
            set
            {
                m24 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Sixteen independent float values named M11 through M44, in four groups of four; it repeats
    /// the members Float8Cpp has and adds M31 to M44, but does not derive from it, so neither type
    /// can stand in for the other.
    /// </summary>
    public class Float16Cpp : BindingBase
    {
        /// <summary>
        /// All sixteen fields start at 0, so a fresh instance is all zeros until each property is
        /// set.
        /// </summary>
        private float m11;
        private float m12;
        private float m13;
        private float m14;
        private float m21;
        private float m22;
        private float m23;
        private float m24;
        private float m31;
        private float m32;
        private float m33;
        private float m34;
        private float m41;
        private float m42;
        private float m43;
        private float m44;

        public float M11
        {
            get => m11;
            set
            {
                // Same pattern as every setter here: store first, then call OnAutoPropertyChanged
                // unconditionally.
                m11 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M12
        {
            get => m12;
            set
            {
                m12 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M13
        {
            get => m13;
            set
            {
                m13 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M14
        {
            get => m14;
            set
            {
                m14 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M21
        {
            get => m21;
            set
            {
                m21 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M22
        {
            get => m22;
            set
            {
                m22 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M23
        {
            get => m23;
            set
            {
                m23 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M24
        {
            get => m24;
            set
            {
                m24 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M31
        {
            get => m31;
            set
            {
                m31 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M32
        {
            get => m32;
            set
            {
                m32 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M33
        {
            get => m33;
            set
            {
                m33 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M34
        {
            get => m34;
            set
            {
                m34 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M41
        {
            get => m41;
            set
            {
                m41 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M42
        {
            get => m42;
            set
            {
                m42 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M43
        {
            get => m43;
            set
            {
                m43 = value;
                OnAutoPropertyChanged();
            }
        }

        public float M44
        {
            get => m44;
            set
            {
                // M44 is the last of the sixteen; like the others it accepts any float, including
                // NaN, without validation.
                m44 = value;
                OnAutoPropertyChanged();
            }
        }
    }
}
