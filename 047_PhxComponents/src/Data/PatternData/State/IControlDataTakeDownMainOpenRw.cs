/*
 * Writable opening take-down settings. Both members read back as nullable but are written through
 * setters that take concrete values. SetClosingDelayTime accepts 0 to 255.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("FDC5B145-3468-48AD-AA1D-BA4F7D605FF6")]
    public interface IControlDataTakeDownMainOpenRw : IControlDataBaseRw
    {
        IControlDataEnums.TakeDownMainOpen? TakeDownMainOpenInstruction { get; }
        void SetTakeDownMainOpenInstruction(IControlDataEnums.TakeDownMainOpen value);

        byte? ClosingDelayTime { get; }
        void SetClosingDelayTime(byte value);
    }
}
