/*
 * Records a mismatch between two compared objects by clearing the caller's identical flag and,
 * when doThrow is set, throwing an exception that names the reporting method.
 */
using Phx.Components.Infrastructure.SequentialIO;
using System;
using System.Diagnostics;

namespace Phx.Components.Technic
{
    internal class DebugSupport
    {
        public static void HandleDifference(bool doThrow, ref bool identical)
        {
            identical = false;
            if (doThrow)
            {
                // Identify the calling function
                StackFrame fr = new StackFrame(1, true);
                throw new Exception(fr.GetMethod().Name + "(...)  File:" + fr.GetFileName() + " Line:" + fr.GetFileLineNumber());
            }
        }
    }
}
