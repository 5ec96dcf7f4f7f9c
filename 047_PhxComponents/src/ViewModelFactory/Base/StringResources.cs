/*
 * Holds translation keys as string constants, listed in alphabetical order. Because they are
 * const, each value is compiled into the code that uses it, so changing a value means rebuilding
 * those callers and keeping the translated texts under the same string.
 */
namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The translation keys of the static repository items (single shape kinds, positions at the body, sintral execution and instruction positions); each constant is its own key.
/// </summary>
public static class StringResources
{
    /// <summary>
    /// Four execute-function keys: after stroke, before stroke, before system and undefined.
    /// </summary>
    public const string ExecuteFunctionAfterStroke = "ExecuteFunctionAfterStroke";

    public const string ExecuteFunctionBeforeStroke = "ExecuteFunctionBeforeStroke";

    public const string ExecuteFunctionBeforeSystem = "ExecuteFunctionBeforeSystem";

    public const string ExecuteFunctionUndefined = "ExecuteFunctionUndefined";

    /// <summary>
    /// Position keys for front, front and rear, and rear.
    /// </summary>
    public const string SingleShapePositionAtBodyViewModel_Item_PositionFront = "SingleShapePositionAtBodyViewModel_Item_PositionFront";

    public const string SingleShapePositionAtBodyViewModel_Item_PositionFrontAndRear = "SingleShapePositionAtBodyViewModel_Item_PositionFrontAndRear";

    public const string SingleShapePositionAtBodyViewModel_Item_PositionRear = "SingleShapePositionAtBodyViewModel_Item_PositionRear";

    /// <summary>
    /// One shape-kind key per kind, including ShapeKindNone. A new shape kind needs a key here and
    /// a translated text under the same string.
    /// </summary>
    public const string SingleShapeTypeViewModel_Item_ShapeKindBlend = "SingleShapeTypeViewModel_Item_ShapeKindBlend";

    public const string SingleShapeTypeViewModel_Item_ShapeKindBody = "SingleShapeTypeViewModel_Item_ShapeKindBody";

    public const string SingleShapeTypeViewModel_Item_ShapeKindCollar = "SingleShapeTypeViewModel_Item_ShapeKindCollar";

    public const string SingleShapeTypeViewModel_Item_ShapeKindHead = "SingleShapeTypeViewModel_Item_ShapeKindHead";

    public const string SingleShapeTypeViewModel_Item_ShapeKindLeftLeg = "SingleShapeTypeViewModel_Item_ShapeKindLeftLeg";

    public const string SingleShapeTypeViewModel_Item_ShapeKindLeftSleeve = "SingleShapeTypeViewModel_Item_ShapeKindLeftSleeve";

    public const string SingleShapeTypeViewModel_Item_ShapeKindNone = "SingleShapeTypeViewModel_Item_ShapeKindNone";

    public const string SingleShapeTypeViewModel_Item_ShapeKindRightLeg = "SingleShapeTypeViewModel_Item_ShapeKindRightLeg";

    public const string SingleShapeTypeViewModel_Item_ShapeKindRightSleeve = "SingleShapeTypeViewModel_Item_ShapeKindRightSleeve";

    public const string SingleShapeTypeViewModel_Item_ShapeKindSkirt = "SingleShapeTypeViewModel_Item_ShapeKindSkirt";

    public const string SingleShapeTypeViewModel_Item_ShapeKindSleeve = "SingleShapeTypeViewModel_Item_ShapeKindSleeve";

    /// <summary>
    /// Position keys for SintralFunctionTableControl: at end, at start, and at start and end.
    /// </summary>
    public const string Tables_SintralFunctionTableControl_PositionAtEnd = "Tables_SintralFunctionTableControl_PositionAtEnd";

    public const string Tables_SintralFunctionTableControl_PositionAtStart = "Tables_SintralFunctionTableControl_PositionAtStart";

    public const string Tables_SintralFunctionTableControl_PositionAtStartAndEnd = "Tables_SintralFunctionTableControl_PositionAtStartAndEnd";
}
