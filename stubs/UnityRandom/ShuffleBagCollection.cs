// Stands in for the UnityRandom asset's ShuffleBagCollection<T> (namespace URandom): a shuffle bag.
// Each item goes in as many times as its weight; Next draws the items left in the current round at
// random, without putting them back, and when every item has been drawn a new round starts over
// all of them.
using System.Collections.Generic;
using NPack;

namespace URandom
{
    public class ShuffleBagCollection<T>
    {
        readonly MersenneTwister _random;
        // Items not yet drawn this round are at [0, _cursor]; those drawn are after it.
        readonly List<T> _data;
        int _cursor = -1;

        public ShuffleBagCollection(MersenneTwister random) : this(0, random)
        {
        }

        public ShuffleBagCollection(int initialCapacity, MersenneTwister random)
        {
            _random = random;
            _data = new List<T>(initialCapacity);
        }

        /// <summary>How many items the bag holds, counting each copy, drawn or not.</summary>
        public int Size
        {
            get { return _data.Count; }
        }

        public void Add(T item)
        {
            Add(item, 1);
        }

        /// <summary>Puts amount copies of item into the bag; they can be drawn in the current round.</summary>
        public void Add(T item, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                _data.Add(item);
                _cursor++;
                Swap(_cursor, _data.Count - 1);
            }
        }

        /// <summary>Draws one of the items left in this round.</summary>
        public T Next()
        {
            if (_cursor < 0)
            {
                _cursor = _data.Count - 1;
            }
            int pos = (int)(_random.NextDouble() * (_cursor + 1));
            T item = _data[pos];
            Swap(pos, _cursor);
            _cursor--;
            return item;
        }

        /// <summary>Takes one copy of item out of the bag, one not yet drawn this round where there is one.</summary>
        public void Remove(T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            int index = -1;
            for (int i = 0; i < _data.Count && index < 0; i++)
            {
                if (comparer.Equals(_data[i], item))
                {
                    index = i;
                }
            }
            if (index < 0)
            {
                return;
            }
            _data.RemoveAt(index);
            if (index <= _cursor)
            {
                _cursor--;
            }
        }

        /// <summary>Ends a run of Remove calls: draws start a new round over the items left.</summary>
        public void DoneRemoving()
        {
            _cursor = _data.Count - 1;
        }

        void Swap(int a, int b)
        {
            T item = _data[a];
            _data[a] = _data[b];
            _data[b] = item;
        }
    }
}
