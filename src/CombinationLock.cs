/*
 * Compares a set of boolean switches with a target pattern. When every entry matches it opens all
 * linked doors, and when any entry stops matching it closes them. Switches report through
 * SetCombination, and Update acts only when the lock changes state.
 */
using UnityEngine;

public class CombinationLock : MonoBehaviour
{
	enum State
	{
		locked,
		unlocked
	}
	State state, nextState;

	public Puerta[] puertas;
	public bool[] targetCombination;
	bool[] currentCombination;


	// Use this for initialization
	void Start ()
	{
		state = State.locked;
		nextState = State.locked;

		// Starts with every position false, so an all-false or empty target unlocks on the first
		// Update.
		currentCombination = new bool[targetCombination.Length];
		for (int i = 0; i < currentCombination.Length; i++)
		{
			currentCombination[i] = false;
		}
	}

	/// <summary>
	/// Checks every position, with no early exit. Arrays of different lengths never match.
	/// </summary>
	bool matches()
	{
		if (targetCombination.Length != currentCombination.Length)
		{
			return false;
		}
		bool ret = true;
		for (int i = 0; i < targetCombination.Length; i++)
		{
			ret &= (targetCombination[i] == currentCombination[i]);
		}
		return ret;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (state == State.locked)
		{
			if (matches())
			{
				nextState = State.unlocked;
			}
		}
		else if (state == State.unlocked)
		{
			if (!matches())
			{
				nextState = State.locked;
			}
		}


		// Doors are opened or closed only on a state change, not on every frame.
		if (state != nextState)
		{
			if (nextState == State.unlocked)
			{
				foreach(Puerta p in puertas)
				{
					p.Open();
				}
			}
			else if (nextState == State.locked)
			{
				foreach(Puerta p in puertas)
				{
					p.Close();
				}
			}

			state = nextState;
		}
	}

	public void SetCombination(int position, bool _value)
	{
		// Positions outside the combination are ignored.
		if (position >= 0 && position < currentCombination.Length)
		{
			currentCombination[position] = _value;
		}
	}

}
