/*
 * Declares a parameterless marker attribute that can be applied only to enum types.
 */
using System;

namespace Phx.Components.Data
{
	namespace PatternData
	{
		[AttributeUsage(AttributeTargets.Enum)]
		public sealed class M1PlusImportAttribute : Attribute
		{
			public M1PlusImportAttribute() { }
		}
	}
}
