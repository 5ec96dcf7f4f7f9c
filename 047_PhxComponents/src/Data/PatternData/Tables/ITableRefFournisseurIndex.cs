namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Table of the fournisseur indexes of a pattern project.
/// </summary>
public interface ITableRefFournisseurIndex :
    ITableRefBase<ITableItemRefFournisseurIndex>
{
}
