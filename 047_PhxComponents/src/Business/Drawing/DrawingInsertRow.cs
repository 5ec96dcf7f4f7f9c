using Phx.Components.Native.Drawing;
namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Drawing object that inserts one or more rows
    /// </summary>
    /// <seealso cref="Phx.Components.Business.Drawing.DrawingBase" />
    internal sealed class DrawingInsertRow : DrawingFillingBase
    {
        private CopyModeKind copyMode;
        private InsertModeKind insertMode;
        /// <summary>
        /// Defaults are one row inserted above; they must match CanResetSettings and
        /// LoadDefaultSettings.
        /// </summary>
        private ushort insertCount = 1;
        private InsertDirection insertDirection = InsertDirection.Above;
        /// <summary>
        /// Gets or sets the copy mode: in case of 'CopyAdjacentElements' source color is replaced with the color of
        /// the adjacent element, otherwise the destination color is used.
        /// </summary>
        /// <value>
        /// The copy mode.
        /// </value>
        public CopyModeKind CopyMode
        {
            get
            {
                return copyMode;
            }
            set
            {
                // Every assignment raises the change event, even when the value is the same.
                copyMode = value;
                OnChanged(DrawingProperty.DrawingInsertRowCopyMode);
            }
        }
        /// <summary>
        /// Gets or sets the insert mode.
        /// </summary>
        /// <value>
        /// The insert mode.
        /// </value>
        public InsertModeKind InsertMode
        {
            get
            {
                return insertMode;
            }
            set
            {
                insertMode = value;
                OnChanged(DrawingProperty.DrawingInsertRowInsertMode);
            }
        }
        public override bool HasFixedNumberOfGraspers
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Gets or sets the number of rows that are inserted.
        /// </summary>
        /// <value>
        /// The insert count.
        /// </value>
        public ushort InsertCount
        {
            get
            {
                return insertCount;
            }
            set
            {
                // No range check is done here, so zero passes through to the consumers unchanged.
                insertCount = value;
                OnChanged(DrawingProperty.DrawingInsertRowInsertCount);
            }
        }
        /// <summary>
        /// Gets or sets the insert direction, either above or below.
        /// </summary>
        /// <value>
        /// The insert direction.
        /// </value>
        public InsertDirection InsertDirection
        {
            get
            {
                return insertDirection;
            }
            set
            {
                insertDirection = value;
                OnChanged(DrawingProperty.DrawingInsertRowInsertDirection);
            }
        }
        public override int MaxGraspers
        {
            get
            {
                return 1;
            }
        }
        public override bool CanResetSettings()
        {
            // Mirrors LoadDefaultSettings; any new default must be changed in both places or reset
            // stays enabled after resetting.
            return InsertCount != 1 || InsertDirection != InsertDirection.Above || CopyMode != CopyModeKind.None || insertMode != InsertModeKind.InsertDrawingAttributes;
        }
        internal override void LoadDefaultSettings()
        {
            // Each setter raises its own change event, so a reset sends four notifications.
            InsertCount = 1;
            InsertDirection = InsertDirection.Above;
            CopyMode = CopyModeKind.None;
            InsertMode = InsertModeKind.InsertDrawingAttributes;
        }
    }
}
