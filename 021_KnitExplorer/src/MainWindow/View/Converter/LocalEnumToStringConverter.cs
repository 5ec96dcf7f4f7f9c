using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using KnitExplorer.RepositoryProviderViewModels.Search;
using Phx.Translation;
using System;
using System.Globalization;
using System.Windows.Data;

namespace KnitExplorer.MainWindow.View.Converter
{
	/// <summary>
	/// Turns values of several enum types into localized display text. Null, unknown types and
	/// members without a case give an empty string, never null, so bound text stays blank.
	/// </summary>
	public class LocalEnumToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return string.Empty;

			// Each switch is the whole body of its if, so the following else binds to that if;
			// adding a second statement to any branch needs braces first.
			if (value is RepositoryItemType)
				switch ((RepositoryItemType)value)
				{
					// Keys are listed one by one because they do not always follow the member
					// name: KnittingElementLink uses "_Link", Needles uses "_NeedleAction".
					case RepositoryItemType.Directory:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_Directory"];
					case RepositoryItemType.Link:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_Link"];
					case RepositoryItemType.KnittingElement:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_KnittingElement"];
					case RepositoryItemType.PatternElement:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_PatternElement"];
					case RepositoryItemType.Machine:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_Machine"];
					case RepositoryItemType.LineShape:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_LineShape"];
					case RepositoryItemType.GradingShape:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_GradingShape"];
					case RepositoryItemType.ColorArrangement:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_ColorArrangeElement"];
					case RepositoryItemType.ModuleArrangement:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_KnittingArrangeElement"];
					case RepositoryItemType.NeedleAction:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_NeedleAction"];
					case RepositoryItemType.YarnType:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_YarnType"];
					case RepositoryItemType.YarnTexture:
						return TranslationManager.Translation["KnitExplorer_RepositoryItemTypeDisplayText_YarnTexture"];
				}

			else if (value is ModuleTypes)
				switch ((ModuleTypes)value)
				{
					// Folders have no display text and fall through to the empty string at the
					// end.
					// other version: case ModuleTypes.DrawingFolder: (no such member here)
					// other version: case ModuleTypes.TechnicFolder: (no such member here)
						// break;
					case ModuleTypes.DrawingModule:
						return TranslationManager.Translation[$"EnumToString_KnittingElementTypes_DrawingModule"];
					case ModuleTypes.TechnicModule:
						return TranslationManager.Translation[$"EnumToString_KnittingElementTypes_TechnicModule"];
					// Start and JacquardModule map to keys named StartElement and Jacquard, not to
					// their member names.
					case ModuleTypes.StartElement:
						return TranslationManager.Translation[$"EnumToString_KnittingElementTypes_StartElement"];
					case ModuleTypes.JacquardElement:
						return TranslationManager.Translation[$"EnumToString_KnittingElementTypes_Jacquard"];
				}
			else if (value is ModuleSubTypes)
			{
				var subType = (ModuleSubTypes)value;
				// Subtypes in neither group below yield an empty string.
				switch (subType)
				{
					// These keys come from the member name, e.g. Welt gives
					// "KnittingElementSubTypes_Welt"; renaming a member changes the key it looks
					// up.
					// other version: case ModuleSubTypes.Plain: (no such member here)
					// other version: case ModuleSubTypes.PlainGradient: (no such member here)
					// other version: case ModuleSubTypes.Welt: (no such member here)
					// other version: case ModuleSubTypes.Jersey: (no such member here)
					// other version: case ModuleSubTypes.Jacquard: (no such member here)
					// other version: case ModuleSubTypes.Transfer: (no such member here)
					// other version: case ModuleSubTypes.Links: (no such member here)
					// other version: case ModuleSubTypes.JacquardTransfer: (no such member here)
					// other version: case ModuleSubTypes.JacquardLoop: (no such member here)
					// other version: case ModuleSubTypes.JacquardCross: (no such member here)
					// other version: case ModuleSubTypes.JacquardTwist: (no such member here)
					// other version: case ModuleSubTypes.JacquardCrossDoubleRibber: (no such member here)
					// other version: case ModuleSubTypes.Links_with_OnPalStitches: (no such member here)
					// other version: case ModuleSubTypes.Links_with_OffPalStitches: (no such member here)
					// other version: case ModuleSubTypes.JacquardDoubleIntarsia: (no such member here)
					// other version: case ModuleSubTypes.JacquardCrochet: (no such member here)
					// other version: case ModuleSubTypes.JacquardCrochetTransfer: (no such member here)
					// other version: case ModuleSubTypes.JacquardSelvage: (no such member here)
					// other version: case ModuleSubTypes.JacquardSelvageTransfer: (no such member here)
					// other version: case ModuleSubTypes.JacquardSelvageLooping: (no such member here)
					// other version: case ModuleSubTypes.JacquardTuck: (no such member here)
					// other version: case ModuleSubTypes.JacquardChineseLaying: (no such member here)
					// other version: case ModuleSubTypes.JacquardWrapKntier: (no such member here)
					// other version: case ModuleSubTypes.JacquardThreeNeedleRibber: (no such member here)
					// other version: case ModuleSubTypes.JacquardClearCut: (no such member here)
					// other version: case ModuleSubTypes.JacquardStichbildTransfer: (no such member here)
					// other version: case ModuleSubTypes.JacquardCrosses: (no such member here)
					// other version: case ModuleSubTypes.JacquardPlating: (no such member here)
					// other version: case ModuleSubTypes.JacquardFloat: (no such member here)
					// other version: case ModuleSubTypes.JacquardTubular: (no such member here)
					// other version: case ModuleSubTypes.JacquardBirdseye: (no such member here)
					// other version: case ModuleSubTypes.JacquardLadderback: (no such member here)
					// other version: case ModuleSubTypes.JacquardStriped: (no such member here)
					// other version: case ModuleSubTypes.JacquardNetwork: (no such member here)
					// other version: case ModuleSubTypes.JacquardInlay: (no such member here)
					// other version: case ModuleSubTypes.JacquardPiquet: (no such member here)
					// other version: case ModuleSubTypes.JacquardTwill: (no such member here)
						// return TranslationManager.Translation[$"KnittingElementSubTypes_{subType.ToString()}"];
					// The prefix is stripped from the name: JacquardSZS gives "JacquardType_SZS",
					// JacquardModulo gives "JacquardType_Modulo". Replace removes every
					// occurrence, so a name containing Jacquard twice would lose both.
					// other version: case ModuleSubTypes.JacquardS: (no such member here)
					// other version: case ModuleSubTypes.JacquardZ: (no such member here)
					// other version: case ModuleSubTypes.JacquardSZS: (no such member here)
					// other version: case ModuleSubTypes.JacquardZSZ: (no such member here)
					// other version: case ModuleSubTypes.JacquardSZ: (no such member here)
					// other version: case ModuleSubTypes.JacquardZS: (no such member here)
					// other version: case ModuleSubTypes.JacquardModulo: (no such member here)
						// return TranslationManager.Translation[$"JacquardType_{subType.ToString().Replace("Jacquard", string.Empty)}"];
				}
			}
			else if (value is PeriodSearchOption)
			{
				switch ((PeriodSearchOption)value)
				{
					case PeriodSearchOption.Today:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodToday"];
					case PeriodSearchOption.Yesterday:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodYesterday"];
					case PeriodSearchOption.ThisWeek:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodThisWeeky"];
					case PeriodSearchOption.LastWeek:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodLastWeek"];
					case PeriodSearchOption.ThisMonth:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodThisMonth"];
					case PeriodSearchOption.LastMonth:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodLastMonth"];
					case PeriodSearchOption.ThisYear:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodThisYear"];
					case PeriodSearchOption.LastYear:
						return TranslationManager.Translation["KnitExplorer_SearchOptionPeriodLastYear"];

				}
			}
			else if (value is ObjectSizeSearchOption)
			{
				switch ((ObjectSizeSearchOption)value)
				{
					case ObjectSizeSearchOption.Tiny:
						return TranslationManager.Translation["KnitExplorer_SearchOptionSizeTiny"];
					case ObjectSizeSearchOption.Small:
						return TranslationManager.Translation["KnitExplorer_SearchOptionSizeSmall"];
					case ObjectSizeSearchOption.Medium:
						return TranslationManager.Translation["KnitExplorer_SearchOptionSizeMedium"];
					case ObjectSizeSearchOption.Large:
						return TranslationManager.Translation["KnitExplorer_SearchOptionSizeLarge"];
					case ObjectSizeSearchOption.Huge:
						return TranslationManager.Translation["KnitExplorer_SearchOptionSizeHuge"];
					case ObjectSizeSearchOption.Giant:
						return TranslationManager.Translation["KnitExplorer_SearchOptionSizeGiant"];
				}
			}
			else if (value is FilterSearchOption)
			{
				switch ((FilterSearchOption)value)
				{
					// All three type filters share one column header text.
					case FilterSearchOption.RepositoryItemType:
					case FilterSearchOption.KnittingElementType:
					case FilterSearchOption.KnittingElementSubType:
						return TranslationManager.Translation["KnitExplorer_DetailsColumnHeaderArt"];
					case FilterSearchOption.ObjectSize:
						return TranslationManager.Translation["KnitExplorer_DetailsColumnHeader_ObjectSize"];
					case FilterSearchOption.LastModified:
						return TranslationManager.Translation["KnitExplorer_DetailsColumnHeaderLastModify"];
					case FilterSearchOption.DateCreated:
						return TranslationManager.Translation["KnitExplorer_DetailsColumnHeader_DateCreated"];
				}
			}
			// Reached for members without a case in a recognized type, for folder modules and for
			// any other value type.
			return string.Empty;
		}

		/// <summary>
		/// One-way only; bindings must not write back through this converter.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
