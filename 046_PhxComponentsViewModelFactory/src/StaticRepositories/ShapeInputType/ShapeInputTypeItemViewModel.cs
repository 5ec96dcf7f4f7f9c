/*
 * Wraps one shape input type as a list item whose only content is a translated caption. The
 * constructor stores the value and then runs both fill methods, which read it. The fixed-property
 * step is empty, so these items carry no indicator icons.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType
{
    /// <summary>
    /// Defines the <see cref="ShapeInputTypeItemViewModel" />
    /// </summary>
    public class ShapeInputTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeInputType>, IShapeInputTypeItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeInputTypeItemViewModel"/> class.
        /// </summary>
        public ShapeInputTypeItemViewModel(Data.PatternData.Shape.ShapeInputType shapeElementType)
        {
            // Stored first because both fill methods switch on Value.
            Value = shapeElementType;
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
            // Each of the four input types maps to a key of the form InputFormat…DiaNewBoxItem.
            // Grading uses the Line key, "InputFormatLineDiaNewBoxItem", and a type with no case
            // here needs a new key added alongside.
            string resourceKey = string.Empty;
            switch (Value)
            {
                case Data.PatternData.Shape.ShapeInputType.Steps:
                    resourceKey = "InputFormatStepDiaNewBoxItem";
                    break;
                case Data.PatternData.Shape.ShapeInputType.Stitches:
                    resourceKey = "InputFormatStitchDiaNewBoxItem";
                    break;
                case Data.PatternData.Shape.ShapeInputType.Grading:
                    resourceKey = "InputFormatLineDiaNewBoxItem";
                    break;
                case Data.PatternData.Shape.ShapeInputType.HandKnitting:
                    resourceKey = "InputFormatHandknittingDiaNewBoxItem";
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
