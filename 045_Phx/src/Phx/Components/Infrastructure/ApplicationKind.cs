namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order. Inserting or reordering changes
    /// any number already stored or passed.
    /// </summary>
    public enum ApplicationKind
    {
        Cps,

        KnitExplorer,

        TemplateEditor,

        AutoTest,

        ExtractFromSpf,

        SetupEditor,

        BuildSdfFromFileSystem,

        YarnExplorer,

        UnitTest,

        DxfImport,

        UserTemplateEditor,

        SintralCheck,

        UploadToPatternShop,

        SequenceEditor,

        /// <summary>
        /// The board pattern program, which stores elements without a modification history. It is
        /// not part of this version, so no run has this kind.
        /// </summary>
        BoardPattern,

        /// <summary>
        /// The assembly automation run, which uses no event aggregator (ExpandedStateUpdater does
        /// not subscribe in it). It is not part of this version, so no run has this kind.
        /// </summary>
        AssemblyAutomation,
    }
}
