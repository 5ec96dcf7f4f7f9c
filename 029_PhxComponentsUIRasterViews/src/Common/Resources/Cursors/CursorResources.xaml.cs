/*
 * Exposes cursors from a resource dictionary as static properties. Each getter calls
 * GetCursorFromDictionary, whose CallerMemberName parameter supplies the property's own name as
 * the lookup key into one ResourceDictionaryWrapper shared by all getters. A lookup that returns
 * null falls back to the standard arrow cursor.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.RasterViews.Common.Resources.Cursors
{
	public partial class CursorResources : ResourceDictionary
	{
		/// <summary>
		/// Built once by the static constructor before any getter runs, and shared by every
		/// property.
		/// </summary>
		private static readonly ResourceDictionaryWrapper<CursorResources> ResourceDictionaryWrapper;

		static CursorResources()
		{
			ResourceDictionaryWrapper = new ResourceDictionaryWrapper<CursorResources>();
		}

		/// <summary>
		/// The key looked up is the property name itself, so renaming a property changes which
		/// entry it reads.
		/// </summary>
		public static Cursor DeleteColumns
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor DeleteRows
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor FillSelection
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor InsertColumns
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor InsertRows
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWand
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandAll
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandE
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandN
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandNS
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandS
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandW
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MagicWandWE
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor Move
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MoveHorizontal
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MoveVertical
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor MultiCopy
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor ResizeDiagonalRightBottom
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor ResizeDiagonalRightTop
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor ResizeHorizontal
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor ResizeVertical
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor SprayCan
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor YcAreaFiller
		{
			get { return GetCursorFromDictionary(); }
		}

		public static Cursor YcAreaFillerInvalid
		{
			get { return GetCursorFromDictionary(); }
		}

		/// <summary>
		/// Callers leave key out so the compiler passes the calling property's name; e.g. reading
		/// MagicWandN looks up "MagicWandN".
		/// </summary>
		private static Cursor GetCursorFromDictionary([CallerMemberName] string key = "")
		{
			var cursor = ResourceDictionaryWrapper.GetValue(key);
			if (cursor == null) return System.Windows.Input.Cursors.Arrow;

			// A non-null entry that is not a Cursor becomes null through the as cast, not the
			// arrow fallback.
			return cursor as Cursor;
		}
	}
}
