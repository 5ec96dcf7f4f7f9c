using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// The knitting element that a designed jacquard takes is a module of an M1 machine project
    /// (declared nowhere; the form of its JTD sibling, without a pin).
    /// </summary>
    public sealed class CJA_UnsupportedM1ModuleMessage : EvidenceMessage
    {
        public CJA_UnsupportedM1ModuleMessage(Guid Substitude)
            : base(EvidenceMessageKind.CJA, CreateDesignJacquardMessageKind.CJA_UnsupportedM1Module, false)
        {
            AddParameter("Substitude", Substitude.ToString());
            this.Substitude = Substitude;

            DevelopmentMessage = @"M1plus module {0} not supported";
        }

        public Guid Substitude { get; private set; }
    }
}
