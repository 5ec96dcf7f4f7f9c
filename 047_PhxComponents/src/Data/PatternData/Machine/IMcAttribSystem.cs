namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribSystem"/>.</summary>
    public interface IMcAttribSystem : IDataContract {
        /// <summary>Anzahl Systeme (KP, SN).</summary>
        int SysCount { get; }

        /// <summary>Abstand Systeme untereinander [mm].</summary>
        double SysDistance { get; }

        /// <summary>True if any system is a loop sunken system.</summary>
        bool IsADF { get; }

        /// <summary>True if any system is a steering system.</summary>
        bool IsSecondStitchLength { get; }

        /// <summary>True if any system is a reclaiming system.</summary>
        bool IsReclaiming { get; }

        /// <summary>The presser foot type.</summary>
        PresserFootType PresserFootType { get; }

        /// <summary>True if any system has a software controlled sinker.</summary>
        bool IsSinkerControllable { get; }

        /// <summary>Maximum machine speed.</summary>
        double VMax { get; }

        /// <summary>Max machine speed during needle selection.</summary>
        double VMaxS0 { get; }

        /// <summary>Max Machine Speed during Intarsia.</summary>
        double VMaxIntarsia { get; }

        /// <summary>True is the machine is a splittable one.</summary>
        bool IsSplit { get; }

        /// <summary>Type of splitting.</summary>
        bool IsSplitDoubleJersey { get; }

        /// <summary>Is the machine a PTS machine?</summary>
        bool IsPTS { get; }

        /// <summary>Machine is NONE LOOP TUCK machine.</summary>
        OptionalAttrib HasNoneLoopTuck { get; }

        /// <summary>Machine is NONE LOOP STITCH machine.</summary>
        OptionalAttrib HasNoneLoopStitch { get; }

        /// <summary>Set the ADF flag.</summary>
        /// <param name="flag">New flag value.</param>
        void SetADF(bool flag);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribSystem destination);
    }
}
