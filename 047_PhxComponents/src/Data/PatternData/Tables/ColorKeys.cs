namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	///	Predefined color table keys.
	/// </summary>
	public static class ColorKeys
	{
		/// <summary>
		///	Gets the empty color key.
		/// </summary>
		public static Key16 Empty => Key16.Empty;

		/// <summary>
		///	Gets the color key reserved for deletion.
		/// </summary>
		public static Key16 ReservedForDelete { get; } = new Key16(255);
	}
}
