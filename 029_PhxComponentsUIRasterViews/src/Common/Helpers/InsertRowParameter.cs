/*
 * Carries the settings for one row-insert operation (target row, direction, count, insert mode,
 * copy flags and optional drawing attributes), plus derived flags that decide what gets copied.
 */
namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    using Phx.Components.Business.IDrawingAttribute;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Native.Drawing;
    using JetBrains.Annotations;

    internal class InsertRowParameter
    {
        public CopyModeKind CopyMode { get; set; }

        public bool DeselectNewRows { get; set; }

        public bool DoCopyControlData
        {
            get
            {
                // Copying is turned off whenever drawing attributes are inserted; otherwise the
                // ControlData bit must be set in CopyMode, so a combined mask that includes
                // ControlData also qualifies.
                return !this.IsInsertModeDrawingAttributes &&
                       (this.CopyMode & CopyModeKind.ControlData) == CopyModeKind.ControlData;
            }
        }

        public bool DoCopyNeedleData
        {
            get
            {
                return !this.IsInsertModeDrawingAttributes &&
                       (this.CopyMode & CopyModeKind.NeedleData) == CopyModeKind.NeedleData;
            }
        }

        [CanBeNull] public IDictionaryDrawingAttributes DrawingAttributes { get; set; }

        public int InsertCount { get; set; }

        public InsertDirectionVerticalKind InsertDirection { get; set; }

        public InsertModeKind InsertMode { get; set; }

        public bool IsInsertAbove => this.InsertDirection == InsertDirectionVerticalKind.Above;

        public bool IsInsertBelow => this.InsertDirection == InsertDirectionVerticalKind.Below;

        public bool IsInsertModeDrawingAttributes
        {
            // Needs both the mode and a non-null dictionary; if the mode is
            // InsertDrawingAttributes but no attributes are set, this is false and the copy flags
            // apply again.
            get { return this.InsertMode == InsertModeKind.InsertDrawingAttributes && this.DrawingAttributes != null; }
        }

        public IRowData TargetRow { get; set; }
    }
}
