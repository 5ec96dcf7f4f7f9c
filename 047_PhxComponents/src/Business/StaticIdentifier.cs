namespace Phx.Components.Business
{
	/// <summary>
	/// Contains well known information about instances of the application.
	/// </summary>
	/// <remarks>
	/// The static identifier is generated once during process start and remains unchanged over the life time of the process.
	/// </remarks>
	public static class StaticIdentifier
	{
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public static System.Guid Id { get; } = System.Guid.NewGuid();
	}
}
