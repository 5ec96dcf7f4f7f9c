/*
 * Wraps one shape side anchor as a list item with a translated caption and a tooltip text that
 * notifies listeners when it changes. The constructor stores the anchor and then runs both fill
 * methods, which read it. The fixed step is empty, so there are no icons.
 */
using Phx.Components.Data.PatternData;

using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment
{
    /// <summary>
    /// Defines the <see cref="ShapeMarkAlignmentItemViewModel" />
    /// </summary>
    public class ShapeMarkAlignmentItemViewModel : StaticRepositoryItem<ShapeSideAnchor>, IShapeMarkAlignmentItemViewModel
    {
        #region Fields

        /// <summary>
        /// Defines the <see cref="ToolTipText" />
        /// </summary>
        private string toolTipText;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeMarkAlignmentItemViewModel"/> class.
        /// </summary>
        /// <param name="shapeSide">The shapeSide<see cref="ShapeSideAnchor"/></param>
        public ShapeMarkAlignmentItemViewModel(ShapeSideAnchor shapeSide)
        {
            // Stored first since both fill methods switch on Value.
            Value = shapeSide;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ToolTipText
        /// </summary>
        public string ToolTipText
        {
            get { return toolTipText; }

            set
            {
                // String == compares content, so setting the same text again skips both the store
                // and the notification, and no redundant change event is raised.
                if (ToolTipText == value)
                {
                    return;
                }
                toolTipText = value;
                // Called after the field is updated, so listeners that read ToolTipText in
                // response see the new text.
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Gets the LanguageDependetProperties
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
        {
            // Only the four corner anchors have keys, each formed as "ShapeSideAnchor_" plus the
            // member name, so LeftTop gives "ShapeSideAnchor_LeftTop".
            string resourceKey = string.Empty;
            switch (Value)
            {
                case ShapeSideAnchor.LeftTop:
                    resourceKey = "ShapeSideAnchor_LeftTop";
                    break;
                case ShapeSideAnchor.RightTop:
                    resourceKey = "ShapeSideAnchor_RightTop";
                    break;
                case ShapeSideAnchor.LeftBottom:
                    resourceKey = "ShapeSideAnchor_LeftBottom";
                    break;
                case ShapeSideAnchor.RightBottom:
                    resourceKey = "ShapeSideAnchor_RightBottom";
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
