/*
 * Defines SymbolDefinition, a small value pairing a SymbolId with an alternate needle action
 * description id and a flag that tells whether it was built through its constructor.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.State
{
    public static partial class NeedleDataConverter
    {
        #region Nested types

        public struct SymbolDefinition
        {
            #region Fields
            /// <summary>
            /// Only the constructor sets this to true, so default(SymbolDefinition) reads as not
            /// valid.
            /// </summary>
            public bool IsValid;
            #endregion ////

            /// <summary>
            /// DescriptionId falls back to AlternateNeedleActionDescriptionId.Invalid when it is
            /// omitted.
            /// </summary>
            internal SymbolDefinition(SymbolId auxiliaryId, AlternateNeedleActionDescriptionId descriptionId = AlternateNeedleActionDescriptionId.Invalid)
            {
                AuxiliaryId = auxiliaryId;
                DescriptionId = descriptionId;
                IsValid = true;
            }

            #region Properties
            public SymbolId AuxiliaryId;
            public AlternateNeedleActionDescriptionId DescriptionId;
            #endregion ////
        }

        #endregion ////
    }
}
