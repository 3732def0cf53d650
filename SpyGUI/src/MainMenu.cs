/*
 * Builds the title UI: a full-screen start picture shown for the first 3 seconds, then a menu
 * picture holding start and exit buttons. Start creates both boxes and both buttons. Update swaps
 * the start screen for the menu once the delay passes. The start handler hides everything and
 * loads the first scene, the exit handler quits, and OnDestroy releases both boxes.
 */
using UnityEngine;
using SpyGUI;

public class MainMenu : MonoBehaviour {
	
	public Texture StartScreenTexture = null;
	public Texture MenuTexture = null;
	
	public Texture ButtonNormalTexture = null;
	public Texture ButtonMouseOverTexture = null;
	public Texture ButtonMouseClickTexture = null;
	
	public Texture StarGameLabelTexture = null;
	public Texture LoadGameLabelTexture = null;
	public Texture OptionsLabelTexture = null;
	
	public Texture ExitLabelTexture = null;
	
	private UIPictureBox _startScreen = null;
	private UIPictureBox _menuScreen = null;
	private UIPictureButton _startGameButton = null;
	private UIPictureButton _exitButton = null;
	private float _menuStartTime = 0f;
	
	void Start () {
		// Uses real time since startup, so the splash delay is not affected by Time.timeScale.
		_menuStartTime = Time.realtimeSinceStartup;
		// Centred horizontally and vertically on the UI root, 1024 by 768, scaled with screen
		// height.
		_startScreen = new UIPictureBox( 
			UIPositionParameter.AnchorToCenterParameter(UIManager.RootObject,AnchorToCenterType.Horizontal,0f),
			UIPositionParameter.AnchorToCenterParameter(UIManager.RootObject,AnchorToCenterType.Vertical,0,ScaleType.None),
			UIPositionParameter.SetWidth(1024,ScaleType.VerticalScale),
			UIPositionParameter.SetHeight(768,ScaleType.VerticalScale)
		);
		
		_startScreen.Picture = StartScreenTexture;
		
		_menuScreen = new UIPictureBox( 
			UIPositionParameter.AnchorToCenterParameter(UIManager.RootObject,AnchorToCenterType.Horizontal,0f),
			UIPositionParameter.AnchorToCenterParameter(UIManager.RootObject,AnchorToCenterType.Vertical,0,ScaleType.None),
			UIPositionParameter.SetWidth(1024,ScaleType.VerticalScale),
			UIPositionParameter.SetHeight(768,ScaleType.VerticalScale)
		);
		
		_menuScreen.Picture = MenuTexture;	
		// Hidden until the splash delay ends.
		_menuScreen.Enabled = false;
		
		// Buttons are parented to the menu box and positioned from its top edge: start at 200 and
		// exit at 300, both 303 by 67, scaled with height.
		UIPictureButton startGameButton = new UIPictureButton(_menuScreen,
			UIPositionParameter.AnchorToCenterParameter(_menuScreen, AnchorToCenterType.Horizontal,0),
			UIPositionParameter.AnchorToSideParameter(_menuScreen,AnchorSide.Top,AnchorToSideType.Inner,200,ScaleType.VerticalScale),	
			UIPositionParameter.SetWidth(303,ScaleType.VerticalScale),
			UIPositionParameter.SetHeight(67,ScaleType.VerticalScale)
		);
		
		// Each render state gets two textures: the shared button background first, then the label
		// drawn on top of it.
		startGameButton.AddTextureToRenderState(UIButton.UIButtonRenderState.Normal,ButtonNormalTexture);
		startGameButton.AddTextureToRenderState(UIButton.UIButtonRenderState.Normal,StarGameLabelTexture);
		startGameButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseOver,ButtonMouseOverTexture);
		startGameButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseOver,StarGameLabelTexture);
		startGameButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseDown,ButtonMouseClickTexture);
		startGameButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseDown,StarGameLabelTexture);
		
		startGameButton.MouseClick += StartGameButtonMouseClick;
		
		UIPictureButton exitButton = new UIPictureButton(_menuScreen,
			UIPositionParameter.AnchorToCenterParameter(_menuScreen, AnchorToCenterType.Horizontal,0),
			UIPositionParameter.AnchorToSideParameter(_menuScreen,AnchorSide.Top,AnchorToSideType.Inner,300,ScaleType.VerticalScale),	
			UIPositionParameter.SetWidth(303,ScaleType.VerticalScale),
			UIPositionParameter.SetHeight(67,ScaleType.VerticalScale)
		);
		
		exitButton.AddTextureToRenderState(UIButton.UIButtonRenderState.Normal,ButtonNormalTexture);
		exitButton.AddTextureToRenderState(UIButton.UIButtonRenderState.Normal,ExitLabelTexture);
		exitButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseOver,ButtonMouseOverTexture);
		exitButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseOver,ExitLabelTexture);
		exitButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseDown,ButtonMouseClickTexture);
		exitButton.AddTextureToRenderState(UIButton.UIButtonRenderState.MouseDown,ExitLabelTexture);
		
		exitButton.MouseClick += ExitButtonMouseClick;
	}
	
	private void StartGameButtonMouseClick(object sender, MouseEventArgs eventArgs)
	{
		// Both screens are hidden before the scene starts.
		_startScreen.Enabled = false;
		_menuScreen.Enabled = false;
		GameManager.StartGame("Chapter1Scene1");
	}
	
	private void ExitButtonMouseClick(object sender, MouseEventArgs eventArgs)
	{
		// Application.Quit has no effect in the editor, so the handler returns early there.
		if (Application.isEditor)
			return;
		
		Application.Quit();
	}
	
	// Update is called once per frame
	void Update () {
		// The Enabled check makes the swap happen only once; afterwards the start screen stays
		// hidden.
		if (Time.realtimeSinceStartup - _menuStartTime >= 3f && _startScreen.Enabled)
		{
			_startScreen.Enabled = false;
			_menuScreen.Enabled = true;	
		}
	}
	
	void OnDestroy()
	{
		// Releases the UI boxes created in Start.
		_startScreen.Destroy();
		_menuScreen.Destroy();
	}
}
