/*
 * Edits the ordered shape line key list of a shape element by copying ShapeLineKeys into a list,
 * changing it, and assigning a new array back. The add and insert methods skip empty keys and keys
 * the list already holds, so they never add a key that is already present.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.Shape
{
	public static class ShapeElementExtensions
	{
		public static void AddShapeLineKey(this IShapeElementData shapeElement, Key16 keyToAdd)
		{
			// Returns without assigning when nothing changes, unlike the plural form, which always
			// writes the array back.
			var shapeLineKeyList = shapeElement.ShapeLineKeys.ToList();

			if (keyToAdd.Key == Key16.Empty.Key || shapeLineKeyList.Contains(keyToAdd)) return;
			shapeLineKeyList.Add(keyToAdd);
			shapeElement.ShapeLineKeys = shapeLineKeyList.ToArray();
		}

		public static void AddShapeLineKeys(this IShapeElementData shapeElement, [NotNull] IEnumerable<Key16> keysToAdd)
		{
			var shapeLineKeyList = shapeElement.ShapeLineKeys.ToList();
			foreach (var keyToAdd in keysToAdd)
			{
				if (keyToAdd.Key != Key16.Empty.Key && !shapeLineKeyList.Contains(keyToAdd))
				{
					shapeLineKeyList.Add(keyToAdd);
				}
			}
			shapeElement.ShapeLineKeys = shapeLineKeyList.ToArray();
		}

		/// <summary>
		/// Nothing is inserted when either key is empty, when keyToAdd is already present, or when
		/// keyCurrent is missing and insertion goes before it. Without insertAfterCurrent the key goes
		/// in after keyCurrent, as the callers that name no side (templates, grading) expect.
		/// </summary>
		public static void InsertShapeLineKey(this IShapeElementData shapeElement, Key16 keyToAdd, Key16 keyCurrent, bool insertAfterCurrent = true)
		{
			if (keyToAdd.Key == Key16.Empty.Key || keyCurrent.Key == Key16.Empty.Key) return;
			var shapeLineKeyList = shapeElement.ShapeLineKeys.ToList();
			if (shapeLineKeyList.Contains(keyToAdd)) return;
			// With insertAfterCurrent true a missing keyCurrent gives index 0, so the key goes to
			// the front; with keys A, B, C and X inserted after B, index 2 gives A, B, X, C.
			var index = shapeLineKeyList.IndexOf(keyCurrent);
			index += insertAfterCurrent ? 1 : 0;
			if (index < 0) return;
			if (index >= shapeLineKeyList.Count)
			{
				shapeLineKeyList.Add(keyToAdd);
			}
			else
			{
				shapeLineKeyList.Insert(index, keyToAdd);
			}
			shapeElement.ShapeLineKeys = shapeLineKeyList.ToArray();
		}

		public static void InsertShapeLineKeys(this IShapeElementData shapeElement, [NotNull] IEnumerable<Key16> keysToAdd, Key16 keyCurrent, bool insertAfterCurrent)
		{
			var shapeLineKeyList = shapeElement.ShapeLineKeys.ToList();
			// Unlike the single form, keyCurrent is not checked for being empty, and the keys keep
			// their given order: inserting X, Y before B in A, B gives A, X, Y, B.
			var index = shapeLineKeyList.IndexOf(keyCurrent);
			index += insertAfterCurrent ? 1 : 0;
			if (index < 0) return;
			if (index >= shapeLineKeyList.Count)
			{
				foreach (var keyToAdd in keysToAdd)
				{
					if (keyToAdd.Key != Key16.Empty.Key && !shapeLineKeyList.Contains(keyToAdd))
					{
						shapeLineKeyList.Add(keyToAdd);
					}
				}
			}
			else
			{
				foreach (var keyToAdd in keysToAdd)
				{
					if (keyToAdd.Key != Key16.Empty.Key && !shapeLineKeyList.Contains(keyToAdd))
					{
						shapeLineKeyList.Insert(index, keyToAdd);
						// Advancing past each inserted key keeps later keys after earlier ones
						// instead of reversing them.
						index++;
					}
				}
			}
			shapeElement.ShapeLineKeys = shapeLineKeyList.ToArray();
		}

		public static void RemoveShapeLineKey(this IShapeElementData shapeElement, Key16 keyToRemove)
		{
			var shapeLineKeyList = shapeElement.ShapeLineKeys.ToList();
			// Only the first occurrence is removed; an absent key leaves the list unchanged, but
			// the array is still reassigned.
			shapeLineKeyList.Remove(keyToRemove);
			shapeElement.ShapeLineKeys = shapeLineKeyList.ToArray();
		}

		public static void RemoveShapeLineKeys(this IShapeElementData shapeElement, [NotNull] IEnumerable<Key16> keysToRemove)
		{
			var keyList = shapeElement.ShapeLineKeys.ToList();
			keysToRemove.ForEach(a => keyList.Remove(a));
			shapeElement.ShapeLineKeys = keyList.ToArray();
		}

		public static void RemoveAllShapeLines(this IShapeElementData shapeElement)
		{
			shapeElement.ShapeLineKeys = new Key16[0];
		}
	}
}
