using System;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

/// <summary>
/// The ids of the raster views' predefined display parameter entries (the presets each view option
/// adds, and the five user definitions every display parameter option holds). The ids are saved with
/// the options and picked here (no file gives them); the display parameter items choose their icons
/// by them.
/// </summary>
public static class SymbolViewDisplayParameterDefaultOption
{
    /// <summary>The id of the yarn colours preset.</summary>
    public static readonly Guid YarnColorsId = new Guid("dfc8a02a-48ee-44fe-bbd2-e4d33638a721");

    /// <summary>The id of the stitch length colours preset.</summary>
    public static readonly Guid StitchLengthId = new Guid("ce36c3c2-b39e-4180-92d4-0e29528a6862");

    /// <summary>The id of the stitch length group preset.</summary>
    public static readonly Guid StitchLengthGroupId = new Guid("3b99221a-83e6-4fb1-8779-0696dfde2f73");

    /// <summary>The id of the knitting element colours preset.</summary>
    public static readonly Guid KnittingElementColorsId = new Guid("c00a208e-3fb0-4baf-ab53-7d171f6827ce");

    /// <summary>The id of the yarn carrier colours preset.</summary>
    public static readonly Guid YarnCarrierColorsId = new Guid("cbb3661c-e381-47f4-b364-2a1ae995758c");

    /// <summary>The id of the preset with background and foreground disabled.</summary>
    public static readonly Guid BackgroundAndForegroundDisabled = new Guid("6b7df1b6-07cd-41fd-a72d-e1ed914fef9d");

    /// <summary>The id of the preset with the pattern colour background and the foreground disabled.</summary>
    public static readonly Guid BackgroundPatternColorAndForegroundDisabled = new Guid("bfc7beba-dc61-4a80-bf6b-2a072d826a02");

    /// <summary>The id of the user definition #1.</summary>
    public static readonly Guid UserDefinitionId1 = new Guid("008860c3-f70f-409d-9c8b-e8f9d0e375ea");

    /// <summary>The id of the user definition #2.</summary>
    public static readonly Guid UserDefinitionId2 = new Guid("b56dd637-fb31-4fdc-a8e8-0f09d77058f9");

    /// <summary>The id of the user definition #3.</summary>
    public static readonly Guid UserDefinitionId3 = new Guid("34dbe91c-7906-48d9-a472-0fa7918e1189");

    /// <summary>The id of the user definition #4.</summary>
    public static readonly Guid UserDefinitionId4 = new Guid("3b7eb0be-5ed4-46dd-bb87-1a37941bf20c");

    /// <summary>The id of the user definition #5.</summary>
    public static readonly Guid UserDefinitionId5 = new Guid("c5abacbd-de03-4aca-93d1-f5fbaee84c36");
}
