using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Helpers to pick the key for a new shape mark table item.
    /// </summary>
    public static class ShapeMarkTableExtension
    {
        /// <summary>
        /// Gets the next free ShapeMark key. If no table or no table item was found, a new empty key is returned.
        /// </summary>
        /// <param name="tableShapeMark">ShapeMark table.</param>
        /// <returns>The key which can be assigned to a new table item.</returns>
        public static Key16 GetNextFreeKey(this ITableRefShapeMark tableShapeMark)
        {
            // A null table yields Key16.Empty.
            Key16 key = Key16.Empty;

            if (tableShapeMark != null)
            {
                // Numbering starts at 1 and takes the first number not in the table, so gaps are
                // reused; e.g. keys 1, 2 and 4 give 3.
                ushort mainNumber = 1;

                do
                {
                    key = ShapeMarkTableKeyExtension.CreateShapeMarkKey(key, mainNumber);
                    mainNumber++;
                } while (tableShapeMark.ContainsKey(key));

                return key;
            }

            return Key16.Empty;
        }

        /// <summary>
        /// Gets the next key which has the highest number reached in table.
        /// Do not increment the number if already reaching max. value 65535.
        /// Do not use the free key (gaps!) here.
        /// </summary>
        /// <param name="tableShapeMark">ShapeMark table.</param>
        /// <returns>The key which can be assigned to a new table item.</returns>
        public static Key16 GetNextUpperKey(this ITableRefShapeMark tableShapeMark)
        {
            Key16 key = Key16.Empty;

            if (tableShapeMark != null)
            {
                // An empty table gives null here and so number 0, which results in key 1.
                var tableItemWithMaxNumber = tableShapeMark.Max();
                var maxNumber = tableItemWithMaxNumber is not null ? tableItemWithMaxNumber.Key.Key : (ushort)0;
                // At 65535 the number is kept, so the returned key can already exist in the table.
                if (maxNumber < ushort.MaxValue)
                {
                    maxNumber++;
                }

                return ShapeMarkTableKeyExtension.CreateShapeMarkKey(key, maxNumber);
            }

            return Key16.Empty;
        }
    }
}
