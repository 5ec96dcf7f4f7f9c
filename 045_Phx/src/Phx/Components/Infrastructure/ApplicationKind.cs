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
    }
}
