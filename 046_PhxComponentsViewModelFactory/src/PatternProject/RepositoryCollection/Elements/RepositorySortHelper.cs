/*
 * Orders repository items for display as a comparison function returning negative, zero or
 * positive. The SortIndex difference is the default result; only when both items share a parent
 * folder does that folder's SortProperty pick another criterion, and each criterion replaces the
 * default only when both items are of kinds it understands and both of their values are found.
 * Values are read by testing each item against the module, pattern element and link view model
 * types. The left item's folder direction is applied last, flipping the sign for descending order,
 * except for one early return under ModuleSubType.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

internal static class RepositorySortHelper
{
	/// <summary>
	/// Items in different folders never reach the switch, so they keep the plain SortIndex order,
	/// flipped if the left folder is descending.
	/// </summary>
	internal static int Compare(IKnittingActionRepositoryViewModelBase leftItem, IKnittingActionRepositoryViewModelBase rightItem)
	{
		// Default result, for example SortIndex 5 against 3 gives 2, placing the left item after
		// the right one.
		int result = leftItem.SortIndex - rightItem.SortIndex;
		if (leftItem.ParentFolder.Equals(rightItem.ParentFolder))
		{
			switch (leftItem.ParentFolder.SortProperty)
			{
			// SortIndex leaves the difference computed above untouched.
			case SortPropertyType.SortIndex:
			// case SortPropertyType.SortPriority: (other version)
			{
				break;
			}
			case SortPropertyType.Name:
			{
				// Ordinal comparison is case-sensitive and uses character codes, so "Zeta" sorts
				// before "alpha".
				result = string.Compare(leftItem.Name, rightItem.Name, StringComparison.Ordinal);
				break;
			}
			case SortPropertyType.RepositoryType:
			{
				RepositoryItemType repositoryType = leftItem.RepositoryType;
				// Enum comparison orders by the underlying numeric values of RepositoryItemType.
				result = repositoryType.CompareTo(rightItem.RepositoryType);
				break;
			}
			case SortPropertyType.LastModify:
			{
				// Both items must be modules or pattern elements; any other kind keeps the
				// SortIndex difference.
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					DateTime? leftDate = null;
					DateTime? rightDate = null;
					// Each side is tested against four view model types and a later match
					// overwrites an earlier one; if none matches, the date stays null.
					if (leftItem is ModuleRepositoryViewModel leftModule)
					{
						leftDate = leftModule.RepositoryModule.DateLastModify;
					}
					if (rightItem is ModuleRepositoryViewModel rightModule)
					{
						rightDate = rightModule.RepositoryModule.DateLastModify;
					}
					if (leftItem is PatternElementRepositoryViewModel leftPatternElement)
					{
						leftDate = leftPatternElement.RepositoryPatternElement.DateLastModify;
					}
					if (rightItem is PatternElementRepositoryViewModel rightPatternElement)
					{
						rightDate = rightPatternElement.RepositoryPatternElement.DateLastModify;
					}
					if (leftItem is ModuleRepositoryLinkViewModel leftModuleLink)
					{
						leftDate = leftModuleLink.RepositoryModule.DateLastModify;
					}
					if (rightItem is ModuleRepositoryLinkViewModel rightModuleLink)
					{
						rightDate = rightModuleLink.RepositoryModule.DateLastModify;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel leftPatternElementLink)
					{
						leftDate = leftPatternElementLink.RepositoryPatternElement.DateLastModify;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel rightPatternElementLink)
					{
						rightDate = rightPatternElementLink.RepositoryPatternElement.DateLastModify;
					}
					// A date missing on either side leaves the SortIndex difference as the result.
					if (leftDate.HasValue && rightDate.HasValue)
					{
						result = leftDate.Value.CompareTo(rightDate.Value);
					}
				}
				break;
			}
			case SortPropertyType.DateCreated:
			{
				// Same gating and type tests as LastModify, reading DateCreated instead.
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					DateTime? leftDate = null;
					DateTime? rightDate = null;
					if (leftItem is ModuleRepositoryViewModel leftModule)
					{
						leftDate = leftModule.RepositoryModule.DateCreated;
					}
					if (rightItem is ModuleRepositoryViewModel rightModule)
					{
						rightDate = rightModule.RepositoryModule.DateCreated;
					}
					if (leftItem is PatternElementRepositoryViewModel leftPatternElement)
					{
						leftDate = leftPatternElement.RepositoryPatternElement.DateCreated;
					}
					if (rightItem is PatternElementRepositoryViewModel rightPatternElement)
					{
						rightDate = rightPatternElement.RepositoryPatternElement.DateCreated;
					}
					if (leftItem is ModuleRepositoryLinkViewModel leftModuleLink)
					{
						leftDate = leftModuleLink.RepositoryModule.DateCreated;
					}
					if (rightItem is ModuleRepositoryLinkViewModel rightModuleLink)
					{
						rightDate = rightModuleLink.RepositoryModule.DateCreated;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel leftPatternElementLink)
					{
						leftDate = leftPatternElementLink.RepositoryPatternElement.DateCreated;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel rightPatternElementLink)
					{
						rightDate = rightPatternElementLink.RepositoryPatternElement.DateCreated;
					}
					if (leftDate.HasValue && rightDate.HasValue)
					{
						result = leftDate.Value.CompareTo(rightDate.Value);
					}
				}
				break;
			}
			case SortPropertyType.ModuleType:
			{
				// Only modules carry a module type, so both sides must be
				// RepositoryKnittingElement.
				if (leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement && rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement)
				{
					ModuleTypes? leftModuleType = null;
					ModuleTypes? rightModuleType = null;
					if (leftItem is ModuleRepositoryViewModel leftModule)
					{
						leftModuleType = leftModule.RepositoryModule.ModuleType;
					}
					if (rightItem is ModuleRepositoryViewModel rightModule)
					{
						rightModuleType = rightModule.RepositoryModule.ModuleType;
					}
					if (leftItem is ModuleRepositoryLinkViewModel leftModuleLink)
					{
						leftModuleType = leftModuleLink.RepositoryModule.ModuleType;
					}
					if (rightItem is ModuleRepositoryLinkViewModel rightModuleLink)
					{
						rightModuleType = rightModuleLink.RepositoryModule.ModuleType;
					}
					if (leftModuleType.HasValue && rightModuleType.HasValue)
					{
						result = leftModuleType.Value.CompareTo(rightModuleType.Value);
					}
				}
				break;
			}
			case SortPropertyType.ModuleSubType:
			{
				if (leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement && rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement)
				{
					ModuleSubTypes? leftModuleSubType = null;
					ModuleSubTypes? rightModuleSubType = null;
					if (leftItem is ModuleRepositoryViewModel leftModule)
					{
						leftModuleSubType = leftModule.RepositoryModule.ModuleSubType;
					}
					if (rightItem is ModuleRepositoryViewModel rightModule)
					{
						rightModuleSubType = rightModule.RepositoryModule.ModuleSubType;
					}
					if (leftItem is ModuleRepositoryLinkViewModel leftModuleLink)
					{
						leftModuleSubType = leftModuleLink.RepositoryModule.ModuleSubType;
					}
					if (rightItem is ModuleRepositoryLinkViewModel rightModuleLink)
					{
						rightModuleSubType = rightModuleLink.RepositoryModule.ModuleSubType;
					}
					// When both sub types are found they decide the order; when only the right one
					// is found, the left item is placed first.
					if (leftModuleSubType.HasValue && rightModuleSubType.HasValue)
					{
						result = leftModuleSubType.Value.CompareTo(rightModuleSubType.Value);
					}
					else if (!leftModuleSubType.HasValue && rightModuleSubType.HasValue)
					{
						// This returns directly, so the descending flip at the end is not applied;
						// a missing right value with a present left value falls back to the
						// SortIndex difference.
						return -1;
					}
				}
				break;
			}
			case SortPropertyType.ObjectSize:
			{
				// Modules and pattern elements compare by size on either side; other kinds keep
				// SortIndex order.
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					// Pattern elements supply Height and Width, while modules supply
					// VisualRowHeight as height together with Width.
					int? leftHeight = null;
					int? leftWidth = null;
					int? rightHeight = null;
					int? rightWidth = null;
					if (leftItem is PatternElementRepositoryViewModel leftPatternElement)
					{
						leftHeight = leftPatternElement.RepositoryPatternElement.Height;
						leftWidth = leftPatternElement.RepositoryPatternElement.Width;
					}
					if (rightItem is PatternElementRepositoryViewModel rightPatternElement)
					{
						rightHeight = rightPatternElement.RepositoryPatternElement.Height;
						rightWidth = rightPatternElement.RepositoryPatternElement.Width;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel leftPatternElementLink)
					{
						leftHeight = leftPatternElementLink.RepositoryPatternElement.Height;
						leftWidth = leftPatternElementLink.RepositoryPatternElement.Width;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel rightPatternElementLink)
					{
						rightHeight = rightPatternElementLink.RepositoryPatternElement.Height;
						rightWidth = rightPatternElementLink.RepositoryPatternElement.Width;
					}
					if (leftItem is ModuleRepositoryViewModel leftModule)
					{
						leftHeight = leftModule.RepositoryModule.VisualRowHeight;
						leftWidth = leftModule.RepositoryModule.Width;
					}
					if (rightItem is ModuleRepositoryViewModel rightModule)
					{
						rightHeight = rightModule.RepositoryModule.VisualRowHeight;
						rightWidth = rightModule.RepositoryModule.Width;
					}
					if (leftItem is ModuleRepositoryLinkViewModel leftModuleLink)
					{
						leftHeight = leftModuleLink.RepositoryModule.VisualRowHeight;
						leftWidth = leftModuleLink.RepositoryModule.Width;
					}
					if (rightItem is ModuleRepositoryLinkViewModel rightModuleLink)
					{
						rightHeight = rightModuleLink.RepositoryModule.VisualRowHeight;
						rightWidth = rightModuleLink.RepositoryModule.Width;
					}
					// All four measurements must be present; otherwise the SortIndex difference
					// stands.
					if (leftHeight.HasValue && leftWidth.HasValue && rightHeight.HasValue && rightWidth.HasValue)
					{
						// Wider comes first, then taller at equal width, and otherwise the result
						// is 1: widths 40 and 30 give -1, widths 30 and 30 with heights 20 and 10
						// give -1, and two items of equal size give 1, never 0.
						result = 1;
						if (leftWidth.Value > rightWidth.Value)
						{
							result = -1;
							// The break leaves the switch with -1, skipping the height check.
							break;
						}
						if (leftWidth.Value != rightWidth.Value || !(leftHeight.Value > rightHeight.Value))
						{
							break;
						}
						result = -1;
					}
				}
				break;
			}
			case SortPropertyType.Author:
			{
				// Authors are compared for modules and pattern elements only, using the same four
				// type tests.
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					string leftAuthor = null;
					string rightAuthor = null;
					if (leftItem is ModuleRepositoryViewModel leftModule)
					{
						leftAuthor = leftModule.RepositoryModule.Author;
					}
					if (rightItem is ModuleRepositoryViewModel rightModule)
					{
						rightAuthor = rightModule.RepositoryModule.Author;
					}
					if (leftItem is PatternElementRepositoryViewModel leftPatternElement)
					{
						leftAuthor = leftPatternElement.RepositoryPatternElement.Author;
					}
					if (rightItem is PatternElementRepositoryViewModel rightPatternElement)
					{
						rightAuthor = rightPatternElement.RepositoryPatternElement.Author;
					}
					if (leftItem is ModuleRepositoryLinkViewModel leftModuleLink)
					{
						leftAuthor = leftModuleLink.RepositoryModule.Author;
					}
					if (rightItem is ModuleRepositoryLinkViewModel rightModuleLink)
					{
						rightAuthor = rightModuleLink.RepositoryModule.Author;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel leftPatternElementLink)
					{
						leftAuthor = leftPatternElementLink.RepositoryPatternElement.Author;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel rightPatternElementLink)
					{
						rightAuthor = rightPatternElementLink.RepositoryPatternElement.Author;
					}
					// A null author, kept when no type matched, sorts before any string, and two
					// nulls compare equal.
					result = string.Compare(leftAuthor, rightAuthor, StringComparison.Ordinal);
				}
				break;
			}
			}
		}
		// Direction comes from the left item's folder and flips every result reaching here,
		// including the SortIndex default, so 2 becomes -2.
		if (leftItem.ParentFolder.SortDirection == SortDirectionType.Descending)
		{
			result *= -1;
		}
		return result;
	}
}
