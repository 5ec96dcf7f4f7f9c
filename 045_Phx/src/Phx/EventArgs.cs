/*
 * Three-value event payload. The constructor copies its arguments into get-only properties, so a
 * handler can read the values but cannot replace them.
 */
using System;

namespace Phx;

public class EventArgs<TArg1, TArg2, TArg3> : EventArgs
{
    public EventArgs(TArg1 first, TArg2 second, TArg3 third)
    {
        this.FirstArgument = first;
        this.SecondArgument = second;
        this.ThirdArgument = third;
    }

    public TArg1 FirstArgument { get; }

    public TArg2 SecondArgument { get; }

    public TArg3 ThirdArgument { get; }
}
