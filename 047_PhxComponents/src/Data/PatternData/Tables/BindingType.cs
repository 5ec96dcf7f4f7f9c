/*
 * Binding setting: automatic is 0, on is 1 and off is 2.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum BindingType
{
	Automatic = 0,
	On = 1,
	Off = 2,
}
