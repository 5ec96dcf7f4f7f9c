using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Phx.Components.Business
{
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Yarn;
    using Phx.Components.Data.PatternData.Yarn.Elements;

    /// <summary>
    /// Interface to verify if the knitting element, color arrangement, module arrangement, or pattern elements have been changed in the database since they have
    /// last been opened, saved or copied.
    /// </summary>
    [Guid( "855D09A3-89C2-4A19-8DA1-3872705E9B79" )]
    public interface IKeOutOfDateVerify
    {
        #region KE

        /// <summary>
        /// Determines whether the module has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="host">The host of the modules to verify.</param>
        /// <returns><c>true</c> if the module has been changed; otherwise <c>false</c>.</returns>
        bool IsKnittingElementInDatabaseOutOfDate( IModuleRegionHost host );

        /// <summary>
        /// Determines whether any module has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="moduleCollection">The modules to verify.</param>
        /// <returns><c>true</c> if the modules have been changed; otherwise <c>false</c>.</returns>
        bool AreKnittingElementsInDatabaseOutOfDate( IModuleCollection moduleCollection );

        /// <summary>
        /// Gets an array of module collections that are out of date.
        /// </summary>
        IModuleRegionHost[] OutOfDateKnittingElementHosts { get; }

        /// <summary>
        /// Begins the check if any module has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="moduleCollection">The modules to verify.</param>
        /// <returns>The started task for the check.</returns>
        Task<bool> BeginAreKnittingElementsInDatabaseOutOfDate( IModuleCollection moduleCollection );

        #endregion

        #region CA

        /// <summary>
        /// Determines whether the color arrangement has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="ca">The color arrangement to verify.</param>
        /// <returns><c>true</c> if the color arrangement has been changed; otherwise <c>false</c>.</returns>
        bool IsColorArrangementInDatabaseOutOfDate( IColorArrangementData ca );

        /// <summary>
        /// Determines whether any color arrangement has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="colorArrangementCollection">The color arrangements to verify.</param>
        /// <returns><c>true</c> if the color arrangements have been changed; otherwise <c>false</c>.</returns>
        bool AreColorArrangementsInDatabaseOutOfDate( IColorArrangementCollection colorArrangementCollection );

        /// <summary>
        /// Gets an array of color arrangements that are out of date.
        /// </summary>
        IColorArrangementData[] OutOfDateColorArrangements { get; }

        /// <summary>
        /// Begins the check if any color arrangement has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="colorArrangementCollection">The color arrangement to verify.</param>
        /// <returns>The started task for the check.</returns>
        Task<bool> BeginAreColorArrangementsInDatabaseOutOfDate( IColorArrangementCollection colorArrangementCollection );

        #endregion

        #region MA

        /// <summary>
        /// Determines whether the module arrangement has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="ma">The module arrangement to verify.</param>
        /// <returns><c>true</c> if the module arrangement has been changed; otherwise <c>false</c>.</returns>
        bool IsModuleArrangementInDatabaseOutOfDate( IModuleArrangementData ma );

        /// <summary>
        /// Determines whether any module arrangement has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="moduleArrangementCollection">The module arrangement to verify.</param>
        /// <returns><c>true</c> if the module arrangements have been changed; otherwise <c>false</c>.</returns>
        bool AreModuleArrangementsInDatabaseOutOfDate( IModuleArrangementCollection moduleArrangementCollection );

        /// <summary>
        /// Gets an array of module arrangements that are out of date.
        /// </summary>
        IModuleArrangementData[] OutOfDateModuleArrangements { get; }

        /// <summary>
        /// Begins the check if any module arrangement has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="moduleArrangementCollection">The module arrangement to verify.</param>
        /// <returns>The started task for the check.</returns>
        Task<bool> BeginAreModuleArrangementsInDatabaseOutOfDate( IModuleArrangementCollection moduleArrangementCollection );

        #endregion

        #region PE

        /// <summary>
        /// Determines whether the pattern element has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="pe">The pattern element to verify.</param>
        /// <returns><c>true</c> if the pattern element has been changed; otherwise <c>false</c>.</returns>
        bool IsPatternElementInDatabaseOutOfDate( IPatternElementData pe );

        /// <summary>
        /// Determines whether any pattern element has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="patternElementCollection">The pattern elements to verify.</param>
        /// <returns><c>true</c> if the pattern elements have been changed; otherwise <c>false</c>.</returns>
        bool ArePatternElementInDatabaseOutOfDate( IPatternElementCollection patternElementCollection );

        /// <summary>
        /// Gets an array of pattern elements that are out of date.
        /// </summary>
        IPatternElementData[] OutOfDatePatternElements { get; }

        /// <summary>
        /// Begins the check if any pattern element has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="patternElementCollection">The pattern elements to verify.</param>
        /// <returns>The started task for the check.</returns>
        Task<bool> BeginArePatternElementsInDatabaseOutOfDate( IPatternElementCollection patternElementCollection );

        #endregion

        #region YE

        /// <summary>
        /// Determines whether the yarn element (YarnType + YarnTexture) has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="ye">The yarn element to verify.</param>
        /// <returns><c>true</c> if the yarn element has been changed; otherwise <c>false</c>.</returns>
        bool IsYarnElementInDatabaseOutOfDate( IYarnBaseElementData ye );

        /// <summary>
        /// Determines whether the yarn texture has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="yarnTextureData">The yarn texture data.</param>
        /// <returns><c>true</c> if the yarn texture has been changed; otherwise <c>false</c>.</returns>
        bool IsYarnTextureInDatabaseOutOfDate( IYarnTextureData yarnTextureData );

        /// <summary>
        /// Determines whether the yarn type has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="yarnTypeData">The yarn type data.</param>
        /// <returns><c>true</c> if the yarn type has been changed; otherwise <c>false</c>.</returns>
        bool IsYarnTypeInDatabaseOutOfDate( IYarnTypeData yarnTypeData );


        /// <summary>
        /// Determines whether any yarn element has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="yarnElementCollection">The yarn element to verify.</param>
        /// <returns><c>true</c> if the yarn elements have been changed; otherwise <c>false</c>.</returns>
        bool AreYarnElementInDatabaseOutOfDate( IYarnElementCollection yarnElementCollection );

        /// <summary>
        /// Gets an array of yarn elements that are out of date.
        /// </summary>
        IYarnBaseElementData[] OutOfDateYarnElements { get; }

        /// <summary>
        /// Begins the check if any yarn element has changed in the database since it was last synchronized.
        /// </summary>
        /// <param name="yarnElementCollection">The yarn element to verify.</param>
        /// <returns>The started task for the check.</returns>
        Task<bool> BeginAreYarnElementsInDatabaseOutOfDate( IYarnElementCollection yarnElementCollection );

        #endregion
    }
}
