/*
 * Read-only rear racking setting that combines a nullable signed value, an unknown flag, and
 * nullable maximum and relation instructions.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRackingRearValue : IControlDataBase
    {
        sbyte? Value { get; }

        bool IsUnknown { get; }

        /// <summary>
        /// Marked obsolete, so the compiler warns at each use. The attribute text points readers to
        /// IsUnknown.
        /// </summary>
        [System.Obsolete("Umstellung auf IsUnknown")]
        bool IsAuto { get; }

        RackingMax? RackingMaxInstruction { get; }
        RackingRelation? RackingRelationInstruction { get; }

        IControlDataRackingRearValueRw GetWriteable();
    }
}
