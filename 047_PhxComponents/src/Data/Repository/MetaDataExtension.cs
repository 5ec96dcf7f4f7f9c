namespace Phx.Components.Data.Repository;

public static class MetaDataExtension
{
    // R = ActiveViewType - Property for internal usage
    // G = PreviewStateType - Property for internal usage
    // B = FabricThumbnailStateType - Property for internal usage
	// A = Reserviert weitere internal Properties
	public static ActiveViewType ActiveViewType(this uint metaData) => (ActiveViewType)((byte)(metaData & 0xFF));

    /// <summary>
    /// Byte 1 of the packed value; e.g. 0x00030201 gives 2.
    /// </summary>
    public static PreviewStateType PreviewStateType(this uint metaData) => (PreviewStateType)((byte)((metaData >> 8) & 0xFF));

    public static FabricThumbnailStateType FabricThumbnailStateType(this uint metaData) => (FabricThumbnailStateType)((byte)((metaData >> 16) & 0xFF));

    /// <summary>
    /// Only the lowest byte is replaced; bytes 1 to 3 are kept.
    /// </summary>
    public static uint SetActiveViewType(this uint metaData, ActiveViewType newActiveViewType) => (metaData & (0xFFFFFF00)) | (byte)newActiveViewType;

    public static uint SetPreviewStateType(this uint metaData, PreviewStateType previewStateType) => (metaData & (0xFFFF00FF)) | ((uint)(byte)previewStateType << 8);

    public static uint SetFabricThumbnailStateType(this uint metaData, FabricThumbnailStateType fabricThumbnailStateType) => (metaData & (0xFF00FFFF)) | ((uint)(byte)fabricThumbnailStateType << 16);
}
