using UnityEngine;

/// <summary>
/// Draws a frame around the cursor: side bars, four corner hooks of _hookLength, and horizontal
/// lines from the side bars out to the screen edges at the centre height.
/// </summary>
public class CCustomCrossSelect : CCursorSelect
{
	[SerializeField]
	private int _width = 10;

	[SerializeField]
	private int _hookLength = 25;

	[SerializeField]
	private int _drawDepth = -1000;

	private Vector2 _originSize;

	private Rect _rect1;

	private Rect _rect2;

	private Rect _rect3;

	private Rect _rect4;

	private Rect _rect5;

	private Rect _rect6;

	private Rect _rect7;

	private Rect _rect8;

	public override void Awake()
	{
		base.Awake();
		this._rect1 = default(Rect);
		this._rect2 = default(Rect);
		this._rect3 = default(Rect);
		this._rect4 = default(Rect);
		this._rect5 = default(Rect);
		this._rect6 = default(Rect);
		this._rect7 = default(Rect);
		this._rect8 = default(Rect);
	}

	protected override void SetState(CCursorSelect.State aState)
	{
		base.SetState(aState);
		if (aState == CCursorSelect.State.SELECTING)
		{
			// Runs after base.SetState, so this is the size at the start of the move that OnGUI
			// interpolates from.
			this._originSize = this._transform.sizeDelta;
		}
	}

	private void OnGUI()
	{
		Vector2 vector = this.GetPos();
		vector = this._camera.WorldToScreenPoint(vector);
		Vector2 vector2 = Vector2.Lerp(this._originSize, this._transform.sizeDelta, this._normalizedTime);
		float num = (float)this._width * CInputModule.Inst.canvas.scaleFactor;
		float num2 = (float)this._hookLength * CInputModule.Inst.canvas.scaleFactor;
		float num3 = num * 0.5f;
		// Half width and full height in pixels. For example, size (200, 80) at scaleFactor 1.5
		// gives 150 and 120, and half the height is 60.
		float num4 = vector2.x * 0.5f * CInputModule.Inst.canvas.scaleFactor;
		float num5 = vector2.y * CInputModule.Inst.canvas.scaleFactor;
		float num6 = num5 * 0.5f;
		vector.x = Mathf.Round(vector.x);
		vector.y = Mathf.Round(vector.y);
		num = Mathf.Round(num);
		num3 = Mathf.Round(num3);
		num4 = Mathf.Round(num4);
		this._rect1.x = 0f;
		// GUI y counts from the top, so the screen point's y is flipped.
		this._rect1.y = (float)Screen.height - vector.y - num3;
		// The horizontal line ends where the left side bar begins, one bar width outside the
		// frame.
		this._rect1.width = vector.x - num4 - num;
		this._rect1.height = num;
		this._rect2.x = vector.x + num4 + num;
		this._rect2.y = (float)Screen.height - vector.y - num3;
		this._rect2.width = (float)Screen.width - (vector.x + num4 + num);
		this._rect2.height = num;
		this._rect3.x = vector.x - num4 - num;
		this._rect3.y = (float)Screen.height - vector.y - num6 - num;
		this._rect3.width = num;
		// The side bars extend one width above and below, so they close the corners with the top
		// and bottom hooks.
		this._rect3.height = num5 + num * 2f;
		this._rect4.x = vector.x + num4;
		this._rect4.y = (float)Screen.height - vector.y - num6 - num;
		this._rect4.width = num;
		this._rect4.height = num5 + num * 2f;
		this._rect5.x = vector.x - num4;
		this._rect5.y = (float)Screen.height - vector.y - num6 - num;
		this._rect5.width = num2;
		this._rect5.height = num;
		this._rect6.x = vector.x - num4;
		this._rect6.y = (float)Screen.height - vector.y + num6;
		this._rect6.width = num2;
		this._rect6.height = num;
		this._rect7.x = vector.x + num4 - num2;
		this._rect7.y = (float)Screen.height - vector.y - num6 - num;
		this._rect7.width = num2;
		this._rect7.height = num;
		this._rect8.x = vector.x + num4 - num2;
		this._rect8.y = (float)Screen.height - vector.y + num6;
		this._rect8.width = num2;
		this._rect8.height = num;
		// A lower GUI.depth draws in front of IMGUI from scripts with higher depth values.
		GUI.depth = this._drawDepth;
		CGUI.DrawRect(this._rect1, this._color);
		CGUI.DrawRect(this._rect2, this._color);
		CGUI.DrawRect(this._rect3, this._color);
		CGUI.DrawRect(this._rect4, this._color);
		CGUI.DrawRect(this._rect5, this._color);
		CGUI.DrawRect(this._rect6, this._color);
		CGUI.DrawRect(this._rect7, this._color);
		CGUI.DrawRect(this._rect8, this._color);
	}
}
