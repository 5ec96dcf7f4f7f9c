/*
 * Singleton-marked cache exposing a mutable dictionary that maps objects to sequences of objects.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
    [Singleton]
    [Guid("CDA96070-D6FD-46F8-8AD3-2429DD4DCADF")]
    public interface IBusinessCache
    {
        IDictionary<object, IEnumerable<object>> RearrangeObjects { get; }
    }
}
