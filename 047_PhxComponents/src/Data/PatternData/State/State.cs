using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Front and rear needle action pair. Equality compares both ids, and the text form is
    /// "Front:Rear", which TryParse reads back.
    /// </summary>
    public class NeedleActionIds : IPhxCloneable<NeedleActionIds>
    {
        #region Initialization and Cleanup

        public NeedleActionIds()
        {
        }

        public NeedleActionIds(NeedleActionId front, NeedleActionId rear)
        {
            Front = front;
            Rear = rear;
        }
        #endregion ////

        #region Properties
        public NeedleActionId Front { get; set; }
        public NeedleActionId Rear { get; set; }
        #endregion ////

        #region Overrides of object

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="second">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public bool Equals(NeedleActionIds second)
        {
            // A null argument gives false, never an exception.
            return null != second && Front == second.Front && Rear == second.Rear;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            var needleActionIds = obj as NeedleActionIds;
            return null != needleActionIds && Front == needleActionIds.Front && Rear == needleActionIds.Rear;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // Combines both ids, so pairs that are Equal always hash the same.
            unchecked
            {
                return (Front.GetHashCode() * 397) ^ Rear.GetHashCode();
            }
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // The output matches what TryParse expects, for example "A:B" gives Front A and Rear
            // B.
            return Front + ":" + Rear;
        }

        #endregion

        #region Implementation of IPhxCloneable<out NeedleActionIds>

        public NeedleActionIds PhxClone()
        {
            // A shallow copy is enough because both members are enum values.
            return (NeedleActionIds)MemberwiseClone();
        }

        #endregion ////

        #region Symbol and Parsing

        /// <summary>
        /// Gets the symbol id.
        /// </summary>
        /// <value>The symbol id of the front and rear needle actions.</value>
        public SymbolId SymbolId => NeedleDataConverter.CreateSymbolId(Front, Rear);

        /// <summary>
        /// Tries to parse a NeedleActionIds structure from a text value
        /// </summary>
        /// <param name="value">The text to parse</param>
        /// <param name="outNeedleActionIds">The output.</param>
        /// <returns>
        /// True if the string was a valid NeedleActionID string, false if not
        /// </returns>
        public static bool TryParse(string value, out NeedleActionIds outNeedleActionIds)
        {
            // Null or empty input falls through and returns false with a null output.
            if (false == string.IsNullOrEmpty(value))
            {
                // Exactly one colon is required. "A:B:C" splits into three parts and is rejected.
                var ids = value.Split(":".ToCharArray());
                if (ids.Length == 2)
                {
                    // Enum.TryParse also accepts numeric text, so "3:4" parses even when no member
                    // has that value.
                    if (Enum.TryParse(ids[0], out NeedleActionId front) == true && Enum.TryParse(ids[1], out NeedleActionId rear) == true)
                    {
                        outNeedleActionIds = new NeedleActionIds(front, rear);
                        return true;
                    }
                }
            }
            // The out value is null whenever parsing fails.
            outNeedleActionIds = null;
            return false;
        }
        #endregion ////
    }

    /// <summary>
    /// Is similar to RowRange (describes a range of rows for a value), but allows rows with zero length. So Span.<see cref="PhxSpan{T}.Start"/> can easily be bigger that Span.<see cref="PhxSpan{T}.End"/> .
    /// </summary>
    /// <typeparam name="T">The value type</typeparam>
    public sealed class RowRange<T> where T : struct
    {
        #region Initialization and Cleanup

        /// <summary>
        /// Span and Value stay at their defaults until they are assigned.
        /// </summary>
        public RowRange() { }

        #endregion ////

        #region Properties
        /// <summary>
        /// Gets or sets the span of rows for the specific value.
        /// </summary>
        /// <value>The span of style elements for the specific value.</value>
        public PhxSpan<int> Span { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public T Value { get; set; }
        #endregion ////
    }

    /// <summary>
    /// Additional information for the KI and KO of the AHK %2014.
    /// </summary>
    public struct KnitInAndOutInfo
    {
        #region Properties
        /// <summary>
        /// Gets or sets the color used for the knitting in or out.
        /// </summary>
        /// <value>The color used for the knitting in or out.</value>
        public Key16 ColorKey;

        /// <summary>
        /// Gets or sets the column of the starting needle.
        /// </summary>
        /// <value>The column of the starting needle.</value>
        public ushort FromColumn;

        /// <summary>
        /// Gets or sets to column of the ending needle.
        /// </summary>
        /// <value>To column of the ending needle.</value>
        public ushort ToColumn;

        /// <summary>
        /// Gets or sets the entry of the CP table that is located above the KO/KI.
        /// </summary>
        /// <value>The entry of the CP table that is located above the KO/KI.</value>
        public ITableItemRefColorParameter CPTableEntry;

        /// <summary>
        /// Gets or sets a flag specifying if the knitting instruction is valid when the carriage direction is anything than left.
        /// </summary>
        /// <value><c>true</c> if this instance is valid when the carriage direction is anything than left; otherwise, <c>false</c>.</value>
        public bool ValidWhenCarriageDirectionIsRight;

        /// <summary>
        /// Gets or sets a flag specifying if the knitting instruction is valid when the carriage direction is anything than right.
        /// </summary>
        /// <value><c>true</c> if this instance is valid when the carriage direction is anything than right; otherwise, <c>false</c>.</value>
        public bool ValidWhenCarriageDirectionIsLeft;

        #endregion ////

        #region Overrides of ValueType

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // Any direction other than ToLeft or ToRight is shown as "<>".
            var dirString = (KnitOutDirection == KnittingDirection.ToLeft) ? "<<" : ((KnitOutDirection == KnittingDirection.ToRight) ? ">>" : "<>");
            return ColorKey + " #" + FromColumn + " " + dirString;
        }

        #endregion ////

        /// <summary>
        /// Gets or sets the direction in which is knitted after the KO/KI.
        /// </summary>
        /// <value>The direction in which is knitted after the KO/KI.</value>
        public KnittingDirection KnitOutDirection { get; set; }
    }

    /// <summary>
    /// Represents a repeat in a pattern.
    /// </summary>
    public sealed class RepeatRowRange
    {
        #region Initialization and Cleanup

        public RepeatRowRange(PhxSpan<int> span, SymbolId symbol)
        {
            Span = span;
            Symbol = symbol;
        }

        #endregion ////

        #region Properties
        public PhxSpan<int> Span { get; set; }
        public SymbolId Symbol { get; set; }
        #endregion ////
    }

    /// <summary>
    /// Represents a search in a pattern.
    /// </summary>
    public sealed class SearchRowRange
    {
        #region Initialization and Cleanup

        public SearchRowRange(PhxSpan<int> span, Key16 colorFront, Key16 colorRear, bool isOutsideForm)
        {
            Span = span;
            ColorFront = colorFront;
            ColorRear = colorRear;
            IsOutsideForm = isOutsideForm;
        }

        #endregion ////

        #region Properties
        public PhxSpan<int> Span { get; set; }

        /// <summary>
        /// This is an alias for ColorFront; reading or writing Color changes the front color.
        /// </summary>
        public Key16 Color
        {
            get { return ColorFront; }
            set { ColorFront = value; }
        }
        public Key16 ColorFront { get; set; }
        public Key16 ColorRear { get; set; }
        public bool IsOutsideForm { get; set; }
        #endregion ////
    }
}
