// Stand-in for the TNet networking library: TNet.List<T>, the growable list its callers use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TNet
{
    public class List<T> : IEnumerable<T>
    {
        private T[] _buffer = new T[0];
        private int _size;

        public int Count { get { return _size; } }

        public T this[int i]
        {
            get
            {
                // Reading or writing at an index from Count up to the buffer's length throws here;
                // TNet's own List indexes its public buffer directly, so there only an index past
                // the array's end fails.
                if (i < 0 || i >= _size) throw new ArgumentOutOfRangeException("i");
                return _buffer[i];
            }
            set
            {
                if (i < 0 || i >= _size) throw new ArgumentOutOfRangeException("i");
                _buffer[i] = value;
            }
        }

        public void Add(T item)
        {
            if (_size == _buffer.Length)
            {
                Array.Resize(ref _buffer, Math.Max(8, _buffer.Length * 2));
            }
            _buffer[_size++] = item;
        }

        public int IndexOf(T item)
        {
            EqualityComparer<T> cmp = EqualityComparer<T>.Default;
            for (int i = 0; i < _size; i++)
            {
                if (cmp.Equals(_buffer[i], item)) return i;
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) != -1;
        }

        public bool Remove(T item)
        {
            int i = IndexOf(item);
            if (i == -1) return false;
            RemoveAt(i);
            return true;
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _size) throw new ArgumentOutOfRangeException("index");
            _size--;
            Array.Copy(_buffer, index + 1, _buffer, index, _size - index);
            _buffer[_size] = default(T);
        }

        public void Clear()
        {
            Array.Clear(_buffer, 0, _size);
            _size = 0;
        }

        /// <summary>Stable insertion sort, so equal items keep their order.</summary>
        public void Sort(Comparison<T> comparer)
        {
            for (int i = 1; i < _size; i++)
            {
                T item = _buffer[i];
                int j = i - 1;
                while (j >= 0 && comparer(_buffer[j], item) > 0)
                {
                    _buffer[j + 1] = _buffer[j];
                    j--;
                }
                _buffer[j + 1] = item;
            }
        }

        public T[] ToArray()
        {
            T[] copy = new T[_size];
            Array.Copy(_buffer, copy, _size);
            return copy;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _size; i++)
            {
                yield return _buffer[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
