using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Phx.Components.Data
{
    /// <summary>
    /// Represents a 2-dimensional rectangle in a cartesian (=mathematical) coordinate system.
    /// The y-axis is oriented from bottom to top and the origin is located in the south-west corner of the rectangle.
    /// </summary>
    /// <typeparam name="T">Type that defines the unit of positions and sizes (e.g. double)</typeparam>
    [DebuggerDisplay("X = {X}, Y = {Y}, W = {Width}, H = {Height} ")]
    public struct CartesianRectangle<T> where T : struct
    {
        /// <summary>
        /// Empty Rectangle
        /// </summary>
        public static CartesianRectangle<T> Empty { get; } = new CartesianRectangle<T>(default(T), default(T), default(T), default(T));

        /// <summary>
        /// Specifies the x-coordinate of the lower-left corner of this Rectangle.
        /// </summary>
        public T X;

        /// <summary>
        /// Specifies the y-coordinate of the lower-left corner of this Rectangle.
        /// </summary>
        public T Y;

        /// <summary>
        /// Specifies the width of this Rectangle.
        /// </summary>
        public T Width;

        /// <summary>
        /// Specifies the height of this Rectangle.
        /// </summary>
        public T Height;

        /// <summary>
        /// Gets the size of this rectangle.
        /// </summary>
        public Dimension<T> Size => new Dimension<T>(Width, Height);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CartesianRectangle{T}"/> struct.
        /// </summary>
        /// <param name="xPos"> The x-position of lower left corner </param>
        /// <param name="yPos"> The y-position of the corner </param>
        /// <param name="width"> The width. </param>
        /// <param name="height"> The height. </param>
        public CartesianRectangle(T xPos, T yPos, T width, T height)
        {
            // No normalization is done: a negative width or height is stored as given.
            X = xPos;
            Y = yPos;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Compares two <see cref="CartesianRectangle{T}"/> objects. The result specifies whether the values of the 
        /// <see cref="X"/>, <see cref="Y"/>, <see cref="Width"/> and <see cref="Height"/> properties of 
        /// the <paramref name="first"/> and <paramref name="second"/> <see cref="CartesianRectangle{T}"/>are equal.
        /// </summary>
        /// <param name="first"> A <see cref="CartesianRectangle{T}"/> to compare. </param>
        /// <param name="second"> A <see cref="CartesianRectangle{T}"/> to compare. </param>
        public static bool operator ==(CartesianRectangle<T> first, CartesianRectangle<T> second)
        {
            // Both operators rely on Equals, which compares all four fields.
            return first.Equals(second);
        }

        /// <summary>
        /// Compares two <see cref="CartesianRectangle{T}"/> objects. The result specifies whether the values of the 
        /// <see cref="X"/>, <see cref="Y"/>, <see cref="Width"/> and <see cref="Height"/> properties are unequal.
        /// </summary>
        /// <param name="first"> A <see cref="CartesianRectangle{T}"/> to compare. </param>
        /// <param name="second"> A <see cref="CartesianRectangle{T}"/> to compare. </param>
        public static bool operator !=(CartesianRectangle<T> first, CartesianRectangle<T> second)
        {
            return !first.Equals(second);
        }

        /// <summary>   
        /// Convert from string into CartesianRectangle.
        /// </summary>
        /// <param name="text"> String in format [double];[double];[double];[double]. </param>
        public static CartesianRectangle<T> Parse(string text)
        {
            // Fewer than four parts throws IndexOutOfRangeException; parts after the fourth are
            // ignored.
            string[] values = text.Split(";".ToCharArray());
            Type type = typeof(T);
            // These styles allow no whitespace or thousands separators, and the invariant culture
            // fixes '.' as the decimal point, so the text reads the same on every machine.
            NumberStyles numberStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;


            // Use Reflection, because many value types (like float, double, int, ...) have a static Parse(string) method but do no derive from a common base type/interface (like IParsable)
            // Through reflection we can call that method (which does not work with generic types)
            // https://stackoverflow.com/q/432451/11026606
            // ReSharper disable AssignNullToNotNullAttribute
            T xPos = (T) type.InvokeMember(nameof(Double.Parse), BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { values[0], numberStyle, CultureInfo.InvariantCulture} );
            // T must have a public static Parse(string, NumberStyles, IFormatProvider); otherwise
            // InvokeMember throws, and TryParse turns that into false.
            T yPos = (T) type.InvokeMember(nameof(Double.Parse), BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { values[1], numberStyle, CultureInfo.InvariantCulture} );
            T width = (T) type.InvokeMember(nameof(Double.Parse), BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { values[2], numberStyle, CultureInfo.InvariantCulture} );
            T height = (T) type.InvokeMember(nameof(Double.Parse), BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { values[3], numberStyle, CultureInfo.InvariantCulture} );
            // ReSharper restore AssignNullToNotNullAttribute

            return new CartesianRectangle<T>(xPos, yPos, width, height);
        }

        /// <summary>
        /// Parse string to create a CartesianRectangle.
        /// </summary>
        /// <param name="text"> String in format double;double;double;double. </param>
        /// <param name="rectangle"> The output CartesianRectangle. </param>
        public static bool TryParse(string text, out CartesianRectangle<T> rectangle)
        {
            try
            {
                // Any exception counts as failure, including a null text and a missing Parse
                // method on T.
                rectangle = Parse(text);
                return true;
            }
            catch
            {
                // The out value is reset to Empty, all four fields default, whenever parsing
                // fails.
                rectangle = Empty;
                return false;
            }
        }

        /// <summary>
        /// Two <see cref="CartesianRectangle{T}"/> are equal, if the values of the <see cref="X"/>, <see cref="Y"/>, 
        /// <see cref="Width"/> and <see cref="Height"/> properties are equal.
        /// </summary>
        /// <param name="obj"> An <see cref="object"/> to compare. </param>
        public override bool Equals(object obj)
        {
            // The ValueType equality compares the field values, so rectangles with equal X, Y,
            // Width and Height are equal.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this <see cref="CartesianRectangle{T}"/> object.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Convert Cartesian Rectangle to text in the format double;double;double;double.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            Type type = typeof(T);
            
            // Collects every public ToString overload on T, so one that takes a format provider
            // can be found by name.
            MemberInfo[] methods = type.GetMember(nameof(ToString), MemberTypes.Method,
                                                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);

            // Matches by looking for "IFormatProvider" in the signature text; a position above 0
            // is enough because the return type always comes first.
            bool hasToStringWithFormatProviderArgument = methods.Any(method => method.ToString().IndexOf(nameof(IFormatProvider), StringComparison.Ordinal) > 0);

            if (hasToStringWithFormatProviderArgument)
            {
                // ReSharper disable AssignNullToNotNullAttribute
                string x = (string)type.InvokeMember(nameof(ToString), BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, X, new object[] { CultureInfo.InvariantCulture } );
                string y = (string)type.InvokeMember(nameof(ToString), BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, Y, new object[] { CultureInfo.InvariantCulture } );
                string width = (string)type.InvokeMember(nameof(ToString), BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, Width, new object[] { CultureInfo.InvariantCulture } );
                string height = (string)type.InvokeMember(nameof(ToString), BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, Height, new object[] { CultureInfo.InvariantCulture } );
                return x + ";" + y + ";" + width + ";" + height;
                // ReSharper restore AssignNullToNotNullAttribute
            }

            // This fallback uses T's plain ToString, which may depend on the current culture.
            return X + ";" + Y + ";" + Width + ";" + Height;
        }
    }
}
