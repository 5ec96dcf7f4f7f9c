/*
 * Declares the private delegate signature for check functions in the CheckPreConditions partial
 * class.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Resources;
using System.Runtime.Serialization.Json;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// The error list is passed by ref, so a check can replace the caller's list object; both
        /// row indexes default to -1 when the caller omits them.
        /// </summary>
        private delegate bool CheckfunctionPrototype(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
    }
}
