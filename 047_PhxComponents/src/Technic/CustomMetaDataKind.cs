/*
 * Collects the string keys used for custom metadata as constants; every value is spelled the same
 * as its identifier, and all 25 values are distinct, so each name addresses its own entry.
 */
namespace Phx.Components.Technic
{
    /// <summary>
    /// Keys of the custom meta data.
    /// </summary>
    public static class CustomMetaDataKind
    {
        /// <summary>
        /// Being const, these values are copied into each assembly that uses them at build time;
        /// changing one requires rebuilding those assemblies, or they keep looking up the old key.
        /// </summary>
        public const string YcMetaDataDict = "YcMetaDataDict";
        public const string ShapeBorderMetaData = "ShapeBorderMetaData";
        public const string IntarsiaColorRanges = "IntarsiaColorRanges";
        public const string YcColorRanges = "YcColorRanges";
        public const string ActionNeighbor = "ActionNeighbor";
        public const string StateNeighbor = "StateNeighbor";
        public const string CaInternalInformation = "CaInternalInformation";
        public const string DoSuppressKnitIn = "DoSuppressKnitIn";
        public const string StitchLengthFromControlColumn = "StitchLengthFromControlColumn";
        public const string CaRowId = "CaRowId";
        public const string OriginalRow = "OriginalRow";
        public const string CaConditionalNumbers = "CaConditionalNumbers";
        public const string YcKickDataDict = "YcKickDataDict";
        public const string BindingDict = "BindingDict";
        public const string MatchingRowInfo = "MatchingRowInfo";
        public const string IsReferenceRow = "IsReferenceRow";
        public const string MoveCount = "MoveCount";
        public const string IsExpandedKa = "IsExpandedKa";
        public const string IsInversePlating = "IsInversePlating";
        public const string IsInsertedByCollisionPrevention = "IsInsertedByCollisionPrevention";
        public const string IsInsertedByBorderTracking = "IsInsertedByBorderTracking";
        public const string KaFormModulAttribute = "KaFormModulAttribute";
        public const string UidOfFirstRowForTechnicalProcessing = "UidOfFirstRowForTechnicalProcessing";
        public const string IsPUSortRowsPerformed = "IsPUSortRowsPerformed";
        /// <summary>
        /// A new key must get a value no other constant uses; a repeated value would make two names
        /// read and write the same entry.
        /// </summary>
        public const string IsBindOffInserted = "IsBindOffInserted";
    }
}
