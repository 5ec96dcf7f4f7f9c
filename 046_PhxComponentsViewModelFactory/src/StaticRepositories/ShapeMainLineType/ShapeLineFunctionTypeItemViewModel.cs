/*
 * Wraps one shape line function type as a list item with a translated caption and no indicator
 * icons. The constructor stores the value before running the fill methods, which both switch on
 * it. The fixed step is empty.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType
{
    /// <summary>
    /// Defines the <see cref="ShapeLineFunctionTypeItemViewModel" />
    /// </summary>
    public class ShapeLineFunctionTypeItemViewModel : StaticRepositoryItem<ShapeLineFunctionType>, IShapeLineFunctionTypeItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeLineFunctionTypeItemViewModel"/> class.
        /// </summary>
        public ShapeLineFunctionTypeItemViewModel(ShapeLineFunctionType shapeLineFunctionType)
        {
            // Must precede the fill methods, which choose their case from Value.
            Value = shapeLineFunctionType;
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
            // The seven function types map to keys with no shared naming pattern. Narrowing maps
            // to "NarrowGroupLineEdit" but Widening to "WidenLineEditGroup", so a key for a new
            // case has to be matched to the translation table by hand.
            string resourceKey = string.Empty;
            switch (Value)
            {
                case ShapeLineFunctionType.WithoutFunction:
                    resourceKey = "ShapeLineViewModel_Label_WithoutFunction";
                    break;
                case ShapeLineFunctionType.Gore:
                    resourceKey = "GoreLineEditGroup";
                    break;
                case ShapeLineFunctionType.Narrowing:
                    resourceKey = "NarrowGroupLineEdit";
                    break;
                // The multi-step variants have their own keys rather than reusing the single-step
                // ones, so their captions can differ.
                case ShapeLineFunctionType.MultiStepNarrowing:
                    resourceKey = "MultiNarrowGroupLineEdit";
                    break;
                case ShapeLineFunctionType.Widening:
                    resourceKey = "WidenLineEditGroup";
                    break;
                case ShapeLineFunctionType.MultiStepWidening:
                    resourceKey = "MultiWidenLineEditGroup";
                    break;
                case ShapeLineFunctionType.BindOff:
                    resourceKey = "BindOffLineEditGroup";
                    break;
            }
            // The caption is translated once when this runs and is stored as a plain string.
            DisplayText = Translation[resourceKey].ToString();
        }

        /// <summary>
        /// The SetFixedProperties
        /// </summary>
        protected sealed override void SetFixedProperties() { }

        #endregion
    }
}
