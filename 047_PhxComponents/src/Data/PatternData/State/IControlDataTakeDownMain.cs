/*
 * Declares two read-only take-down interfaces. Each exposes nullable settings and a GetWriteable
 * that returns its own editable form.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTakeDownMain : IControlDataBase
    {
        /// <summary>
        /// Main take-down holds an instruction plus a ushort value and a Key16 key.
        /// </summary>
        IControlDataEnums.TakeDownMain? TakeDownMainInstruction { get; }
        ushort? Value { get; }
        Key16? Key { get; }

        IControlDataTakeDownMainRw GetWriteable();
    }

    /// <summary>
    /// Opening variant with a nullable open instruction and a byte closing delay time, 0 to 255.
    /// </summary>
    public interface IControlDataTakeDownMainOpen : IControlDataBase
    {
        IControlDataEnums.TakeDownMainOpen? TakeDownMainOpenInstruction { get; }
        byte? ClosingDelayTime { get; }

        IControlDataTakeDownMainOpenRw GetWriteable();
    }
}
