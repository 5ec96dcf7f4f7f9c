using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// The knitting element that a designed jacquard takes has no variant for the knitting
    /// technique '1x1' (declared nowhere; the form of its JTD sibling, without a pin).
    /// </summary>
    public sealed class CJA_KeVariantError1x1Message : EvidenceMessage
    {
        public CJA_KeVariantError1x1Message()
            : base(EvidenceMessageKind.CJA, CreateDesignJacquardMessageKind.CJA_KeVariantError1x1, true)
        {
            DevelopmentMessage = @"The selected knitting element has no variant for the knitting technique '1x1'";
        }
    }
}
