namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// One row of the yarn carrier position table (YPI): the engaging width and the height offset to
/// the left and to the right.
/// </summary>
public class SetupTableItemYpi : SetupTableItemBase
{
    private double engagingWidthLeft;
    private double heightOffsetToLeft;
    private double engagingWidthRight;
    private double heightOffsetToRight;

    public double EngagingWidthLeft
    {
        get => engagingWidthLeft;
        set => Set(ref engagingWidthLeft, value, nameof(EngagingWidthLeft));
    }

    public double HeightOffsetToLeft
    {
        get => heightOffsetToLeft;
        set => Set(ref heightOffsetToLeft, value, nameof(HeightOffsetToLeft));
    }

    public double EngagingWidthRight
    {
        get => engagingWidthRight;
        set => Set(ref engagingWidthRight, value, nameof(EngagingWidthRight));
    }

    public double HeightOffsetToRight
    {
        get => heightOffsetToRight;
        set => Set(ref heightOffsetToRight, value, nameof(HeightOffsetToRight));
    }

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }

    private void Set(ref double field, double value, string propertyName)
    {
        if (field == value)
        {
            return;
        }

        field = value;
        SetModified();
        OnAutoPropertyChanged(propertyName);
    }
}
