using System.Collections.ObjectModel;
namespace Phx.Components.Data.PatternData.Machine {
    using C = Phx.Components.Data.PatternData.State.IControlDataEnums;
    using Phx.Components.Data.PatternData.State;

    /// <summary>Machine attribut <see cref="Machine.McAttribPresserFoot"/>.</summary>
    public interface IMcAttribPresserFoot : IDataContractRef {
        /// <summary>
        /// Carries a PresserFootProperties value: HasClientData, MountedTypesFront or
        /// MountedTypesRear. Only the mounted arrays have their own change member.
        /// </summary>
        event EventHandler<EventArgs<PresserFootProperties>> DataChanged;

        /// <summary>All possible presser foot type IDs.</summary>
        /// <returns>All possible IDs.</returns>
        ReadOnlyCollection<PresserFootTypeId> PossibleTypeIDs();

        /// <summary>All possible presser foot type IDs system dependent.</summary>
        /// <param name="sysNum">System number.</param>
        /// <param name="side">NeedleBed.</param>
        /// <returns>System dependent possible presser foots.</returns>
        ReadOnlyCollection<PresserFootTypeId> PossibleTypeIDs(C.KnittingSystem sysNum, C.NeedleBed side);

        /// <summary>System dependent presser foot type.</summary>
        /// <param name="sysNum">System number.</param>
        /// <param name="side">NeedleBed.</param>
        /// <returns>Presser foot type ID.</returns>
        PresserFootTypeId GetTypeID(C.KnittingSystem sysNum, C.NeedleBed side);

        /// <summary>Set system dependent presser foot type.</summary>
        /// <param name="sysNum">System number.</param>
        /// <param name="side">NeedleBed.</param>
        /// <param name="typeID">Presser foot type ID.</param>
        void SetTypeID(C.KnittingSystem sysNum, C.NeedleBed side, PresserFootTypeId typeID);

        /// <summary>Get attributes of presser foot type in one item.</summary>
        /// <param name="typeID">Presser foot type ID.</param>
        /// <returns>Presser foot attribut item.</returns>
        IMcAttribPresserFootItem GetPresserFootInfo(PresserFootTypeId typeID);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribPresserFoot destination);

        /// <summary>The mounted Typ's.</summary>
        PresserFootTypeId[] MountedTypesFront { get; set; }

        /// <summary>The mounted Typ's.</summary>
        PresserFootTypeId[] MountedTypesRear { get; set; }

        /// <summary>
        /// Per-system choices for the front side. The PossibleTypeIDs overload takes the needle bed
        /// as a parameter instead.
        /// </summary>
        ReadOnlyCollection<PresserFootTypeId> PossibleTypesFront(C.KnittingSystem sysNum);
        /// <summary>
        /// Rear-side counterpart of PossibleTypesFront, also selected per knitting system.
        /// </summary>
        ReadOnlyCollection<PresserFootTypeId> PossibleTypesRear(C.KnittingSystem sysNum);
        /// <summary>
        /// Takes no system or needle bed, unlike the system-dependent overloads above.
        /// </summary>
        ReadOnlyCollection<PresserFootTypeId> PossibleMountedTypeIDs();
        /// <summary>
        /// Takes no argument, so the comparison runs only on data the implementation already holds.
        /// </summary>
        bool CompareClientDalranix();

    }

    /// <summary>Machine item for specific presser foot type.</summary>
    public interface IMcAttribPresserFootItem {
        /// <summary>Presser foot type ID.</summary>
        PresserFootTypeId TypeID { get; }

        /// <summary>Delta A.</summary>
        double DeltaA { get; }

        /// <summary>Delta B.</summary>
        double DeltaB { get; }

        /// <summary>Delta C.</summary>
        double DeltaC { get; }

        /// <summary>Usable mask of presser foot type.</summary>
        PresserFootUsableMask UsableMask { get; }

        /// <summary>True, if this presser foot type could be mounted in a narrow track of front side to needle bed left.</summary>
        bool UsableFrontToLeft { get; }

        /// <summary>True, if this presser foot type could be mounted in a narrow track of front side to needle bed right.</summary>
        bool UsableFrontToRight { get; }

        /// <summary>True, if this presser foot type could be mounted in a narrow track of rear side to needle bed left.</summary>
        bool UsableRearToLeft { get; }

        /// <summary>True, if this presser foot type could be mounted in a narrow track of rear side to needle bed right.</summary>
        bool UsableRearToRight { get; }

        /// <summary>True, if this presser foot type could be used as weave in presser foot.</summary>
        bool UsableAsWeaveIn { get; }

        /// <summary>True, if this presser foot type could be used as an additional stitch feeder.</summary>
        bool UsableAsKnittingIn { get; }

        /// <summary>The comment of this presser foot type.</summary>
        string Comment { get; }

        /// <summary>Check if a statement is possible for current presserfoot definition.</summary>
        /// <param name="operation">Statement that is checked.</param>
        /// <returns>Returns true if operation is possible.</returns>
        bool GetIfFunctionIsPossible(AllowedOperations operation);

        /// <summary>Copy machine item with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribPresserFootItem destination);
    }
}
