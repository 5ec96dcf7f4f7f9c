/*
 * Two empty marker attributes, each allowed once on a class, property or field and inherited by
 * subclasses; OptimState puts them on its stroke and action lists.
 */
using System;

namespace Phx.Components.Technic
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    internal class OptiDebugDisplayUpsideDown : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    internal class OptiDebugDisplayStartIndexWithOne : Attribute
    {
    }
}
