namespace Phx.Components.ViewModelFactory.Option.Layout;

/// <summary>
/// Defaults of the window layouts: the serialization id that every document window entry of a new
/// element's default layout gets before the layout is saved (an alphanumeric sequence of 32
/// characters, as the dock site's serialization ids; chosen here, no file gives it).
/// </summary>
public static class LayoutOptionDefaults
{
    public const string DefaultSerializationId = "099355ECA41841B09F43A0DB57D52BFD";
}
