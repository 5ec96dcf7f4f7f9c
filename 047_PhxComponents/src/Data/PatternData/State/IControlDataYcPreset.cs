/*
 * Read-only preset with nullable swing, clamp, clamp-open, border position and
 * exclude-from-combining settings. GetWriteable provides the editable form.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataYcPreset : IControlDataBase
    {
        bool? IsSwing { get; }

        /// <summary>
        /// Clamp and clamp-open each pair an instruction with a row offset held as a nullable
        /// ushort.
        /// </summary>
        ClampInstruction? ClampInstruction { get; }
        ushort? ClampOffsetRows { get; }
        ClampInstruction? ClampOpenInstruction { get; }
        ushort? ClampOpenOffsetRows { get; }

        IControlDataEnums.YCBorderPos? YcBorderPos { get; }
        ushort? YcBorderPosOffsetNeedle { get; }


        bool? IsExcludeFromCombining { get; }

        /// <summary>
        /// IsEmpty is a plain bool, unlike the nullable settings declared around it.
        /// </summary>
        bool IsEmpty { get; }


        IControlDataYcPresetRw GetWriteable();
    }

}
