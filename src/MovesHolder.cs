/*
 * Keeps at most one CardState per move number in a list. Add replaces any entry with the same
 * move, and the indexer finds an entry by linear search.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovesHolder {
	List<CardState> states;

	public MovesHolder() {
		states = new List<CardState>();
	}

	public List<CardState> getList() {
		return states;
	}

	public void Add(CardState item)
	{
		CardState existing = this[item.move];
		if (existing == null)
		{
			states.Add(item);
		}
		else
		{
			states[states.IndexOf(existing)] = item;
		}
	}

	public void Remove(CardState item)
	{
		states.Remove(item);
	}

	public void Clear()
	{
		states.Clear();
	}

	//Indexer: if there is no cardstate with move X, it will return null
	public CardState this[int index]
	{
		get
		{
			foreach (var state in states)
			{
				if (state.move == index)
				{
					return state;
				}
			}
			return null;
		}
		// Assignments through the indexer are discarded; entries change only through Add.
		set
		{
		}
	}

	public int Count
	{
		get
		{
			return states.Count;
		}
	}

}
