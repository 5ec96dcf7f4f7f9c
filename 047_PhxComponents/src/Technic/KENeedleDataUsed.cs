/*
 * Keeps four Key16 tables for colour, yarn-carrier colour, stitch length and second stitch length,
 * and grows them together. After CheckTableKeySize is called with a key, that key is a valid index
 * into all four tables. The constructor calls it with 500, so the tables start with 520 entries.
 */
using System;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
    internal class KENeedleDataUsed : IKENeedleDataUsed
    {
        /// <summary>
        /// Current length of all four tables, 0 until the first growth.
        /// </summary>
        private int tableKeySize = 0;
        private Key16[] colorFrontRearw;
        private Key16[] yCColorFrontRearw;
        private Key16[] stichLengthFrontRearw;
        private Key16[] stichSecondFrontRearw;
        /// <summary>
        /// The setters store the given array as is and leave tableKeySize unchanged.
        /// </summary>
        public Key16[] ColorFrontRearw
        {
            get => colorFrontRearw;
            set
            {
                colorFrontRearw = value;
            }
        }
        public Key16[] YCColorFrontRearw
        {
            get => yCColorFrontRearw;
            set
            {
                yCColorFrontRearw = value;
            }
        }
        public Key16[] StichLengthFrontRearw
        {
            get => stichLengthFrontRearw;
            set
            {
                stichLengthFrontRearw = value;
            }
        }

        public Key16[] StichSecondFrontRearw
        {
            get => stichSecondFrontRearw;
            set
            {
                stichSecondFrontRearw = value;
            }
        }

        public KENeedleDataUsed()
        {
            CheckTableKeySize(500);
        }

        /// <summary>
        /// Grows the tables when the key is at or above the current size; the new size is key + 20.
        /// With a size of 520, key 519 changes nothing and key 520 grows each table to 540. Entries
        /// already present are copied, and new entries start as default Key16.
        /// </summary>
        public void CheckTableKeySize(ushort usKey16)
        {
            // The lock serialises growth, so two callers cannot both copy and replace the tables
            // at once.
            lock (this)
            {
                if (tableKeySize <= usKey16)
                {
                    int newTSize = usKey16 + 20;
                    Key16[] colorFRW = new Key16[newTSize];
                    Key16[] yCColColorFRW = new Key16[newTSize];
                    Key16[] stLenFRW = new Key16[newTSize];
                    Key16[] stLenSecondFRW = new Key16[newTSize];
                    if (0 < tableKeySize)
                    {
                        
                        // The first tableKeySize entries of each old table are copied into the new
                        // array of the same kind.
                        Array.Copy(ColorFrontRearw.ToArray(), 0, colorFRW, 0, tableKeySize);
                        Array.Copy(YCColorFrontRearw.ToArray(), 0, yCColColorFRW, 0, tableKeySize);
                        Array.Copy(StichLengthFrontRearw.ToArray(), 0, stLenFRW, 0, tableKeySize);
                        Array.Copy(StichSecondFrontRearw.ToArray(), 0, stLenSecondFRW, 0, tableKeySize);
                    }
                    // The new arrays are assigned to the fields directly, not through the property
                    // setters.
                    colorFrontRearw = colorFRW;
                    yCColorFrontRearw = yCColColorFRW;
                    stichLengthFrontRearw = stLenFRW;
                    stichSecondFrontRearw = stLenSecondFRW;
                    tableKeySize = newTSize;
                }
            }
        }
    }
}
