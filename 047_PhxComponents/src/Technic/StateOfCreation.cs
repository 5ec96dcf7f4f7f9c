namespace Phx.Components.Technic
{
	/// <summary>
	/// Creation result flags. Succeed is zero, so HasFlag(Succeed) is always true.
	/// </summary>
	[System.FlagsAttribute]
	public enum StateOfCreation
	{
		Succeed                   = 0,
		ErrorWrongSourceStateKind = 1,
		ErrorSymbolIdFound        = 2,
	}
}
