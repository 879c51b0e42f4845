/*
 * Groups the enums used for powers, items, coin and stage locks, and facing.
 */
using UnityEngine;

public class Enums {

	public enum Power{
		None,
		Jump,
		Speed,
		Fire
	}
	
	public enum Items{
		Coin,
		Life,
		ExtraLife
	}
	
	public enum CoinsLock {
		None,
		Needs1,
		Needs2,
		Needs3
	};
	
	public enum StageLock {
		Locked,
		JustUnlocked,
		Unlocked
	};
	
	public enum Facing{
		NONE,
		LEFT,
		RIGHT
	}
}
