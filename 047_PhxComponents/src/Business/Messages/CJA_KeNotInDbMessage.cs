using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// The knitting element that a designed jacquard takes is not in the database (declared
    /// nowhere; the form of its JTD sibling, without a pin: the jacquard design reports it with
    /// the element's id alone).
    /// </summary>
    public sealed class CJA_KeNotInDbMessage : EvidenceMessage
    {
        public CJA_KeNotInDbMessage(Guid Id)
            : base(EvidenceMessageKind.CJA, CreateDesignJacquardMessageKind.CJA_KeNotInDb, false)
        {
            AddParameter("Id", Id.ToString());
            this.Id = Id;

            DevelopmentMessage = @"There is no knitting element defined: {0}";
        }

        public Guid Id { get; private set; }
    }
}
