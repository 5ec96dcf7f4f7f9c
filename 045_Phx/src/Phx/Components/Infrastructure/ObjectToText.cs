/*
 * Pairs a display string with any object, so list controls show Text through ToString while
 * keeping the object.
 */
namespace Phx.Components.Infrastructure;

public struct ObjectToText<T>
{
    public ObjectToText(string text, T objectRef)
    {
        Text = text;
        Object = objectRef;
    }

    public string Text { get; set; }
    public T Object { get; set; }

    public override string ToString()
    {
        return Text;
    }
}
