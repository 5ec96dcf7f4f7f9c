using Phx.Translation;

namespace KnitExplorer.Resources
{
	/// <summary>
	/// The texts the KnitExplorer dialogs bind by name (x:Static), each read from the translation
	/// pool under its own key in the current language.
	/// </summary>
	public static class KnitExplorerLang
	{
		public static string KnitExplorer_SyncShareRepository_DialogHeader => TranslationManager.Translation["KnitExplorer_SyncShareRepository_DialogHeader"].ToString();

		public static string KnitExplorer_TeamRepositorySetupDialog_Header => TranslationManager.Translation["KnitExplorer_TeamRepositorySetupDialog_Header"].ToString();
	}
}
