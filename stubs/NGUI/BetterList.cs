// Stand-in for the NGUI UI library: BetterList<T>, NGUI's list type, here a plain wrapper over List<T>. Nothing is drawn.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	private readonly List<T> items = new List<T>();

	public T this[int i]
	{
		get { return items[i]; }
		set { items[i] = value; }
	}

	/// <summary>Number of items (NGUI's code reads it as the field `size`; both stay the same).</summary>
	public int Count { get { return items.Count; } }
	public int size { get { return items.Count; } }

	public void Add(T item)
	{
		items.Add(item);
	}

	public void Add(T[] range)
	{
		if (range != null)
		{
			items.AddRange(range);
		}
	}

	public bool Remove(T item)
	{
		return items.Remove(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	public void Clear()
	{
		items.Clear();
	}

	public int FindIndex(Predicate<T> match)
	{
		return items.FindIndex(match);
	}

	public T[] ToArray()
	{
		return items.ToArray();
	}
}
