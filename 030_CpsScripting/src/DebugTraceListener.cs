/*
 * Sends Trace output to the console by forwarding both write overloads unchanged to Console.
 */
using System;
using System.Diagnostics;

namespace Cps.Scripting
{
    public class DebugTraceListener : TraceListener
    {
        public override void Write(string text)
        {
            Console.Write(text);
        }

        public override void WriteLine(string text)
        {
            Console.WriteLine(text);
        }
    }
}
