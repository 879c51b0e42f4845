/*
 * Runs a lever that an attack hit toggles: it opens or closes the linked doors, plays its
 * animation and sound, and sets its slot in an optional combination lock. A hit moves it into a
 * transition whose side effects run on the next Update. It then waits for its sprite's
 * end-of-animation message before settling in activated or deactivated.
 */
using UnityEngine;

public class Switch : MonoBehaviour {
	public enum Action { openDoors, closeDoors };
	private enum State { initial, deactivated, transition, activated };
	public Sprite sprite;
	private bool spriteEndAnim;
	public Puerta[] puertas;
	public Action action;
	public bool reversible;
	public CombinationLock combinationLock;
	public int combinationIndex;
	private State state;
	private State nextState;
	private State transitionNextState;
	private LevelManager levelManager;
	
	// Use this for initialization
	void Start () {
		state = State.initial;
		// The first Update leaves initial for deactivated and rewinds the lever animation to its
		// start.
		nextState = State.deactivated;
		spriteEndAnim = false;
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
	}
	
	// Update is called once per frame
	void Update () {
		if (state == State.transition) {
			if (spriteEndAnim) {
				nextState = transitionNextState;
			}
		}
		
		if (state != nextState) {
			if (state == State.initial) {
				Utils2.RewindAndStop(sprite.animation, "palanca-activar");
			}
			
			if (nextState == State.transition) {
				if (transitionNextState == State.activated) {
					if (action == Action.openDoors) {
						foreach (Puerta puerta in puertas) {
							puerta.Open();
						}
					} else if (action == Action.closeDoors) {
						foreach (Puerta puerta in puertas) {
							puerta.Close();
						}
					}
					Utils2.Play(sprite.animation, "palanca-activar", 1);
					levelManager.GetSoundManager().SendMessage("Play", "palanca");
					
					// Unity's bool conversion makes this false when no lock is assigned.
					if (combinationLock)
						combinationLock.SetCombination(combinationIndex, true);
				} else if (transitionNextState == State.deactivated) {
					if (action == Action.openDoors) {
						foreach (Puerta puerta in puertas) {
							puerta.Close();
						}
					} else if (action == Action.closeDoors) {
						foreach (Puerta puerta in puertas) {
							puerta.Open();
						}
					}
					
					foreach (Puerta puerta in puertas) {
						puerta.Close();
					}
					
					Utils2.Play(sprite.animation, "palanca-desactivar", 1);
					levelManager.GetSoundManager().SendMessage("Play", "palanca");
					
					if (combinationLock)
						combinationLock.SetCombination(combinationIndex, false);
				}
			}
			
			state = nextState;
		}
		// Cleared every frame, so only an end message that arrives between two Updates of this
		// switch completes the transition.
		spriteEndAnim = false;
	}
	
	public void SpriteEndAnim(Sprite sprite) {
		spriteEndAnim = true;
	}
	
	public void OnAttackHit(Structs.AttackHit hit) {
		Debug.Log("Received hit");

		// Hits during a transition are ignored, and without reversible an activated lever stays
		// activated.
		if (state == State.deactivated) {
			nextState = State.transition;
			transitionNextState = State.activated;
		} else if (state == State.activated && reversible) {
			nextState = State.transition;
			transitionNextState = State.deactivated;
		}
	}
}
