using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Media;

namespace Phx.Components.Data
{
    /// <summary>
    /// The colour of a table item (colour, yarn, module, knitting range ...): an ARGB value that is
    /// stored in the pattern files as "#aarrggbb" and shown through <see cref="Color"/> and
    /// <see cref="Brush"/>. Two DataColors are equal when their ARGB values are equal.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{ToHex()}")]
    public sealed class DataColor : IEquatable<DataColor>, IPhxCloneable<DataColor>
    {
        private static readonly Random random = new Random();

        // The value is kept as four bytes (not as a WPF Color), so reading and writing the hex
        // form needs no WPF; only Color and Brush create WPF objects.
        [NonSerialized]
        private object brush;

        /// <summary>
        /// The empty colour: transparent black, "#00000000". Items without a colour of their own
        /// hold it, and it is not written to the files.
        /// </summary>
        public static DataColor Empty { get; } = new DataColor(0, 0, 0, 0);

        /// <summary>
        /// A new opaque colour with random red, green and blue.
        /// </summary>
        public static DataColor Random
        {
            get
            {
                byte[] rgb = new byte[3];
                lock (random)
                {
                    random.NextBytes(rgb);
                }

                return new DataColor(rgb[0], rgb[1], rgb[2]);
            }
        }

        /// <summary>
        /// Initializes a new instance holding the empty colour, transparent black.
        /// </summary>
        public DataColor()
            : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance from a text "#aarrggbb" or "#rrggbb" (see <see cref="FromHex"/>).
        /// </summary>
        public DataColor(string hex)
        {
            ParseHex(hex, out byte a, out byte r, out byte g, out byte b);
            Alpha = a;
            Red = r;
            Green = g;
            Blue = b;
        }

        /// <summary>
        /// Initializes a new instance from a WPF colour.
        /// </summary>
        public DataColor(Color color)
            : this(color.A, color.R, color.G, color.B)
        {
        }

        /// <summary>
        /// Initializes a new opaque colour.
        /// </summary>
        public DataColor(byte red, byte green, byte blue)
            : this(255, red, green, blue)
        {
        }

        /// <summary>
        /// Initializes a new colour with alpha.
        /// </summary>
        public DataColor(byte alpha, byte red, byte green, byte blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>The alpha part (255 is opaque).</summary>
        public byte Alpha { get; }

        /// <summary>The red part.</summary>
        public byte Red { get; }

        /// <summary>The green part.</summary>
        public byte Green { get; }

        /// <summary>The blue part.</summary>
        public byte Blue { get; }

        /// <summary>
        /// The colour as a WPF colour.
        /// </summary>
        public Color Color => Color.FromArgb(Alpha, Red, Green, Blue);

        /// <summary>
        /// A frozen brush of the colour, made once per DataColor.
        /// </summary>
        public SolidColorBrush Brush
        {
            get
            {
                if (brush is SolidColorBrush solidColorBrush)
                {
                    return solidColorBrush;
                }

                solidColorBrush = new SolidColorBrush(Color);
                solidColorBrush.Freeze();
                brush = solidColorBrush;
                return solidColorBrush;
            }
        }

        /// <summary>
        /// The colour as text "#aarrggbb" in lower case, e.g. opaque red is "#ffff0000".
        /// </summary>
        public string ToHex() => $"#{Alpha:x2}{Red:x2}{Green:x2}{Blue:x2}";

        /// <summary>
        /// Reads a colour from "#aarrggbb", or from "#rrggbb" as an opaque colour. The first
        /// character is not checked; any other length or a part that is not hex throws
        /// <see cref="FormatException"/>.
        /// </summary>
        public static DataColor FromHex(string hex) => new DataColor(hex);

        /// <summary>
        /// Reads a colour like <see cref="FromHex"/>; false and <see cref="Empty"/> when the text is none.
        /// </summary>
        public static bool TryParse(string text, out DataColor color)
        {
            try
            {
                color = new DataColor(text);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
            {
                color = Empty;
                return false;
            }
        }

        /// <summary>
        /// The colour of a sub colour: the main colour with a little modification. Odd sub numbers
        /// are lighter, even ones darker, each pair a step further (15 % per step towards white or
        /// black); sub number 0 is the main colour itself. Alpha is kept.
        /// </summary>
        /// <param name="mainColor">The colour of the main colour.</param>
        /// <param name="subNumber">The sub number.</param>
        public static DataColor GetRgbColorForSubColor(Color mainColor, int subNumber)
        {
            return GetRgbColorForSubColor(new DataColor(mainColor), subNumber);
        }

        /// <inheritdoc cref="GetRgbColorForSubColor(Color,int)"/>
        public static DataColor GetRgbColorForSubColor(DataColor mainColor, int subNumber)
        {
            if (subNumber <= 0)
            {
                return mainColor.PhxClone();
            }

            double factor = Math.Min(0.9d, 0.15d * ((subNumber + 1) / 2));
            byte target = (subNumber % 2) == 1 ? (byte)255 : (byte)0;
            return new DataColor(mainColor.Alpha, Mix(mainColor.Red, target, factor), Mix(mainColor.Green, target, factor), Mix(mainColor.Blue, target, factor));
        }

        /// <summary>
        /// The colour of a sub colour, see <see cref="GetRgbColorForSubColor(Color,int)"/>.
        /// </summary>
        public static DataColor SubColorBrushCreator(Color mainColor, int subNumber) => GetRgbColorForSubColor(mainColor, subNumber);

        /// <inheritdoc />
        public DataColor PhxClone() => new DataColor(Alpha, Red, Green, Blue);

        /// <summary>
        /// Compares the ARGB values; two nulls are equal.
        /// </summary>
        public static bool operator ==(DataColor first, DataColor second)
        {
            return ReferenceEquals(first, second) || (first is not null && first.Equals(second));
        }

        /// <summary>
        /// Compares the ARGB values.
        /// </summary>
        public static bool operator !=(DataColor first, DataColor second) => !(first == second);

        /// <inheritdoc />
        public bool Equals(DataColor other)
        {
            return other is not null && Alpha == other.Alpha && Red == other.Red && Green == other.Green && Blue == other.Blue;
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as DataColor);

        /// <inheritdoc />
        public override int GetHashCode() => (Alpha << 24) | (Red << 16) | (Green << 8) | Blue;

        /// <inheritdoc />
        public override string ToString() => ToHex();

        private static byte Mix(byte value, byte target, double factor)
        {
            return (byte)Math.Round(value + ((target - value) * factor));
        }

        private static void ParseHex(string hex, out byte a, out byte r, out byte g, out byte b)
        {
            if (string.IsNullOrEmpty(hex))
            {
                throw new ArgumentException($"{nameof(hex)} cannot be a null reference");
            }

            // Seven characters mean "#rrggbb" with alpha set to fully opaque; nine mean "#aarrggbb".
            if (hex.Length == 7)
            {
                a = 255;
                r = byte.Parse(hex.Substring(1, 2), NumberStyles.AllowHexSpecifier);
                g = byte.Parse(hex.Substring(3, 2), NumberStyles.AllowHexSpecifier);
                b = byte.Parse(hex.Substring(5, 2), NumberStyles.AllowHexSpecifier);
            }
            else if (hex.Length == 9)
            {
                a = byte.Parse(hex.Substring(1, 2), NumberStyles.AllowHexSpecifier);
                r = byte.Parse(hex.Substring(3, 2), NumberStyles.AllowHexSpecifier);
                g = byte.Parse(hex.Substring(5, 2), NumberStyles.AllowHexSpecifier);
                b = byte.Parse(hex.Substring(7, 2), NumberStyles.AllowHexSpecifier);
            }
            else
            {
                throw new FormatException($"'{hex}' is no colour in the form #aarrggbb or #rrggbb");
            }
        }
    }
}
