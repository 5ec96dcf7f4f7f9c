namespace Phx.Components.Business
{
    /// <summary>
    /// Has no Flags attribute, yet Both is 3, which numerically equals Horizontal | Vertical.
    /// </summary>
    public enum FixedDirectionType
    {
        None,
        Horizontal,
        Vertical,
        Both
    }
}
