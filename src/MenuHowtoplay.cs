using UnityEngine;

/// <summary>
/// Three-page guide driven as a state machine: every page change passes through State.transition
/// and waits for the incoming page to report its animation end.
/// </summary>
public class MenuHowtoplay : MonoBehaviour {
	private bool animEnd;
	private bool animStepEnd;
	private bool previous, next;
	
	/// <summary>
	/// initial is the state after OnMenuStart; final is only ever a transition target set by
	/// OnMenuEnd.
	/// </summary>
	private enum State {initial, step1, step2, step3, transition, final};
	private State state;
	private State nextState;
	private State transitionNextState;

	public Transform step1;
	public Transform step2;
	public Transform step3;

	public Texture2D howtoplayTexturePC;
	public Texture2D[] traduccionesBotonBack;
	public Texture2D[] traduccionesBotonBack2;
	public Texture2D[] traduccionesBotonPrevious;
	public Texture2D[] traduccionesBotonPrevious2;
	public Texture2D[] traduccionesBotonNext;
	public Texture2D[] traduccionesBotonNext2;
	public Texture2D[] traduccionesCabecera;
	public Texture2D[] traduccionesHowToPlay1;
	public Texture2D[] traduccionesHowToPlay1PC;
	public Texture2D[] traduccionesHowToPlay2;
	public Texture2D[] traduccionesHowToPlay3;
	public Boton botonBack;
	public Boton botonPrevious;
	public Boton botonNext;
	public Transform cabecera;
	public Transform cuerpoHowToPlay1;
	public Transform cuerpoHowToPlay2;
	public Transform cuerpoHowToPlay3;

	private bool languageChanged;
	private int languageId;

	// Use this for initialization
	void Start () {
		OnMenuInit ();
	}

	// Update is called once per frame
	void Update () {
		// The flag is set by OnAnimEnd and forwarded here once, so the parent gets one OnAnimEnd
		// per animation end.
		if (animEnd) {
			SendMessageUpwards("OnAnimEnd", transform, SendMessageOptions.DontRequireReceiver);
			animEnd = false;
		}
		// While in transition, further next/previous presses are ignored because OnButtonDown
		// drops them in this state.
		if (state == State.transition) {
			if (animStepEnd) {
				nextState = transitionNextState;
				animStepEnd = false;
			}
		} else if (state == State.step1) {
			if (next) {
				nextState = State.transition;
				transitionNextState = State.step2;
				next = false;
			}
			if (previous) {
				nextState = State.transition;
				transitionNextState = State.step3;
				previous = false;
			}
		} else if (state == State.step2) {
			if (next) {
				nextState = State.transition;
				transitionNextState = State.step3;
				next = false;
			}
			if (previous) {
				nextState = State.transition;
				transitionNextState = State.step1;
				previous = false;
			}
		} else if (state == State.step3) {
			if (next) {
				nextState = State.transition;
				transitionNextState = State.step1;
				next = false;
			}
			if (previous) {
				nextState = State.transition;
				transitionNextState = State.step2;
				previous = false;
			}
		}
		// Leaving a page always plays its page-out; the page-in of the target starts together with
		// it, so the two animations overlap.
		if (state != nextState) {
			if (state == State.step1) {
				Utils2.Play(step1.animation, "menu-howtoplay-page-out");
			} else if (state == State.step2) {
				Utils2.Play(step2.animation, "menu-howtoplay-page-out");
			} else if (state == State.step3) {
				Utils2.Play(step3.animation, "menu-howtoplay-page-out");
			}
			// When the transition target is final, no page-in plays, so only the current page
			// leaves.
			if (nextState == State.transition) {
				if (transitionNextState == State.step1) {
					Utils2.Play(step1.animation, "menu-howtoplay-page-in");
				} else if (transitionNextState == State.step2) {
					Utils2.Play(step2.animation, "menu-howtoplay-page-in");
				} else if (transitionNextState == State.step3) {
					Utils2.Play(step3.animation, "menu-howtoplay-page-in");
				}

			}
			state = nextState;
		}

		if (languageChanged) {
			Utils2.SetButtonLanguage(botonBack, traduccionesBotonBack, traduccionesBotonBack2, languageId);
			Utils2.SetButtonLanguage(botonPrevious, traduccionesBotonPrevious, traduccionesBotonPrevious2, languageId);
			Utils2.SetButtonLanguage(botonNext, traduccionesBotonNext, traduccionesBotonNext2, languageId);
			cabecera.renderer.material.mainTexture = traduccionesCabecera[languageId];
			cuerpoHowToPlay1.renderer.material.mainTexture = traduccionesHowToPlay1[languageId];
			cuerpoHowToPlay2.renderer.material.mainTexture = traduccionesHowToPlay2[languageId];
			cuerpoHowToPlay3.renderer.material.mainTexture = traduccionesHowToPlay3[languageId];
		}
		// Cleared every frame so a language change is applied at most once per notification.
		languageChanged = false;
	}

	/// <summary>
	/// Jumps all three pages to the end of page-out so none is visible before the first page-in.
	/// </summary>
	public void OnMenuInit() {
		Utils2.ForwardAndStop (step1.animation, "menu-howtoplay-page-out");
		Utils2.ForwardAndStop (step2.animation, "menu-howtoplay-page-out");
		Utils2.ForwardAndStop (step3.animation, "menu-howtoplay-page-out");
	}

	/// <summary>
	/// Starts with a transition into step1, so the first page animates in on the next Update.
	/// </summary>
	public void OnMenuStart() {
		Debug.Log ("Menu howtoplay start");
		animEnd = false;
		animStepEnd = false;
		next = false;
		previous = false;
		state = State.initial;
		nextState = State.transition;
		transitionNextState = State.step1;
	}

	/// <summary>
	/// Moves to final through a transition; OnAnimStepEnd accepts any page's end for this target.
	/// </summary>
	public void OnMenuEnd() {
		Debug.Log ("Menu howtoplay ends");
		nextState = State.transition;
		transitionNextState = State.final;
	}
	
	/// <summary>
	/// Only the end of the page being brought in completes a transition; the end of the page going
	/// out is ignored, except when heading to final.
	/// </summary>
	public void OnAnimStepEnd(Transform t) {
		if (state == State.transition) {
			if (transitionNextState == State.final) {
				animStepEnd = true;
			} else if (transitionNextState == State.step1 && t == step1) {
				animStepEnd = true;
			} else if (transitionNextState == State.step2 && t == step2) {
				animStepEnd = true;
			} else if (transitionNextState == State.step3 && t == step3) {
				animStepEnd = true;
			}
		}
	}
	
	public void OnAnimEnd() {
		animEnd = true;
	}

	public void OnButtonDown(ButtonId id) {
		// Buttons are ignored during transitions and before the first page has finished coming in.
		if (state != State.transition && state != State.final && state != State.initial) {
			if (id == ButtonId.MENU_HOWTO_BACK) {
				SendMessageUpwards("TransitionTo", MenuManager.State.mainMenu);
			} else if (id == ButtonId.MENU_HOWTO_NEXT) {
				next = true;
			} else if (id == ButtonId.MENU_HOWTO_PREVIOUS) {
				previous = true;
			}
		}
	}

	public void OnLanguageChanged2(int _languageId) {
		languageId = _languageId;
		languageChanged = true;
	}
}
