/*
 * Reads values from a binary stream in which nearly every value is preceded by an Int32 guard
 * equal to a running counter. A reader that gets out of step with the writer therefore fails at
 * once instead of returning misaligned data. Each typed read calls ChkMagicCounter first.
 * Composite reads such as ReadString, ReadCount and ReadVersionHeader use several guards in a
 * fixed order, so values must be read in exactly the order they were written.
 */
namespace Phx.Components.Infrastructure.SequentialIO
{
    using Phx.Components.Technic;
    using System;
    using System.IO;
    using System.Text;

    internal class TypedReader
    {
        /// <summary>
        /// Running guard value. It starts at 100000000, so the first guard in the stream must be
        /// 100000001, the next 100000002, and so on.
        /// </summary>
        private int magicCounter;

        private BinaryReader r;

        /// <summary>
        /// The counter is incremented before the compare, so a failed check still advances it, and
        /// the guard Int32 is consumed either way.
        /// </summary>
        internal void ChkMagicCounter()
        {
            ++this.magicCounter;

            if (this.r.ReadInt32() != this.magicCounter)
            {
                throw new System.Exception("invalid magic Number in TypedReader::ChkMagicCounter() ");
            }
        }

        /// <summary>
        /// Goes through ReadInt, so the stream must hold a guard followed by the Int32 to compare.
        /// </summary>
        internal void ChkMagicValue(int compareValue)
        {
            if (this.ReadInt() != compareValue)
            {
                throw new System.Exception("invalid magic Number in TypedReader::ChkMagicValue() ");
            }
        }

        internal TypedReader(BinaryReader r)
        {
            this.r = r;
            this.magicCounter = 100000000;
        }

        internal void Read(out int x)
        {
            this.ChkMagicCounter();
            x = this.r.ReadInt32();
        }

        internal int ReadInt()
        {
            this.ChkMagicCounter();
            return this.r.ReadInt32();
        }

        internal UInt16 ReadUInt16()
        {
            this.ChkMagicCounter();
            return this.r.ReadUInt16();
        }

        internal Int64 ReadLong()
        {
            this.ChkMagicCounter();
            return this.r.ReadInt64();
        }

        internal bool ReadBool()
        {
            this.ChkMagicCounter();
            return this.r.ReadByte() != 0;
        }

        /// <summary>
        /// Passing false skips both the guard read and the counter increment, for a byte written
        /// without a guard.
        /// </summary>
        internal byte ReadByte(bool bChkMagic = true)
        {
            if (bChkMagic) this.ChkMagicCounter();
            return this.r.ReadByte();
        }

        internal void Read(out bool x)
        {
            this.ChkMagicCounter();
            x = this.r.ReadByte() != 0;
        }

        internal void Read(out UInt64 x)
        {
            this.ChkMagicCounter();
            x = this.r.ReadUInt64();
        }

        internal void Read(out CarriageDirectionForExpand e)
        {
            this.ChkMagicCounter();
            e = (CarriageDirectionForExpand)this.r.ReadInt32();
        }

        /// <summary>
        /// Reads magic, version and object id in that order; each is guarded, so the counter
        /// advances by three.
        /// </summary>
        internal void ReadVersionHeader(int IoMagicNumber, out int version, out int ObjId)
        {
            int Magic = -1;

            this.Read(out Magic);
            if (Magic != IoMagicNumber)
            {
                throw new System.Exception("invalid magic Number in TypedReader::ReadVersionHeader(...) ");
            }
            this.Read(out version);
            this.Read(out ObjId);
        }

        internal void ReadLink(out int x)
        {
            this.ChkMagicCounter();
            x = this.r.ReadInt32();
        }

        /// <summary>
        /// A guarded Int32 is read and discarded, then a guarded Int64 is returned as the count.
        /// </summary>
        internal long ReadLinkCount()
        {
            this.ReadInt();
            return this.ReadLong();
        }

        internal long ReadCount()
        {
            this.ReadInt();
            return this.ReadLong();
        }

        /// <summary>
        /// Layout: guard, a skipped Int32, guard, an Int64 character count, then that many two-byte
        /// UTF-16 code units.
        /// </summary>
        internal string ReadString()
        {
            this.ChkMagicCounter();
            this.r.ReadInt32();

            Int64 count = this.ReadLong();
            if (count == 0)
            {
                return "";
            }

            Stream s = this.r.BaseStream;
            // On a seekable stream the count must fit in the remaining bytes; with 10 bytes left,
            // at most 5 characters are accepted.
            if (count < 0 || count > int.MaxValue
                || (s.CanSeek && count > (s.Length - s.Position) / sizeof(UInt16)))
            {
                throw new System.Exception("invalid string length in TypedReader::ReadString() ");
            }

            // Capacity is preset only when the seekable check has bounded the count.
            StringBuilder c = s.CanSeek ? new StringBuilder((int)count) : new StringBuilder();

            for (Int64 i = 0; i < count; i++)
            {
                UInt16 unicodeCharacter = this.r.ReadUInt16();
                c.Append((char)unicodeCharacter);
            }

            return c.ToString();
        }
    }
}
