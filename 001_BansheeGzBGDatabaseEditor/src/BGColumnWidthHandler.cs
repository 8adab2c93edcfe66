/*
 * Keeps a width per key for table view columns. Bind points a column's width getter and setter at
 * a dictionary keyed by T, and seeds it from the column's current width or from a default. Keys
 * with no stored width read back the handler-wide default.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColumnWidthHandler<T,TValue>    where TValue : BGObjectI
    {
        private readonly float defaultWidth;

        private readonly Dictionary<T, float> id2Width = new Dictionary<T, float>();

        public BGColumnWidthHandler(float defaultWidth = 100)
        {
            this.defaultWidth = defaultWidth;
        }

        /// <summary>
        /// The old width is read before the delegates are replaced, because afterwards GetWidth
        /// points at this handler. For example, a column reporting 150 stores 150 under key. A zero
        /// default parameter leaves the key unset, so reads fall back to the field default.
        /// </summary>
        public BGTableView<TValue>.Column Bind(BGTableView<TValue>.Column column, T key, int defaultWidth = 0)
        {
            float current = -1;
            if (column.GetWidth != null)
            {
                current = column.GetWidth();
            }

            column.GetWidth = () => GetWidth(key);
            column.SetWidth = f => SetWidth(key,f);

            if (current > 0)
            {
                SetWidth(key, current);
            }else if (defaultWidth > 0)
            {
                SetWidth(key, defaultWidth);
            }

            return column;
        }

        private void SetWidth(T id, float width)
        {
            id2Width[id] = width;
        }

        private float GetWidth(T id)
        {
            float retVal;
            if (id2Width.TryGetValue(id, out retVal))
            {
                return retVal;
            }

            return defaultWidth;
        }
    }
}
