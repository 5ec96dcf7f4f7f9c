using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Orders repository entries within one folder for display, using the folder's chosen sort property
/// and direction.
/// </summary>
internal static class RepositorySortHelper
{
	/// <summary>
	/// Returns negative when leftItem goes first. Both items need a non-null ParentFolder, and
	/// leftItem's folder decides the property and the direction.
	/// </summary>
	internal static int Compare(IKnittingActionRepositoryViewModelBase leftItem, IKnittingActionRepositoryViewModelBase rightItem)
	{
		// SortIndex difference is the fallback result. It is kept whenever the property case does
		// not apply or a compared value is missing.
		int num = leftItem.SortIndex - rightItem.SortIndex;
		// Items from different folders are compared by SortIndex only, though leftItem's folder
		// can still reverse that result.
		if (leftItem.ParentFolder.Equals(rightItem.ParentFolder))
		{
			switch (leftItem.ParentFolder.SortProperty)
			{
			// Index and SortPriority keep the SortIndex difference unchanged.
			case SortPropertyType.SortIndex:
			// case SortPropertyType.SortPriority: (other version)
			{
				break;
			}
			case SortPropertyType.Name:
			{
				// Ordinal comparison, so uppercase letters sort before lowercase and the current
				// culture has no effect.
				num = string.Compare(leftItem.Name, rightItem.Name, StringComparison.Ordinal);
				break;
			}
			case SortPropertyType.RepositoryType:
			{
				RepositoryItemType repositoryType = leftItem.RepositoryType;
				num = repositoryType.CompareTo(rightItem.RepositoryType);
				break;
			}
			case SortPropertyType.LastModify:
			{
				// Items of any other kind, or a pair where one date is missing, fall back to
				// SortIndex order.
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					DateTime? dateTime = null;
					DateTime? dateTime2 = null;
					// A concrete type that matches none of the four casts leaves its date null,
					// which also falls back to SortIndex.
					if (leftItem is ModuleRepositoryViewModel moduleRepositoryViewModel)
					{
						dateTime = moduleRepositoryViewModel.RepositoryModule.DateLastModify;
					}
					if (rightItem is ModuleRepositoryViewModel moduleRepositoryViewModel2)
					{
						dateTime2 = moduleRepositoryViewModel2.RepositoryModule.DateLastModify;
					}
					if (leftItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel)
					{
						dateTime = patternElementRepositoryViewModel.RepositoryPatternElement.DateLastModify;
					}
					if (rightItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel2)
					{
						dateTime2 = patternElementRepositoryViewModel2.RepositoryPatternElement.DateLastModify;
					}
					if (leftItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel)
					{
						dateTime = moduleRepositoryLinkViewModel.RepositoryModule.DateLastModify;
					}
					if (rightItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel2)
					{
						dateTime2 = moduleRepositoryLinkViewModel2.RepositoryModule.DateLastModify;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel)
					{
						dateTime = patternElementRepositoryLinkViewModel.RepositoryPatternElement.DateLastModify;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel2)
					{
						dateTime2 = patternElementRepositoryLinkViewModel2.RepositoryPatternElement.DateLastModify;
					}
					// Both dates are needed. Comparing a dated item with an undated one would have
					// no defined order here.
					if (dateTime.HasValue && dateTime2.HasValue)
					{
						num = dateTime.Value.CompareTo(dateTime2.Value);
					}
				}
				break;
			}
			case SortPropertyType.DateCreated:
			{
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					DateTime? dateTime3 = null;
					DateTime? dateTime4 = null;
					if (leftItem is ModuleRepositoryViewModel moduleRepositoryViewModel3)
					{
						dateTime3 = moduleRepositoryViewModel3.RepositoryModule.DateCreated;
					}
					if (rightItem is ModuleRepositoryViewModel moduleRepositoryViewModel4)
					{
						dateTime4 = moduleRepositoryViewModel4.RepositoryModule.DateCreated;
					}
					if (leftItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel3)
					{
						dateTime3 = patternElementRepositoryViewModel3.RepositoryPatternElement.DateCreated;
					}
					if (rightItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel4)
					{
						dateTime4 = patternElementRepositoryViewModel4.RepositoryPatternElement.DateCreated;
					}
					if (leftItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel3)
					{
						dateTime3 = moduleRepositoryLinkViewModel3.RepositoryModule.DateCreated;
					}
					if (rightItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel4)
					{
						dateTime4 = moduleRepositoryLinkViewModel4.RepositoryModule.DateCreated;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel3)
					{
						dateTime3 = patternElementRepositoryLinkViewModel3.RepositoryPatternElement.DateCreated;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel4)
					{
						dateTime4 = patternElementRepositoryLinkViewModel4.RepositoryPatternElement.DateCreated;
					}
					if (dateTime3.HasValue && dateTime4.HasValue)
					{
						num = dateTime3.Value.CompareTo(dateTime4.Value);
					}
				}
				break;
			}
			case SortPropertyType.ModuleType:
			{
				// Only module pairs compare by module type. Any pair involving a pattern element
				// keeps SortIndex order.
				if (leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement && rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement)
				{
					ModuleTypes? moduleTypes = null;
					ModuleTypes? moduleTypes2 = null;
					if (leftItem is ModuleRepositoryViewModel moduleRepositoryViewModel9)
					{
						moduleTypes = moduleRepositoryViewModel9.RepositoryModule.ModuleType;
					}
					if (rightItem is ModuleRepositoryViewModel moduleRepositoryViewModel10)
					{
						moduleTypes2 = moduleRepositoryViewModel10.RepositoryModule.ModuleType;
					}
					if (leftItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel7)
					{
						moduleTypes = moduleRepositoryLinkViewModel7.RepositoryModule.ModuleType;
					}
					if (rightItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel8)
					{
						moduleTypes2 = moduleRepositoryLinkViewModel8.RepositoryModule.ModuleType;
					}
					if (moduleTypes.HasValue && moduleTypes2.HasValue)
					{
						num = moduleTypes.Value.CompareTo(moduleTypes2.Value);
					}
				}
				break;
			}
			case SortPropertyType.ModuleSubType:
			{
				if (leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement && rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement)
				{
					ModuleSubTypes? moduleSubTypes = null;
					ModuleSubTypes? moduleSubTypes2 = null;
					if (leftItem is ModuleRepositoryViewModel moduleRepositoryViewModel11)
					{
						moduleSubTypes = moduleRepositoryViewModel11.RepositoryModule.ModuleSubType;
					}
					if (rightItem is ModuleRepositoryViewModel moduleRepositoryViewModel12)
					{
						moduleSubTypes2 = moduleRepositoryViewModel12.RepositoryModule.ModuleSubType;
					}
					if (leftItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel9)
					{
						moduleSubTypes = moduleRepositoryLinkViewModel9.RepositoryModule.ModuleSubType;
					}
					if (rightItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel10)
					{
						moduleSubTypes2 = moduleRepositoryLinkViewModel10.RepositoryModule.ModuleSubType;
					}
					// A missing subtype on the right alone falls through to SortIndex, while a
					// missing one on the left returns early below.
					if (moduleSubTypes.HasValue && moduleSubTypes2.HasValue)
					{
						num = moduleSubTypes.Value.CompareTo(moduleSubTypes2.Value);
					}
					else if (!moduleSubTypes.HasValue && moduleSubTypes2.HasValue)
					{
						// This returns before the descending flip, so an item without a subtype
						// stays ahead of one with a subtype in both directions.
						return -1;
					}
				}
				break;
			}
			case SortPropertyType.ObjectSize:
			{
				// The right item must be a pattern element. Pairs whose right item is a module
				// keep SortIndex order.
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
				{
					int? num2 = null;
					int? num3 = null;
					int? num4 = null;
					int? num5 = null;
					if (leftItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel5)
					{
						num2 = patternElementRepositoryViewModel5.RepositoryPatternElement.Height;
						num3 = patternElementRepositoryViewModel5.RepositoryPatternElement.Width;
					}
					if (rightItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel6)
					{
						num4 = patternElementRepositoryViewModel6.RepositoryPatternElement.Height;
						num5 = patternElementRepositoryViewModel6.RepositoryPatternElement.Width;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel5)
					{
						num2 = patternElementRepositoryLinkViewModel5.RepositoryPatternElement.Height;
						num3 = patternElementRepositoryLinkViewModel5.RepositoryPatternElement.Width;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel6)
					{
						num4 = patternElementRepositoryLinkViewModel6.RepositoryPatternElement.Height;
						num5 = patternElementRepositoryLinkViewModel6.RepositoryPatternElement.Width;
					}
					// Modules use VisualRowHeight where pattern elements use Height.
					if (leftItem is ModuleRepositoryViewModel moduleRepositoryViewModel13)
					{
						num2 = moduleRepositoryViewModel13.RepositoryModule.VisualRowHeight;
						num3 = moduleRepositoryViewModel13.RepositoryModule.Width;
					}
					if (rightItem is ModuleRepositoryViewModel moduleRepositoryViewModel14)
					{
						num4 = moduleRepositoryViewModel14.RepositoryModule.VisualRowHeight;
						num5 = moduleRepositoryViewModel14.RepositoryModule.Width;
					}
					if (leftItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel11)
					{
						num2 = moduleRepositoryLinkViewModel11.RepositoryModule.VisualRowHeight;
						num3 = moduleRepositoryLinkViewModel11.RepositoryModule.Width;
					}
					if (rightItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel12)
					{
						num4 = moduleRepositoryLinkViewModel12.RepositoryModule.VisualRowHeight;
						num5 = moduleRepositoryLinkViewModel12.RepositoryModule.Width;
					}
					if (num2.HasValue && num3.HasValue && num4.HasValue && num5.HasValue)
					{
						// Wider items come first, and for equal width the taller item comes first.
						// Any other case gives 1, including an exact size tie. For example, 40x10
						// against 30x50 gives -1 because of width, and 30x20 against 30x10 gives
						// -1 because of height.
						num = 1;
						if (num3.Value > num5.Value)
						{
							num = -1;
							break;
						}
						if (num3.Value != num5.Value || !(num2.Value > num4.Value))
						{
							break;
						}
						num = -1;
					}
				}
				break;
			}
			case SortPropertyType.Author:
			{
				if ((leftItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || leftItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement)
					&& (rightItem.KnittingActionKind == KnittingActionKind.RepositoryKnittingElement || rightItem.KnittingActionKind == KnittingActionKind.RepositoryPatternElement))
				{
					string x = null;
					string y = null;
					if (leftItem is ModuleRepositoryViewModel moduleRepositoryViewModel)
					{
						x = moduleRepositoryViewModel.RepositoryModule.Author;
					}
					if (rightItem is ModuleRepositoryViewModel moduleRepositoryViewModel2)
					{
						y = moduleRepositoryViewModel2.RepositoryModule.Author;
					}
					if (leftItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel)
					{
						x = patternElementRepositoryViewModel.RepositoryPatternElement.Author;
					}
					if (rightItem is PatternElementRepositoryViewModel patternElementRepositoryViewModel2)
					{
						y = patternElementRepositoryViewModel2.RepositoryPatternElement.Author;
					}
					if (leftItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel)
					{
						x = moduleRepositoryLinkViewModel.RepositoryModule.Author;
					}
					if (rightItem is ModuleRepositoryLinkViewModel moduleRepositoryLinkViewModel2)
					{
						y = moduleRepositoryLinkViewModel2.RepositoryModule.Author;
					}
					if (leftItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel)
					{
						x = patternElementRepositoryLinkViewModel.RepositoryPatternElement.Author;
					}
					if (rightItem is PatternElementRepositoryLinkViewModel patternElementRepositoryLinkViewModel2)
					{
						y = patternElementRepositoryLinkViewModel2.RepositoryPatternElement.Author;
					}
					// Both names can be null if no cast matched. string.Compare orders null before
					// any string, and two nulls compare as equal.
					num = string.Compare(x, y, StringComparison.Ordinal);
				}
				break;
			}
			}
		}
		// Applies to every case except the early -1, and also to items from different folders.
		if (leftItem.ParentFolder.SortDirection == SortDirectionType.Descending)
		{
			// The sign flip turns ascending order into descending order.
			num *= -1;
		}
		return num;
	}
}
