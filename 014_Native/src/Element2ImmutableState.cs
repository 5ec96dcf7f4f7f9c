/// <summary>
/// Declares an empty sealed class with no fields, so instances carry no data.
/// </summary>
internal sealed class Element2ImmutableState
{
    public Element2ImmutableState()
    {
    }
}
