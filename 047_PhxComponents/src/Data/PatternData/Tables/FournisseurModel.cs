/*
 * Names a Fournisseur model; values run from 0 to 5 in declaration order.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum FournisseurModel
{
	EFS820,
	EFS920,
	ULTRAFEED,
	MSF_ATC,
	UNIFEED,
    SPIN2
}
