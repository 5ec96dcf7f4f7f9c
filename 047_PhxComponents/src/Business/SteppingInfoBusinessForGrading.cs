using Phx.Components.Business.Grading;

namespace Phx.Components.Business
{
    /// <summary>
    ///     Business Objekt für Grading spezifische Infos zu den Stepinfos – hier wird noch eine Typisierung
    ///     auf <see cref="ShapingGrading" /> hinzugefügt
    /// </summary>
    internal class SteppingInfoBusinessForGrading : SteppingInfoBusinessBase, ISteppingInfoBusinessForGrading
    {
        #region Constructors
        /// <summary>
        /// The constructor accepts only a ShapingGrading, so the typed Shaping property below never
        /// yields null through the "as" cast for instances built here.
        /// </summary>
        internal SteppingInfoBusinessForGrading(ShapingGrading shaping) : base(shaping)
        {
        }
        #endregion

        #region Properties
        /// <inheritdoc cref="ISteppingInfoBusinessForGrading.Shaping" />
        public new ShapingGrading Shaping => base.Shaping as ShapingGrading;
        #endregion
    }
}
