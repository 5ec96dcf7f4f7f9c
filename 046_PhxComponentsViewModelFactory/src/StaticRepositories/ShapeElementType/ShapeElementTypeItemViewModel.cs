/*
 * Wraps one shape element type as a list item with a translated caption and two indicator icon
 * names, a normal one and a white one. The constructor stores the value first and then runs the
 * language step and the fixed step. Both steps switch on that stored value, so they must run after
 * the assignment. Each listed element type maps to its own translation key and its own icon pair.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType
{
    /// <summary>
    /// Defines the <see cref="ShapeElementTypeItemViewModel" />
    /// </summary>
    public class ShapeElementTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeElementType>, IShapeElementTypeItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeElementTypeItemViewModel"/> class.
        /// </summary>
        public ShapeElementTypeItemViewModel(Data.PatternData.Shape.ShapeElementType shapeElementType)
        {
            // Value must be set before either fill method runs, since both read it to choose their
            // case.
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
            // Each enum member maps to a fixed key in the translation table, for example Gore to
            // "ShapeElementType_Gore".
            string resourceKey = string.Empty;
            switch (Value)
            {
                case Data.PatternData.Shape.ShapeElementType.Base:
                    resourceKey = "ShapeElementType_Base";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Neck:
                    resourceKey = "ShapeElementType_Neck";
                    break;
                case Data.PatternData.Shape.ShapeElementType.ImitatedNeck:
                    resourceKey = "ShapeElementType_ImitatedNeck";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Gore:
                    resourceKey = "ShapeElementType_Gore";
                    break;
                case Data.PatternData.Shape.ShapeElementType.GoreInvers:
                    resourceKey = "ShapeElementType_GoreInvers";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Hole:
                    resourceKey = "ShapeElementType_Hole";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Inside:
                    resourceKey = "ShapeElementType_Inside";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Dart:
                    resourceKey = "ShapeElementType_Dart";
                    break;
            }
            // The caption is read from Translation when this method runs and is stored in
            // DisplayText as a plain string, so it reflects the language active at that moment.
            DisplayText = Translation[resourceKey].ToString();
        }

        /// <summary>
        /// The SetFixedProperties
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            // Starts from a general shape icon as a fallback. An element type without a case below
            // keeps this icon and gets no white variant from this method.
            IndicatorIconResource = Icons.ShapeData16;

            switch (Value)
            {
                // Base names its icon with a literal string rather than an Icons member. Every
                // case builds the white icon by appending "_White", so "BothHalfShapeLine16"
                // becomes "BothHalfShapeLine16_White" and each normal icon is paired with the
                // resource of that suffixed name.
                case Data.PatternData.Shape.ShapeElementType.Base:
                    IndicatorIconResource = "BothHalfShapeLine16";
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Neck:
                    IndicatorIconResource = Icons.VNeck16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.ImitatedNeck:
                    IndicatorIconResource = Icons.VNeckImitated16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Gore:
                    IndicatorIconResource = Icons.GoreShapeElement16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.GoreInvers:
                    IndicatorIconResource = Icons.GoreInversShapeElement16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Hole:
                    IndicatorIconResource = Icons.HoleShapeElement16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Inside:
                    IndicatorIconResource = Icons.InsideShapeElement16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeElementType.Dart:
                    IndicatorIconResource = Icons.DartShapeElement16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
            }
        }

        #endregion
    }
}
