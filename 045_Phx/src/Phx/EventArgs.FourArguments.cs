/*
 * Immutable event payload that carries four values of independent types. The constructor stores
 * them in order, and each value is exposed through a read-only property.
 */
using System;

namespace Phx;

public class EventArgs<TArg1, TArg2, TArg3, TArg4> : EventArgs
{
    public EventArgs(TArg1 first, TArg2 second, TArg3 third, TArg4 fourth)
    {
        this.FirstArgument = first;
        this.SecondArgument = second;
        this.ThirdArgument = third;
        this.FourthArgument = fourth;
    }

    public TArg1 FirstArgument { get; }

    public TArg2 SecondArgument { get; }

    public TArg3 ThirdArgument { get; }

    public TArg4 FourthArgument { get; }
}
