// Stand-in for the NGUI UI library: BetterList<T>, NGUI's list type, here a plain wrapper over List<T>. Nothing is drawn.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	private readonly List<T> items = new List<T>();

	/// <summary>
	/// A read past the end gives an empty slot rather than an error, as NGUI's list reads its
	/// backing array, which is longer than the list (GameManager reads balls[currentBall] when the
	/// round's balls are all thrown).
	/// </summary>
	public T this[int i]
	{
		get { return i < items.Count ? items[i] : default(T); }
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
