namespace Phx.Components.UI.Dialogs.Shape.ImportImage
{
    using Phx.Components.Data;

    /// <summary>
    /// Represents the result of the import image dialog.
    /// </summary>
    public struct ImportImageDialogResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether new stitch density should be created.
        /// </summary>
        public bool CreateNewStitchDensity { get; set; }

        /// <summary>
        /// Gets or sets the description of the new stitch density.
        /// </summary>
        public string NewStitchDensityDescription { get; set; }

        /// <summary>
        /// Gets or sets the height of the new stitch density.
        /// </summary>
        public double NewStitchDensityHeight { get; set; }

        /// <summary>
        /// Gets or sets the width of the new stitch density.
        /// </summary>
        public double NewStitchDensityWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a stitch density should be used.
        /// </summary>
        public bool UseStitchDensity { get; set; }

        /// <summary>
        /// Gets or sets the key of the stitch density to use.
        /// </summary>
        public Key16 StitchDensityKey { get; set; }
    }
}
