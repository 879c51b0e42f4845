/*
 * Runs the in-game pause menu as a small state machine. Escape acts like resume; exit opens a
 * confirm child whose yes answer sends OnExit up and whose no answer returns to the pause menu.
 * Button presses and answers only set flags, and Update applies them, switching the confirm object
 * off when confirm is left and on when it is entered. Resume and restart are passed up at once.
 */
using UnityEngine;

public class MenuPause : MonoBehaviour {

	private bool animEnd;
	
	private enum State {
		pauseMenu,
		confirm,
		transition,
		exit
	}
	
	private State state;
	private State nextState;
	private State transitioningTo;
	
	public Transform confirm;
	private bool confirmed;
	private bool confirmedYes;
	
	private bool transitionEnd;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
		state = State.pauseMenu;
		nextState = State.pauseMenu;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButtonDown(ButtonId.resume);
		}
		
		if (animEnd)
		{
			SendMessageUpwards("OnAnimEnd", transform);
			
			animEnd = false;
		}
		
		if (state == State.transition)
		{
			if (transitionEnd)
			{
				nextState = transitioningTo;
				transitionEnd = false;
			}
		}
		else if (state == State.confirm)
		{
			if (confirmed)
			{
				if (confirmedYes)
				{
					nextState = State.exit;
				}
				else
				{
					nextState = State.pauseMenu;
				}
				confirmed = false;
			}
		}
		
		if (state != nextState)
		{
			if (state == State.confirm)
			{
				// The confirm child is switched off on leaving confirm and on when confirm is
				// entered.
				confirm.gameObject.SetActiveRecursively(false);
			}
			
			if (nextState == State.transition)
			{
				
			}
			else if (nextState == State.exit)
			{
				SendMessageUpwards("OnExit");
				
			}
			else if (nextState == State.confirm)
			{
				confirm.gameObject.SetActiveRecursively(true);
			}
			
			state = nextState;
		}
	}
	
	public void OnMenuStart()
	{
		confirm.gameObject.SetActiveRecursively(false);
		// A menu left from the confirm dialog starts again from the pause menu.
		nextState = State.pauseMenu;
		
		// activar fader
		Transform fader = transform.Find("Fader");
		// The Fader collider is enabled while the menu is open and disabled by OnMenuEnd.
		fader.collider.enabled = true;
	}
	
	public void OnMenuEnd()
	{
		Transform fader = transform.Find("Fader");
		fader.collider.enabled = false;
	}
	
	public void OnAnimEnd(Transform t) {
		if (state == State.transition)
		{
		}
	}
	
	public void OnAnimEnd2() {
		animEnd = true;
	}
	
	public void OnButtonDown(ButtonId id)
	{
		// Exit only requests confirm; the dialog appears in the next Update.
		if (state != State.transition)
		{
			if (id == ButtonId.exit)
			{
				nextState = State.confirm;
			}
			else if (id == ButtonId.resume)
			{
				SendMessageUpwards("OnResume");
			}
			else if (id == ButtonId.restart)
			{
				SendMessageUpwards("OnRestart");
			}
		}
	}
	
	public void OnConfirm(bool yes)
	{
		if (state == State.confirm)
		{
			confirmed = true;
			confirmedYes = yes;
		}
	}
	
}
