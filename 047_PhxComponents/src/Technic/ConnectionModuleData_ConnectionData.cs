/*
 * Nested data types of the connection module. They hold a colour's in and out rows with their
 * needle spans and sides, a link to a target row with its direction, a connection symbol's
 * position and colour, and one knit row's choice within a solution. Each has a versioned Read from
 * a TypedReader. All but the struct also have a CreateArray of empty placeholders, so indices read
 * elsewhere can be resolved before the contents arrive.
 */
using System;
namespace Phx.Components.Technic
{
    #region ConnectionModuleData
    public partial class ConnectionModuleData
    {
        #region ConnectionData
        public class ConnectionData
        {
            #region Members
            /// <summary>
            /// Dense colour index starting at 1; it is also the key under which the entry sits in
            /// the connections dictionary.
            /// </summary>
            public UInt16 color;

            /// <summary>
            /// Row, valid needle span and side of the colour's first symbol; the out fields
            /// describe the second symbol in the same way.
            /// </summary>
            public int inRow;
            public int inFromCol;
            public int inToCol;
            public bool inIsLeft;

            public int outRow;
            public int outFromCol;
            public int outToCol;
            public bool outIsLeft;
            #endregion Members

            #region Constructors
            /// <summary>
            /// inRow and outRow start at -1. CreateConnectionModule treats outRow == -1 as not yet
            /// paired, and drops connections whose outRow stays negative.
            /// </summary>
            public ConnectionData(UInt16 color)
            {
                this.color = color;
                this.inRow = -1;
                this.outRow = -1;
            }
            #endregion Constructors

            #region import/export

            internal ConnectionData()
            {
            }

            internal static ConnectionData ReadLink(Phx.Components.Infrastructure.SequentialIO.TypedReader r, ImportArrays a)
            {
                long index = r.ReadInt();
                if (index < 0)
                {
                    return null;
                }
                else
                {
                    return a.connectionData[index];
                }
            }

            /// <summary>
            /// Writes into the ImportArrays element named by the index in the header rather than
            /// into this instance. Its fields are read whatever version the header reports.
            /// </summary>
            internal void Read(Phx.Components.Infrastructure.SequentialIO.TypedReader r, ImportArrays a)
            {
                int metaVersion = -1;
                int index;
                r.ReadVersionHeader(359887343, out metaVersion, out index);
                ConnectionData cd = a.connectionData[index];

                cd.color = r.ReadUInt16();
                r.Read(out cd.inRow);
                r.Read(out cd.inFromCol);
                r.Read(out cd.inToCol);
                r.Read(out cd.inIsLeft);
                r.Read(out cd.outRow);
                r.Read(out cd.outFromCol);
                r.Read(out cd.outToCol);
                r.Read(out cd.outIsLeft);
            }

            internal static ConnectionData[] CreateArray(int nrOfElements)
            {
                var array = new ConnectionData[nrOfElements];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = new ConnectionData();
                }
                return array;
            }

            #endregion
        }
        #endregion ConnectionData

        #region LinkInfo

        public class LinkInfo
        {
            #region Members
            /// <summary>
            /// Target module row and the direction there. leavingModule is true when no later row
            /// of the same colour follows and the link leaves the module instead.
            /// </summary>
            public int NextRow;
            public bool NextDirectionIsLeft;
            public bool leavingModule;
            #endregion Members

            #region import/export

            internal LinkInfo()
            {
            }

            internal void Read(Phx.Components.Infrastructure.SequentialIO.TypedReader r)
            {
                int metaVersion = -1;
                r.ReadVersionHeader(234778342, out metaVersion, out _);
                if (metaVersion == 1)
                {
                    this.NextRow = r.ReadInt();
                    this.NextDirectionIsLeft = r.ReadBool();
                    this.leavingModule = r.ReadBool();
                }
            }

            internal static LinkInfo[] CreateArray(int nrOfElements)
            {
                var array = new LinkInfo[nrOfElements];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = new LinkInfo();
                }
                return array;
            }

            #endregion

            #region Constructors
            public LinkInfo(int nextRow, bool nextDirectionIsLeft, bool leavingModule)
            {
                this.NextRow = nextRow;
                this.NextDirectionIsLeft = nextDirectionIsLeft;
                this.leavingModule = leavingModule;
            }
            #endregion Constructors

            /// <summary>
            /// Example: NextRow 5, left, leaving gives "(5 Left, Out)"; NextRow 3, right, not
            /// leaving gives "(3 Right)".
            /// </summary>
            public override string ToString()
            {
                string left;
                if (this.NextDirectionIsLeft)
                    left = " Left";
                else
                    left = " Right";

                string inout = string.Empty;
                if (this.leavingModule)
                    inout = ", Out";

                return "(" + this.NextRow.ToString() + left + inout + ")";
            }
        }
        #endregion

        #region ConnectionSymbolInfo
        internal class ConnectionSymbolInfo
        {
            /// <summary>
            /// Module row, needle and colour index of one connection symbol;
            /// ConnectionSymbolOfPosition looks these up by needle.
            /// </summary>
            internal int RowIndex;
            internal int ColumeIndex;
            internal int Color;

            internal ConnectionSymbolInfo()
            {
            }

            internal ConnectionSymbolInfo(int rowIndex, int columeIndex, int color)
            {
                this.RowIndex = rowIndex;
                this.ColumeIndex = columeIndex;
                this.Color = color;
            }

            internal void Read(Phx.Components.Infrastructure.SequentialIO.TypedReader r)
            {
                int metaVersion = -1;
                r.ReadVersionHeader(437857823, out metaVersion, out _);
                if (metaVersion == 1)
                {
                    this.RowIndex = r.ReadInt();
                    this.ColumeIndex = r.ReadInt();
                    this.Color = r.ReadInt();
                }
            }

            internal static ConnectionSymbolInfo[] CreateArray(int nrOfElements)
            {
                var array = new ConnectionSymbolInfo[nrOfElements];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = new ConnectionSymbolInfo();
                }
                return array;
            }
        }
        #endregion

        #region SolutionRowInfo
        /// <summary>
        /// colorIndex is zero-based, and CalculateLinkInfos adds 1 to get the colour number used
        /// elsewhere. left is the carriage direction chosen for the row, and inout tells whether
        /// the row carries a connection.
        /// </summary>
        internal struct SolutionRowInfo
        {
            internal int colorIndex;
            internal bool left;
            internal bool inout;

            public SolutionRowInfo(int colorIndex, bool left, bool inout)
            {
                this.colorIndex = colorIndex;
                this.left = left;
                this.inout = inout;
            }

            /// <summary>
            /// Being a struct, Read changes only the variable it is called on, so callers copy the
            /// value into storage afterwards.
            /// </summary>
            internal void Read(Phx.Components.Infrastructure.SequentialIO.TypedReader r)
            {
                int metaVersion = -1;
                r.ReadVersionHeader(23587925, out metaVersion, out _);
                if (metaVersion == 1)
                {
                    this.colorIndex = r.ReadInt();
                    this.left = r.ReadBool();
                    this.inout = r.ReadBool();
                }
            }
        }
        #endregion
    }
    #endregion ConnectionModuleData
}
