/*
 * Holds one UInt16 per needle position and reports itself as SourceNeedle through Kind. The two
 * constructors leave different defaults behind. The count constructor always ends with
 * defaultValue and outOfRangeValue at UInt16.MaxValue, whatever default was passed. The array
 * constructor, which Create also uses, sets both to the given default. IsDefault and IsEmptyAt
 * compare against whichever default the constructor left.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Source Needle Stückliste.
    /// </summary>
    internal sealed class NeedleDataSourceNeedle : NeedleDataBase<UInt16>, INeedleDataSourceNeedle, INeedleDataSourceNeedleRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataSourceNeedle-Klasse.
        /// </summary>
        public NeedleDataSourceNeedle(Int32 count, UInt16 value, UInt16 defaultValue) :
            base(count, value, defaultValue)
        {
            // This runs after the base constructor, so the passed defaultValue is replaced.
            // Example: new NeedleDataSourceNeedle(10, 0, 0) ends with defaultValue 65535, so a
            // position holding 0 is not empty.
            this.defaultValue = UInt16.MaxValue;
            this.outOfRangeValue = UInt16.MaxValue;
        }

        public NeedleDataSourceNeedle(UInt16[] data, UInt16 defaultValue) :
            base(data, defaultValue)
        {
            // Both fields take the argument here, so defaultValue and outOfRangeValue stay equal
            // for instances built from an array.
            this.defaultValue = defaultValue;
            this.outOfRangeValue = defaultValue;
        }

        public static NeedleDataSourceNeedle Create(Byte[] dataBuffer, CompressionKind compress, UInt16 defaultValue)
        {
            return new NeedleDataSourceNeedle(FromStream<UInt16>(dataBuffer, compress), defaultValue);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.SourceNeedle;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // The result is true only when the single occurrence equals the default that the
                // constructor left. For the count constructor that default is 65535, not the
                // passed argument.
                return occurrences.Count == 1 && occurrences.First().Equals(defaultValue);
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            return this[position] == defaultValue;
        }

        public override System.Type NeedleDataType
        {
            get
            {
                return typeof(UInt16);
            }
        }

        #endregion

        #region INeedleDataSourceNeedleRw

        /// <summary>
        /// The result is a clone when undo is active or the buffer is the default buffer. Otherwise
        /// it is this instance.
        /// </summary>
        public INeedleDataSourceNeedleRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataSourceNeedleRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataSourceNeedleRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
