using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    /// <summary>
    /// The multi stepping information
    /// </summary>
    public class MultiSteppingInfo
    {
        /// <summary>
        /// Gets or sets the index of the row.
        /// </summary>
        /// <value>
        /// The index of the row.
        /// </value>
        public int RowIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is left.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is left; otherwise, <c>false</c>.
        /// </value>
        public bool IsLeft { get; set; }

        /// <summary>
        /// Gets or sets the form module key.
        /// </summary>
        /// <value>
        /// The form module key.
        /// </value>
        public KeKey16 FormModuleKey { get; set; }

        /// <summary>
        /// Gets or sets the form flags multi stepping.
        /// </summary>
        /// <value>
        /// The form flags multi stepping.
        /// </value>
        public FormFlags FormFlagsMultiStepping { get; set; }

        /// <summary>
        /// Gets or sets the width of the stepping.
        /// </summary>
        /// <value>
        /// The width of the stepping.
        /// </value>
        public UInt16 SteppingWidth { get; set; }

        /// <summary>
        /// Gets or sets the sub shape line.
        /// </summary>
        /// <value>
        /// The sub shape line.
        /// </value>
        public ITableItemRefShapeLine SubShapeLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is1x1 technic.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is1x1 technic; otherwise, <c>false</c>.
        /// </value>
        public bool Is1x1Technic { get; set; }

        /// <summary>Gets or sets the left position.</summary>
        /// <value>The left position.</value>
        public Int32 LeftPos { get; set; }

        /// <summary>Gets or sets the right position.</summary>
        /// <value>The right position.</value>
        public Int32 RightPos { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is opposite edge.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is opposite edge; otherwise, <c>false</c>.
        /// </value>
        public bool IsOppositeEdge { get; set; }
    }
}
