/*
 * Holds two small data classes: a world and stage pair, and an attack hit.
 */
using UnityEngine;

public class Structs {
	public class StageId{
		public int world;
		public int stage;
	}
	
	public class AttackHit {
		public bool instantKill = false;
		public Enums.Facing facing = Enums.Facing.RIGHT;
	}
}
