using Phx.Components.Business.Grading;

namespace Phx.Components.Business
{
    /// <summary>
    ///     Business Objekt für <see cref="ShapingGrading" /> spezifische infos zu den Stepinfos – hier wird noch eine
    ///     Typisierung auf <see cref="ShapingGrading" /> hinzugefügt
    /// </summary>
    internal class StitchDensityBusinessForGrading : StitchDensityBusinessBase, IStitchDensityBusinessForGrading
    {
        #region Constructors
        /// <summary>
        /// Only a ShapingGrading can be passed in, which keeps the typed Shaping property below
        /// consistent with the base property.
        /// </summary>
        internal StitchDensityBusinessForGrading(ShapingGrading shaping) : base(shaping)
        {
        }
        #endregion

        #region Properties
        /// <inheritdoc cref="IStitchDensityBusinessForGrading.Shaping" />
        public new ShapingGrading Shaping => base.Shaping as ShapingGrading;
        #endregion
    }
}
