/// <summary>
/// Ids of the menu and HUD buttons (Boton); each screen's OnButtonDown tells them apart.
/// </summary>
public enum ButtonId {
	Pause,
	Jump,
	Attack,
	resume,
	restart,
	exit,
	Yes,
	No,
	Back,
	INTRO_SKIP,
	MENU_NEWGAME,
	MENU_CONTINUE,
	MENU_HOWTO,
	MENU_INFO,
	MENU_BTN_AJUSTES,
	MENU_HOWTO_BACK,
	MENU_HOWTO_NEXT,
	MENU_HOWTO_PREVIOUS,
	nextWorld,
	previousWorld,
	Mosca1,
	Mosca2,
	Mosca3,
	Mosca4,
	Mosca5
}
