/*
 * Treats a missing value and a sentinel value alike as not valid.
 */
namespace Phx.Components.Data
{
	public static class NullableTExtensions
	{
		public static bool IsKeyValid(this Key16? key)
		{
			// A key of zero counts as invalid, the same as no key.
			return key.HasValue && key.Value.Key != 0;
		}

		public static bool IsValid(this ushort? value, ushort invalidValue = 0)
		{
			return value.HasValue && value.Value != invalidValue;
		}
	}
}
