using System;
using System.Collections.Generic;

namespace landetor.GameLogic.Core
{
    [Serializable]
	/// <summary>
	/// A class acting as an indexed array with lazy initialization.
	/// 
	/// A regular array [] allocates actual space for all its values, even if they aren't used.
	/// This class allocates a list of indices only once, and the values will be allocated dynamically as needed.
	/// 
	/// A typical use is an in-place array with pointers to an external values list.
	/// 
	/// class {
	///		int size = 6;
	///		TinyArray%lt;Unit%gt; array = new TinyArray%lt;Unit%gt;(size);
	///		void RefreshUIUnit(int i) {
	///			Unit unit = array[i];
	///			UpdateUI(unit)
	///		}
	/// }
	/// 
	/// In the example the size of the array will be allocated on construction, but all the values will be null until assigned inside that array, after which they will be internally generated.
	/// </summary>
	public class TinyArray<T> where T : class
	{
		/// <summary>
		/// Each slot holds an index into values, or -1 when empty; values holds only the assigned
		/// entries.
		/// </summary>
		public int[] indices = new int[1];
		public List<T> values = new List<T>();

		public TinyArray(int size)
		{
			indices = new int[size];
			Clear();
		}

		public int size
		{
			get
			{ return indices != null ? indices.Length : 0; }
		}

		public void Clear()
		{
			for (int i = 0; i < indices.Length; ++i)
				indices[i] = -1;

			if (values != null)
				values.Clear();
			else
				values = new List<T>();
		}

		public T this[int    i]
		{
			get
			{ return Get(i); }
			set
			{ Set(i, value); }
		}

		public T Get(int i)
		{
			if (i >= 0 && i < indices.Length)
			{
				int n = indices[i];
				if (n >= 0)
					return values[n];
			}
			return null;
		}

		public void Set(int i, T value)
		{
			// Assigning null empties the slot rather than storing null, so Get never returns a
			// stored null.
			if (value == null)
			{
				Remove(i);
				return;
			}

			// Indices out of range are ignored silently, as they are in Get and Remove.
			if (i >= 0 && i < indices.Length)
			{
				int n = indices[i];
				if (n < 0)
				{
					values.Add(value);
					indices[i] = values.Count - 1;
				}
				else
				{
					values[n] = value;
				}
			}
		}

		public void Remove(int i)
		{
			if (i >= 0 && i < indices.Length)
			{
				int n = indices[i];
				if (n >= 0)
				{
					values.RemoveAt(n);
					indices[i] = -1;

					// Removing from values shifts later entries down by one, so every index above
					// the removed one must drop by one. The cleared slot is already -1 and stays
					// negative.
					for (int j = 0; j < indices.Length; ++j)
					{
						if (indices[j] >= n)
							indices[j]--;
					}
				}
			}
		}

		public void Resize(int newSize)
		{
			int oldSize = indices != null ? indices.Length : 0;
			if (newSize < oldSize)
			{
				// Values in the dropped slots are removed first so values keeps no entries
				// unreachable from indices.
				for (int i = newSize; i < oldSize; ++i)
					Remove(i);
			}

			int[] tempindices = indices;
			indices = new int[newSize];
			for (int i = 0; i < newSize; ++i)
				indices[i] = i < oldSize ? tempindices[i] : -1;
		}
	}
}
