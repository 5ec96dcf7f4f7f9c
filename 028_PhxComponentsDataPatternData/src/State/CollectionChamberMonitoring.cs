
/*
 * Monitoring settings: plain Off and On, then BMS Off and On.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum CollectionChamberMonitoring
{
    Off,
    On,
    BMSOff,
    BMSOn
}
