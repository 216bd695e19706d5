// array-based queue

public class FCArrayQueue<T> where T : class
{
	int _maxSize;
	int _currentSize;
	int _currentOldestIdx;
	int _currentNewestIdx;
	
	T[] _queue;
	
	public FCArrayQueue() {}
	public FCArrayQueue(int maxSize)
	{
		Reset(maxSize);
	}
	
	public T GetNewest()
	{
		if (_currentSize == 0)
		{
			return null;
		}
		int idx = _currentNewestIdx - 1;
		if (idx < 0)
		{
			idx = _maxSize - 1;
		}
		return _queue[idx];
	}
	
	public bool Enqueue(T obj)
	{
		if (_currentSize >= _maxSize)
		{
			// no room!
			return false;
		}
		
		_currentSize++;
		_queue[_currentNewestIdx] = obj;
		_currentNewestIdx++;
		if (_currentNewestIdx >= _maxSize)
		{
			_currentNewestIdx = 0;
		}
		
		return true;
	}

	public T Dequeue()
	{
		if (_currentSize == 0)
		{
			// empty queue!
			return null;
		}

		T oldest = _queue[_currentOldestIdx];
		_currentSize--;
		_queue[_currentOldestIdx] = null;
		_currentOldestIdx++;
		if (_currentOldestIdx >= _maxSize)
		{
			_currentOldestIdx = 0;
		}
		
		return oldest;
	}
	
	public T Peek()
	{
		// Gives no empty check: on an empty queue it returns whatever the oldest slot holds.
		return _queue[_currentOldestIdx];
	}

	// removes and returns the element after the oldest one, keeping the oldest one in place
	public T Dequeue2()
	{
		if (_currentSize < 2)
		{
			return null;
		}
		T oldest = Dequeue();
		// Saves the slot of the second item so the first can be put back there.
		int idx = _currentOldestIdx;
		T second = Dequeue();
		_queue[idx] = oldest;
		_currentSize++;
		// Steps the oldest index back one slot, wrapping to the end, to point at the restored
		// first item.
		_currentOldestIdx--;
		if (_currentOldestIdx < 0)
		{
			_currentOldestIdx = _maxSize - 1;
		}
		return second;
	}

	// get the nth element from the queue, without dequeuing
	// if n is 0, same as Peek()
	public T PeekN(int n)
	{
		// Example: oldest at 3, n 2, size 4 gives slot 1. Only wraps once, so n must be below the
		// size.
		n = _currentOldestIdx + n;
		if (n >= _maxSize)
		{
			n -= _maxSize;
		}
		return _queue[n];
	}
	
	public int Count
	{
		get { return _currentSize; }
	}
	
	public T[] GetArray()
	{
		// Returns the live array; changes to it change the queue.
		return _queue;
	}
	
	public string Serialize()
	{
		return JsonFx.Json.JsonWriter.Serialize(_queue);
	}

	public void Reset(int maxSize)
	{
		_maxSize = maxSize;
		_queue = new T[_maxSize];
		_currentSize = 0;
		_currentOldestIdx = 0;
		_currentNewestIdx = 0;
	}

	// restore to an older state
	// potential issue if the serialized data and arraysize is older than our array size (manual .Reset() with a smaller size seems to fix it)
	public void Restore(T[] newQueue)
	{
		// Rebuilds state by scanning for non-null slots, so it assumes the items sit in one run
		// without a wrap across the end.
		if (newQueue != null)
		{
			_queue = newQueue;
			_maxSize = _queue.Length;
			
			// figure out _currentSize, _currentOldestIdx, _currentNewestIdx
			_currentSize = 0;
			_currentNewestIdx = -1;
			_currentOldestIdx = -1;
			for (int i=0; i < _maxSize; i++)
			{
				T o = _queue[i];
				if (o != null)
				{
					if (_currentOldestIdx == -1)
					{
						_currentOldestIdx = i;
					}
					// Example: items in slots 1 and 2 of size 4 give oldest 1, newest 3, size 2.
					_currentNewestIdx = i+1;
					_currentSize++;
				}
			}
			if (_currentNewestIdx >= _maxSize)
			{
				_currentNewestIdx = 0;
			}
		}
	}
	
	public override string ToString()
	{
		return string.Format("maxSize({0}) currentSize({1}) oldestIdx({2}) newestIdx({3})",
			_maxSize, _currentSize, _currentOldestIdx, _currentNewestIdx);
	}
}
