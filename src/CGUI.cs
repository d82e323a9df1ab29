/*
 * Immediate-mode GUI helpers for debug overlays: DrawRect fills a rectangle with a solid colour,
 * and GenericPopup and Popup draw a button that toggles a list of item buttons beneath it. The
 * popups keep no open state of their own, so the caller must pass the open flag in on every OnGUI
 * pass and store what comes back (the return value of GenericPopup, or the ref argument of Popup).
 * One static scroll offset is shared by all popups and is reset whenever a popup opens or closes.
 */
using UnityEngine;

/// <summary>
/// Mainly debug use only!
/// </summary>

static public class CGUI
{

    /// Stores the selection and open state of a GUI popup.
    public class PopupState
    {
        public int selected = 0;
        public bool open = false;
    }

    /// NOTE: What we do here is of very low performance! Use only for quick and dirty debugging purpose
    private static Texture2D _staticRectTexture;
    /// <summary>
    /// Shared by every DrawRect call; its background is pointed at the single shared texture on
    /// each call.
    /// </summary>
    private static GUIStyle _staticRectStyle;
	
	/// <summary>
	/// One scroll offset for every popup, so opening or closing any popup puts it back at the top.
	/// </summary>
	private static Vector2 _scrollPos = Vector2.zero;
	static private GUIStyle _generalListStyle;
	static private GUIStyle generalListStyle{
		get{
			if( _generalListStyle == null){
				_generalListStyle = new GUIStyle();
				// Built on first access, with 4 px padding on all four sides.
				_generalListStyle.padding.left = _generalListStyle.padding.right = _generalListStyle.padding.top = _generalListStyle.padding.bottom = 4;
			}
			return _generalListStyle;
		}
	}
	
    /// <summary>
    /// Recolours the one shared pixel and uploads it on every call, then GUI.Box stretches that
    /// pixel over aPosition, so N rectangles cost N texture uploads.
    /// </summary>
    public static void DrawRect(Rect aPosition, Color aColor)
    {
        if (_staticRectTexture == null)
        {
            _staticRectTexture = new Texture2D(1, 1);
        }
		
        if (_staticRectStyle == null)
        {
            _staticRectStyle = new GUIStyle();
        }
        _staticRectTexture.SetPixel(0, 0, aColor);
        // SetPixel only changes the CPU copy; without Apply the box would still show the previous
        // colour.
        _staticRectTexture.Apply();
        _staticRectStyle.normal.background = _staticRectTexture;
 
        GUI.Box(aPosition, GUIContent.none, _staticRectStyle);
    }
	
	
	/// <summary>
	/// The label stays aContent whatever is picked, so a pick is reported only through aCallback
	/// with the item index; the new open state is the return value.
	/// </summary>
	static public bool GenericPopup(Rect aPos, GUIContent aContent, bool aState, GUIContent[] aListToUse, float aMaxHeight = -1, System.Action<int> aCallback = null, GUIStyle aButtonStyle = null, GUIStyle aBoxStyle = null)
	{
		if( aButtonStyle == null){
			aButtonStyle = "button";
		}
		if( aBoxStyle == null){
			aBoxStyle = "box";
		}

		if( aMaxHeight < 0){
			// A negative limit means "down to the bottom of the screen", e.g. screen 600, button
			// at y 100 with height 30 gives 470.
			aMaxHeight = Screen.height - aPos.y - aPos.height;
		}
		
		bool wasClicked = false;
		if (GUI.Button(aPos, aContent, aButtonStyle)) {
			aState = !aState;
			// True only when this click opened the list, so the outside-click check below skips
			// that frame.
			wasClicked = aState;
			_scrollPos = Vector2.zero;
		}
		
		if (aState) {
			// The list area sits directly under the button, one button height per item.
			Rect pos = new Rect(aPos.x, aPos.y + aPos.height, aPos.width, aPos.height * (float)aListToUse.Length);
			Rect itemPos = new Rect();
			itemPos.height = aPos.height;
			itemPos.width = pos.width;
			itemPos.x = pos.x;
			itemPos.y = pos.y;
			
			float fullHeight = aPos.height * (float)aListToUse.Length;
			// A list taller than the limit, e.g. 20 items of 30 = 600 > 470, is clipped to the
			// limit and scrolled; the content is 25 px narrower than the box.
			if( fullHeight > aMaxHeight){
				pos.height = aMaxHeight;
				GUI.Box(pos, string.Empty, aBoxStyle);
				_scrollPos = GUI.BeginScrollView(pos,_scrollPos, new Rect(0,0, pos.width - 25,fullHeight));
				itemPos.x = 0;
				// Coordinates inside a scroll view are local to it, so items start at 0,0.
				itemPos.y = 0;
			}else{
				GUI.Box(pos, string.Empty, aBoxStyle);
			}
			
			for (int i = 0; i < aListToUse.Length; ++i) {				
				// A pick closes the list, but the remaining items are still drawn this frame.
				if (GUI.Button(itemPos, aListToUse[i], aButtonStyle)) {
					aState= false;
					if( aCallback != null){
						aCallback(i);
					}
				}
				itemPos.y += aPos.height;				
            }
			
			// EndScrollView must pair with the BeginScrollView above, so it uses the same test.
			if( fullHeight > aMaxHeight){
				GUI.EndScrollView();
			}			
			
			if (!wasClicked && aState && Input.GetMouseButtonDown(0)) {
				// Input.mousePosition has its origin at the bottom-left and GUI at the top-left,
				// hence the Screen.height flip; a press outside both the list and the button
				// closes the list.
				Vector2 mousePos = GUIUtility.ScreenToGUIPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
				if (!pos.Contains(mousePos) && !aPos.Contains(mousePos)){
					aState= false;
					_scrollPos = Vector2.zero;
				}
			}			
		}
		
		return aState;
	}
	
    /// <summary>
    /// Same flow as GenericPopup, but the button shows aListToUse[aSelected], so aSelected must be
    /// a valid index; the picked index is returned and the open state is written back through
    /// aState.
    /// </summary>
    static public int Popup(Rect aPos, int aSelected, ref bool aState, GUIContent[] aListToUse, float aMaxHeight = -1, System.Action<int> aCallback = null, GUIStyle aButtonStyle = null, GUIStyle aBoxStyle = null)
    {
		if( aButtonStyle == null){
			aButtonStyle = "button";
		}
		if( aBoxStyle == null){
			aBoxStyle = "box";
		}
		
		if( aMaxHeight < 0){
			aMaxHeight = Screen.height - aPos.y - aPos.height;
		}
		
		bool wasClicked = false;
        if (GUI.Button(aPos, aListToUse[aSelected], aButtonStyle)) {
            aState = !aState;
			wasClicked = aState;
			_scrollPos = Vector2.zero;
		}
		
        if (aState) {
			Rect pos = new Rect(aPos.x, aPos.y + aPos.height, aPos.width, aPos.height * (float)aListToUse.Length);
			Rect itemPos = new Rect();
			itemPos.height = aPos.height;
			itemPos.width = pos.width;
			itemPos.x = pos.x;
			itemPos.y = pos.y;
			

			float fullHeight = aPos.height * (float)aListToUse.Length;
			if( fullHeight > aMaxHeight){
				pos.height = aMaxHeight;
				GUI.Box(pos, string.Empty, aBoxStyle);
				_scrollPos = GUI.BeginScrollView(pos,_scrollPos, new Rect(0,0, pos.width - 25,fullHeight));
				itemPos.x = 0;
				itemPos.y = 0;
			}else{
				GUI.Box(pos, string.Empty, aBoxStyle);
			}
			
            for (int i = 0; i < aListToUse.Length; ++i) {				
				if (GUI.Button(itemPos, aListToUse[i], aButtonStyle)) {
					aSelected = i;
                    aState= false;
					if( aCallback != null){
						aCallback(i);
					}
				}
				itemPos.y += aPos.height;				
            }
			
			if( fullHeight > aMaxHeight){
				GUI.EndScrollView();
			}

			if (!wasClicked && aState	 && Input.GetMouseButtonDown(0)) {
				Vector2 mousePos = GUIUtility.ScreenToGUIPoint(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
				if (!pos.Contains(mousePos) && !aPos.Contains(mousePos)){
					aState= false;
					_scrollPos = Vector2.zero;
				}
			}
        }

        return aSelected;
    }
}
