/*
 * Holds one FournisseurIndex table entry with an SfoiIndex number and an optional color; unlike
 * the sibling entries, its setters record no undo tasks, mark nothing modified and raise no
 * events.
 */
using System.Windows.Media;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefFournisseurIndex : TableItemRefBase, ITableItemRefFournisseurIndex
{
    /// <summary>
    /// Stays null until ItemColor is set, and the getter then returns a transparent color.
    /// </summary>
    private DataColor?        itemColor;


    public TableItemRefFournisseurIndex(TableRefFournisseurIndex? modifyParent)
        : base(modifyParent) { }

    public override TableKind Kind => TableKind.FournisseurIndex;

    public ushort SfoiIndex { get; set; }

    public DataColor ItemColor
    {
        get => itemColor ?? new DataColor(Colors.Transparent);
        set
        {
            itemColor = value;
        }
    }

    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        CopyTo((TableItemRefFournisseurIndex)item, withKey);
    }

    public void CopyTo(TableItemRefFournisseurIndex target, bool withKey = false)
    {
        base.CopyTo(target, withKey);
        target.SfoiIndex = SfoiIndex;
        // Copies the field rather than the property, so an unset color stays null on the target
        // instead of becoming transparent.
        target.itemColor = itemColor;
    }

    public override ITableItemRefBase PhxCloneIntern()
    {
        return null!;
    }



    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
    }
}
