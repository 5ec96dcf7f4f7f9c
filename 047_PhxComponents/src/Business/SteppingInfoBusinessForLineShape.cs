using Phx.Components.Business.LineShape;

namespace Phx.Components.Business
{
    /// <summary>
    ///     Business Objekt für LineShape spezifische Infos zu den Stepinfos – hier wird noch eine Typisierung
    ///     auf <see cref="ShapingLineShape" /> hinzugefügt
    /// </summary>
    internal class SteppingInfoBusinessForLineShape : SteppingInfoBusinessBase, ISteppingInfoBusinessForLineShape
    {
        #region Constructors
        /// <summary>
        /// The constructor accepts only a ShapingLineShape, so the typed Shaping property below
        /// never yields null through the "as" cast for instances built here.
        /// </summary>
        internal SteppingInfoBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
        {
        }
        #endregion

        #region Properties
        /// <inheritdoc cref="ISteppingInfoBusinessForLineShape.Shaping" />
        public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;
        #endregion
    }
}
