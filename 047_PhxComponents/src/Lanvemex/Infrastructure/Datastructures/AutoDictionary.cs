using System.Collections.Generic;

namespace Phx.Infrastructure.Datastructures
{
	/// <summary>
	/// same as the C# Dictionary class, except rather than throw an exception, it returns null
	/// if the indexed element does not exist.  Useful for Dictionary&lt;string, object&gt;.
	/// </summary>
	/// <typeparam name="T1"></typeparam>
	/// <typeparam name="T2"></typeparam>
	public class AutoDictionary<T1, T2> : Dictionary<T1, T2> where T2 : class
	{
		/// <summary>
		/// The setter adds a missing key and overwrites an existing one, so it never throws for a
		/// key that is absent.
		/// </summary>
		public new T2 this[T1 index]
		{
			// A missing key gives null, which cannot be told apart from a key that is stored with
			// a null value.
			get
			{
				T2 value;

				if (TryGetValue(index, out value))
				{
					return value;
				}
				else
					return default(T2);
			}
			set
			{
				if (ContainsKey(index))
				{
					base[index] = value;
				}
				else
					Add(index, value);
			}
		}
	}
}
