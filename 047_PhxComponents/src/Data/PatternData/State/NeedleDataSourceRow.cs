/*
 * Holds one UInt32 per needle position and reports itself as SourceRow through Kind. The count
 * constructor always sets defaultValue to UInt32.MaxValue afterwards. The array constructor, which
 * Create also uses, keeps the given default. IsDefault reads occurrences under the lock on data,
 * and IsEmptyAt compares a single position. GetWriteable returns either a clone or this instance.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Source Row Stückliste.
    /// </summary>
    internal sealed class NeedleDataSourceRow : NeedleDataBase<UInt32>, INeedleDataSourceRow, INeedleDataSourceRowRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataSourceRow-Klasse.
        /// </summary>
        public NeedleDataSourceRow(Int32 count, UInt32 value, UInt32 defaultValue) :
            base(count, value, defaultValue)
        {
            // This overrides whatever default went to the base constructor. Example: with
            // defaultValue 0 passed, only positions holding 4294967295 count as empty afterwards.
            this.defaultValue = UInt32.MaxValue;
        }

        public NeedleDataSourceRow(UInt32[] data, UInt32 defaultValue) :
            base(data, defaultValue)
        {
            // This assigns the argument again after the base constructor, so the array path keeps
            // the caller's default.
            this.defaultValue = defaultValue;
        }

        public static NeedleDataSourceRow Create(Byte[] dataBuffer, CompressionKind compress, UInt32 defaultValue)
        {
            return new NeedleDataSourceRow(FromStream<UInt32>(dataBuffer, compress), defaultValue);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.SourceRow;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                lock (data)
                {
                    // The check runs inside the lock on data. Exactly one occurrence equal to
                    // defaultValue gives true, and an empty collection gives false without First()
                    // running.
                    return occurrences.Count == 1 && occurrences.First() == defaultValue;
                }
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
                return typeof(UInt32);
            }
        }
        #endregion

        #region INeedleDataSourceRowRw

        /// <summary>
        /// Writers must use the returned reference. Undo-enabled or default-buffer instances hand
        /// out a clone, and all other instances hand out themselves.
        /// </summary>
        public INeedleDataSourceRowRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataSourceRowRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataSourceRowRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
