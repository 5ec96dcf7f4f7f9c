namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Data contract source
    /// </summary>
    public interface IControlDataYc : IDataContract
    {
        /// <summary>
        /// Derives from IDataContract, not IControlDataBase, and its values are mostly
        /// non-nullable, unlike the per-row settings.
        /// </summary>
        Key16 YcColorKey { get; }
        Key16 UsedYcPlatingColorKey { get; }
        Key16 UsedYcDefinitionColorKey { get; }
        Key16 UsedDesignColorKey { get; }

        /// <summary>
        /// DeziNic values are signed shorts, so corrections can be negative, limited to
        /// -32768..32767.
        /// </summary>
        short CorrectionLeftDeziNic { get; }
        short CorrectionRightDeziNic { get; }

        IControlDataEnums.YCBorderPos BorderPos { get; }
        ushort BorderPosOffsetNeedle { get; }

        /// <summary>
        /// Home positions are nullable while the other values are not; the IsSetByProcessUnit flags
        /// tell where each came from.
        /// </summary>
        byte? HomePosLeft { get; }
        byte? HomePosRight { get; }
        bool IsHomePosLeftSetByProcessUnit { get; }
        bool IsHomePosRightSetByProcessUnit { get; }

        bool IsSwing { get; }
        bool IsPlatingAutarc { get; }
        bool IsWeft { get; }
        bool IsQs { get; }
        bool IsNoAutarcicMovement { get; }
        ClampInstruction Clamp { get; }
        ushort ClampOffsetRow { get; }

        byte ReplacingColorId { get; }
        bool IsReverseRun { get; }

        /// <summary>
        /// Needle positions are ushorts, so they can never be negative.
        /// </summary>
        ushort ColorPosLeftNeedle { get; }
        ushort ColorPosRightNeedle { get; }

        /// <summary>
        /// Each offset has its own max; the values are not limited by these members themselves.
        /// </summary>
        short OffsetPosLeftDeziNic { get; }
        short MaxOffsetPosLeftDeziNic { get; }
        short OffsetPosRightDeziNic { get; }
        short MaxOffsetPosRightDeziNic { get; }
        bool IsOutside { get; }
        /// <summary>
        /// Nic32 positions are signed shorts and are kept apart from the DeziNic offsets.
        /// </summary>
        short AbsoluteYcPosNic32 { get; }
        short AbsoluteYcStartPosNic32 { get; }
        short MaxAbsoluteYcPosNic32 { get; }

        short YdOptimizeLeftDeziNic { get; }
        short YdOptimizeRightDeziNic { get; }

        /// <summary>
        /// if true clamp is in pos for current clamp instruction
        /// </summary>
        /// <returns>true if yc is in clamp for the next <see cref="ClampInstruction" /> </returns>
        bool IsMovementToClampPos();

        /// <summary>
        /// Get Writable version of this control data
        /// </summary>
        /// <returns></returns>
        IControlDataYcRw GetWriteable();

    }

}
