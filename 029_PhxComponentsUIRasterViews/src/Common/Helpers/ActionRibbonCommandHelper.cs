/*
 * Sets the label translation key and the small and large image keys on a ribbon command for
 * opening the jacquard table.
 */
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.RasterViews.Common.Helpers
{
	public static class ActionRibbonCommandHelper
	{
		#region Public Methods

		public static void InitOpenJacquardTableCommand(ActionRibbonCommand command)
		{
			command.LabelTranslationKey = "SymbolView_ContextMenu_OpenJacquardTable";
			command.ImageSourceSmallKey = "Jacquard16";
			command.ImageSourceLargeKey = "Jacquard32";
		}

		#endregion
	}
}
