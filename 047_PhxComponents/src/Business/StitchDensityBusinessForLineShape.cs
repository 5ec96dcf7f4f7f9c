using Phx.Components.Business.LineShape;

namespace Phx.Components.Business
{
    /// <summary>
    ///     Business Objekt für <see cref="ShapingLineShape" /> spezifische infos zu den Stepinfos – hier wird noch eine
    ///     Typisierung auf <see cref="ShapingLineShape" /> hinzugefügt
    /// </summary>
    internal class StitchDensityBusinessForLineShape : StitchDensityBusinessBase, IStitchDensityBusinessForLineShape
    {
        #region Constructors
        /// <summary>
        /// Only a ShapingLineShape can be passed in, which keeps the typed Shaping property below
        /// consistent with the base property.
        /// </summary>
        internal StitchDensityBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
        {
        }
        #endregion

        #region Properties
        /// <inheritdoc cref="IStitchDensityBusinessForLineShape.Shaping" />
        public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;
        #endregion
    }
}
