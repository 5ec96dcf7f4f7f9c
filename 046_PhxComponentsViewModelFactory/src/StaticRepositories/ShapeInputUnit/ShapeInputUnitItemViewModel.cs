/*
 * Wraps one shape input unit, cm or inch, as a list item with a translated caption and no icons.
 * The constructor stores the unit and then runs both fill methods, which depend on it. The fixed
 * step is empty.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit
{
    /// <summary>
    /// Defines the <see cref="ShapeInputUnitItemViewModel" />
    /// </summary>
    public class ShapeInputUnitItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeInputUnit>, IShapeInputUnitItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeInputUnitItemViewModel"/> class.
        /// </summary>
        public ShapeInputUnitItemViewModel(Data.PatternData.Shape.ShapeInputUnit shapeInputUnit)
        {
            // Stored before the fill methods because both switch on Value.
            Value = shapeInputUnit;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Gets the LanguageDependetProperties
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
        {
            // cm maps to "InputFormatCMDiaNewBoxItem" and inch to "InputFormatInchDiaNewBoxItem".
            // A further unit would need its own case here to get a key.
            string resourceKey = string.Empty;
            switch (Value)
            {
                case Data.PatternData.Shape.ShapeInputUnit.cm:
                    resourceKey = "InputFormatCMDiaNewBoxItem";
                    break;
                case Data.PatternData.Shape.ShapeInputUnit.inch:
                    resourceKey = "InputFormatInchDiaNewBoxItem";
                    break;
            }
            // The caption is read from Translation when this runs and is kept as a plain string.
            DisplayText = Translation[resourceKey].ToString();
        }

        /// <summary>
        /// The SetFixedProperties
        /// </summary>
        protected sealed override void SetFixedProperties() { }

        #endregion
    }
}
