namespace System;

/// <summary>
/// Event arguments carrying one value, fixed at construction.
/// </summary>
public class EventArgs<TArg> : EventArgs
{
    public EventArgs(TArg argument)
    {
        this.Argument = argument;
    }

    public TArg Argument { get; }
}

/// <summary>
/// Event arguments carrying two values, fixed at construction.
/// </summary>
public class EventArgs<TArg1, TArg2> : EventArgs
{
    public EventArgs(TArg1 first, TArg2 second)
    {
        this.FirstArgument = first;
        this.SecondArgument = second;
    }

    public TArg1 FirstArgument { get; }

    public TArg2 SecondArgument { get; }
}
