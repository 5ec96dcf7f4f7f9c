/*
 * Names the linking row positions, counted back from the end or paired from both ends, each
 * carrying a Description attribute string.
 */
using System.ComponentModel;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// This enumeration is defining the linking row positions. 
    /// </summary>
    public enum LinkingRowPositionKind
    {
        [Description("SingleShapeTypeItemVM_None")]
        None,

        [Description("SingleShapeTypeItemVM_Last")]
        Last,

        [Description("SingleShapeTypeItemVM_Penultimate")]
        Penultimate,

        [Description("SingleShapeTypeItemVM_Antepenultimate")]
        Antepenultimate,

        /// <summary>
        /// Each paired value takes a row counted from the start together with its mirror row
        /// counted from the end.
        /// </summary>
        [Description("SingleShapeTypeItemVM_FirstAndLast")]
        FirstAndLast,

        [Description("SingleShapeTypeItemVM_SecondAndPenultimate")]
        SecondAndPenultimate,

        [Description("SingleShapeTypeItemVM_ThirdAndAntepenultimate")]
        ThirdAndAntepenultimate
    }
}
