using System.Runtime.InteropServices;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;

namespace Phx.Components.Business.Localizing;

/// <summary>
/// The Guid fixes the COM identity of this interface, so it has to stay the same for anything that
/// binds by that id.
/// </summary>
[Guid("451AF22C-744A-4445-81A6-E3640632D335")]
public interface ILocalizer
{
    /// <summary>
    /// Copy a knitting element to the target pattern element collection. You have still to call
    /// AdaptReferences like SinglePattern.
    /// </summary>
    /// <param name="moduleToLocalize"></param>
    /// <param name="targetCollection"></param>
    /// <param name="localizedModule"></param>
    /// <param name="addToCollection"> The new module will be added to the collection or not. </param>
    void LocalizeKnittingElement(
        [NotNull] IModuleData moduleToLocalize,
        [NotNull] IModuleCollection targetCollection,
        out IModuleData localizedModule,
        bool addToCollection = true);

    /// <summary>
    /// Overload with no addToCollection switch that returns the copy as an IModuleRegionHost
    /// instead of IModuleData.
    /// </summary>
    void LocalizeKnittingElement([NotNull] IModuleData moduleToLocalize,
                                 [NotNull] IModuleCollection targetCollection,
                                 out IModuleRegionHost localizedModuleRegionHost);

    /// <summary>
    /// Copy a color arrangement to the target color arrangement collection. You have still to call
    /// AdaptReferences like SinglePattern.
    /// </summary>
    /// <param name="caToLocalize"></param>
    /// <param name="targetCollection"></param>
    /// <param name="localizedCa"></param>
    /// <param name="addToCollection"> The new color arrangement will be added to the collection or not. </param>
    void LocalizeColorArrangement([NotNull] IColorArrangementData caToLocalize,
                                  [NotNull] IColorArrangementCollection targetCollection,
                                  out IColorArrangementData localizedCa,
                                  bool addToCollection = true);

    /// <summary>
    /// Copy a module arrangement to the target module arrangement collection. You have still to call
    /// AdaptReferences like SinglePattern.
    /// </summary>
    /// <param name="maToLocalize"></param>
    /// <param name="targetCollection"></param>
    /// <param name="localizedKa"></param>
    /// <param name="addToCollection"> The new module arrrangement will be added to the collection or not. </param>
    void LocalizeModuleArrangement([NotNull] IModuleArrangementData maToLocalize,
                                   [NotNull] IModuleArrangementCollection targetCollection,
                                   out IModuleArrangementData localizedKa,
                                   bool addToCollection = true);

    /// <summary>
    /// Copy a pattern element to the target pattern element collection. You have still to call
    /// AdaptReferences like SinglePattern.
    /// </summary>
    /// <param name="patternElementToLocalize"></param>
    /// <param name="targetCollection"></param>
    /// <param name="localizedPatternElement"></param>
    /// <param name="addToCollection"> The new pattern element will be added to the collection or not. </param>
    void LocalizePatternElement([NotNull] IPatternElementData patternElementToLocalize,
                                [NotNull] IPatternElementCollection targetCollection,
                                out IPatternElementData localizedPatternElement,
                                bool addToCollection = true);

    /// <summary>
    /// Copies form data tables from the source presenter to the target presenter for an existing
    /// pattern element. All three arguments must be non-null.
    /// </summary>
    void LocalizeFormDataTablesToPatternElement(
        [NotNull] IPatternElementData patternElement,
        [NotNull] IFormDataTablePresenter sourceRasterFormDataTablesPresenter,
        [NotNull] IFormDataTablePresenter targetRasterFormDataTablesPresenter);

    /// <summary>
    /// Same copy as above, but the result is a temporary pattern element returned through the out
    /// parameter.
    /// </summary>
    void LocalizeFormDataTablesToTemporaryPatternElement(
        [NotNull] IPatternElementData sourcePatternElement,
        [NotNull] IFormDataTablePresenter sourceRasterFormDataTablesPresenter,
        [NotNull] IFormDataTablePresenter targetRasterFormDataTablesPresenter,
        out IPatternElementData tmpRasterFormDataLocalizedPatternElement);

    /// <summary>
    /// Unlike the other copy methods, this has no out result and no addToCollection switch.
    /// </summary>
    void LocalizeSinglePattern([NotNull] ISinglePatternData sourceSinglePattern, [NotNull] IPatternCollection targetCollection);

    /// <summary>
    /// Copy a shape to the target shape collection. You have still to call AdaptShapeReferencesToPattern if
    /// shape is used in a single pattern.
    /// </summary>
    /// <seealso cref="M:Vision.Service.SinglePatternWindow.ViewModel.SinglePatternItemViewModel.AdjustShapeReferences()" />
    [NotNull]
    ISingleShapeData LocalizeShape([NotNull] ISingleShapeData sourceSingleShape,
                                   [NotNull] IShapeCollection targetShapeCollection);

    /// <summary>
    /// Copy a shape to the target shape collection. You have still to call AdaptShapeReferencesToPattern if
    /// shape is used in a single pattern.
    /// </summary>
    /// <seealso cref="M:Vision.Service.SinglePatternWindow.ViewModel.SinglePatternItemViewModel.AdjustShapeReferences()" />
    /// <param name="sourceSingleShape"></param>
    /// <param name="targetShapeCollection"></param>
    /// <returns>localized shape or null if wrong fabric type </returns>
    [CanBeNull]
    ISingleShapeData LocalizeShapeForGks([NotNull] ISingleShapeData sourceSingleShape,
                                         [NotNull] IShapeCollection targetShapeCollection);

    /// <summary>
    /// Takes a Key16 and returns one instead of using an out parameter. Both row-range mark
    /// arguments must be non-null.
    /// </summary>
    Key16 LocalizeRowRangeMarkTableItem([NotNull] ITableRefRowRangeMark sourceTableRowRangeMark,
                                        [NotNull] ITableRefRowRangeMark targetTableRowRangeMark,
                                        Key16 key);

    /// <summary>
    /// Copies a whole yarn collection, with no per-item result and no addToCollection switch.
    /// </summary>
    void LocalizeYarnElements([NotNull] IYarnElementCollection sourceCollection,
                              [NotNull] IYarnElementCollection targetCollection);

    /// <summary>
    /// Copies a single yarn element. addToCollection defaults to true, as for the other element
    /// copies.
    /// </summary>
    void LocalizeYarnElement([NotNull] IYarnBaseElementData yarnElementToLocalize, [NotNull] IYarnElementCollection targetCollection, out IYarnBaseElementData localizedYarnElement, bool addToCollection = true);
}
