/*
 * Adds one read-only ModuleArrangement reference to the IStateDataBase contract; no setter is
 * declared, so this interface gives no way to replace the arrangement.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using _ = System.Int32;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Collections of module arrangement data.
    /// </summary>
    public interface IModuleArrangementStateData : IStateDataBase
    {
        #region non-static Properties

        IModuleArrangementData ModuleArrangement
        {
            get;
        }

        #endregion non-static Properties
    }
}
