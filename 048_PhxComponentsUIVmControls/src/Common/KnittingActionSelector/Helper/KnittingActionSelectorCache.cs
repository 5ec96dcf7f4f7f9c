/*
 * Keeps a fixed ring of two selector helpers, all created up front for the same pattern project.
 * GetKnittingElementSelector hands them out in turn. Before handing a helper out, it removes that
 * helper's SelectedKnittingElementChanged handlers, so each new caller must subscribe again.
 * Enumeration and Cleanup cover every cached helper.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	/// <summary>
	/// Cache for KnittingActionSelectorHelper items that are used by the minicard VmControls.
	/// </summary>
	internal class KnittingActionSelectorCache : IEnumerable<KnittingActionSelectorHelper>, ICleanup
	{
		private readonly KnittingActionSelectorHelper[] cache = new KnittingActionSelectorHelper[CacheSize];
		private int currentIndex;
		private const byte CacheSize = 2;

		public KnittingActionSelectorCache(IPatternProjectDataViewModel patternProjectDataViewModel)
		{
			for (byte i = 0; i < CacheSize; i++)
			{
				cache[i] = new KnittingActionSelectorHelper(patternProjectDataViewModel);
			}
		}

		#region ICleanup

		public void Cleanup()
		{
			for (byte i = 0; i < CacheSize; i++)
			{
				cache[i].Cleanup();
			}
		}

		#endregion ICleanup

		#region Implementation

		public KnittingActionSelectorHelper GetKnittingElementSelector()
		{
			// currentIndex starts at 0, so the first call returns slot 1 and the second wraps to
			// slot 0. The cycle goes 1, 0, 1, 0.
			currentIndex++;

			//check if current loop is ==max else set current=0
			if (currentIndex == CacheSize)
			{
				currentIndex = 0;
			}

			//remove all eventHandler from cache item
			cache[currentIndex].ClearSelectedKnittingElementChangedEventHandlers();

			return cache[currentIndex];
		}

		#endregion Implementation

		#region IEnumerable

		public IEnumerator<KnittingActionSelectorHelper> GetEnumerator()
		{
			for (byte i = 0; i < CacheSize; i++)
			{
				yield return cache[i];
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			for (byte i = 0; i < CacheSize; i++)
			{
				yield return cache[i];
			}
		}

		#endregion IEnumerable
	}
}
