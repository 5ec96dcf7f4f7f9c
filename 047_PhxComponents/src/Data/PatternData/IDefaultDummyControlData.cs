using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
namespace Phx.Components.Data.PatternData;

/// <summary>
/// Immutable Dummy to be used for non existing Defaults of Controldata 
/// - <see cref="Phx.PhxCommon.TryCastOrNull{TBase,TDerived}"/>
/// - use  <see cref="ControlData.GetInstance()"/> for your instance
/// </summary>
[Guid("698B9FB9-A7B7-4F3B-AEF9-F01C793410D0")]
[Phx.SingletonAttribute()]
public interface IDefaultDummyControlData : IControlDataBaseRw
{
    /// <summary>
    /// Common overload for Save
    /// </summary>
    YElement Save(IStorageSchema schema, YElement targetNode, ControlDataKind controlDataKind);

    /// <summary>
    /// Common overload for Load
    /// </summary>
    bool Load(YElement node, out ControlDataKind kind);
}
