namespace Phx.Components.UI.Dialogs.Shape.GoreTemplatesSelection
{
    using Phx.Components.UI.BasicControls.BaseClasses;

    /// <summary>
    /// Represents a gore template for auto shape.
    /// </summary>
    public class GoreTemplateItem : ViewModelBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether the gore template has a neck.
        /// </summary>
        public bool HasNeck { get; set; }

        /// <summary>
        /// Gets or sets the tooltip of the gore template.
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Gets or sets the vector image key.
        /// </summary>
        public string ImageVectorKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the gore is a bind-off.
        /// </summary>
        public bool IsBindOff { get; set; }

        /// <summary>
        /// Gets or sets the number of additional rows added on the left side of the gore.
        /// </summary>
        public short NumberOfRowsAdditionalLeft { get; set; }

        /// <summary>
        /// Gets or sets the number of additional rows added on the right side of the gore.
        /// </summary>
        public short NumberOfRowsAdditionalRight { get; set; }

        /// <summary>
        /// Gets or sets the number of rows that the left side of the gore has.
        /// </summary>
        public short NumberOfRowsInGoreLeft { get; set; }

        /// <summary>
        /// Gets or sets the number of rows that the right side of the gore has.
        /// </summary>
        public short NumberOfRowsInGoreRight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a gore with different amount of rows on both sides should be aligned
        /// across the first row to fit inside the outline.
        /// </summary>
        public bool IsAlignNumberOfRows { get; set; }
    }
}
