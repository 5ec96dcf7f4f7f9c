/*
 * Lists nine layout configuration item properties, numbered implicitly from zero, so reordering
 * shifts every later value.
 */
namespace Phx.Components.ViewModelFactory.Option.Layout.Enum
{
    public enum LayoutConfigurationItemProperties
    {
        SortIndex,
        UserDefinedName,
        TranslationNameKey,
        Layout,
        ViewConfiguration,
        MainWindowPositionSizeAndWindowsState,
        Type,
        PreviewImage,
        Id,
    }
}
