/*
 * Checks whether features are available for six kinds of data: a pattern collection, a shape
 * collection, a pattern element, a module, a color arrangement and a module arrangement. Each
 * overload takes a non-null argument and returns a bool.
 */
namespace Phx.Components.Business
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Shape;

    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Interface mandatory for COM")]
    [Guid("613d8853-e123-4742-9852-9eba2f8e776b")]
    public interface IFeatureCheck
    {
        bool AreFeaturesAvailable([NotNull] IPatternCollection patternCollection);

        bool AreFeaturesAvailable([NotNull] IShapeCollection shapeCollection);

        /// <summary>
        /// The overload is chosen by the argument's static type, so pass the specific interface.
        /// </summary>
        bool AreFeaturesAvailable([NotNull] IPatternElementData pe);

        bool AreFeaturesAvailable([NotNull] IModuleData ke);

        bool AreFeaturesAvailable([NotNull] IColorArrangementData ca);

        bool AreFeaturesAvailable([NotNull] IModuleArrangementData ka);
    }
}
