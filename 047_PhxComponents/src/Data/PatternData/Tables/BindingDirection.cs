/*
 * Binding direction: knit in is 0 and knit out is 1.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum BindingDirection
{
	KnitIn = 0,
	KnitOut = 1,
}
