/*
 * Draws a crosshair around the selected target with immediate-mode GUI. It has horizontal arms
 * from each screen edge to the frame, a vertical bar on each side, and four short hooks along the
 * top and bottom at the corners. Its size follows the base transition. SetState records the size
 * when a transition starts, and OnGUI blends that size with the current one by _normalizedTime,
 * which is 1 while idle.
 */
using UnityEngine;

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
			this._originSize = this._transform.sizeDelta;
		}
	}

	private void OnGUI()
	{
		Vector2 screenPoint = this.GetPos();
		screenPoint = this._camera.WorldToScreenPoint(screenPoint);
		// In IDLE the weight is 1, so the current sizeDelta is used as it is.
		Vector2 size = Vector2.Lerp(this._originSize, this._transform.sizeDelta, this._normalizedTime);
		float barWidth = (float)this._width * CInputModule.Inst.canvas.scaleFactor;
		float hookLength = (float)this._hookLength * CInputModule.Inst.canvas.scaleFactor;
		float halfBarWidth = barWidth * 0.5f;
		// Converts canvas units to pixels: a width of 120 at scale factor 1.5 gives a halfWidth of
		// 90.
		float halfWidth = size.x * 0.5f * CInputModule.Inst.canvas.scaleFactor;
		float height = size.y * CInputModule.Inst.canvas.scaleFactor;
		float halfHeight = height * 0.5f;
		screenPoint.x = Mathf.Round(screenPoint.x);
		screenPoint.y = Mathf.Round(screenPoint.y);
		barWidth = Mathf.Round(barWidth);
		halfBarWidth = Mathf.Round(halfBarWidth);
		halfWidth = Mathf.Round(halfWidth);
		this._rect1.x = 0f;
		// GUI y runs from the top, so the screen point's y is flipped against the screen height.
		this._rect1.y = (float)Screen.height - screenPoint.y - halfBarWidth;
		// The left arm ends at the outer edge of the left side bar, and the right arm starts at
		// the outer edge of the right one.
		this._rect1.width = screenPoint.x - halfWidth - barWidth;
		this._rect1.height = barWidth;
		this._rect2.x = screenPoint.x + halfWidth + barWidth;
		this._rect2.y = (float)Screen.height - screenPoint.y - halfBarWidth;
		this._rect2.width = (float)Screen.width - (screenPoint.x + halfWidth + barWidth);
		this._rect2.height = barWidth;
		this._rect3.x = screenPoint.x - halfWidth - barWidth;
		this._rect3.y = (float)Screen.height - screenPoint.y - halfHeight - barWidth;
		this._rect3.width = barWidth;
		// The side bars reach one bar width above and below the frame so they meet the hooks at
		// the corners.
		this._rect3.height = height + barWidth * 2f;
		this._rect4.x = screenPoint.x + halfWidth;
		this._rect4.y = (float)Screen.height - screenPoint.y - halfHeight - barWidth;
		this._rect4.width = barWidth;
		this._rect4.height = height + barWidth * 2f;
		// Hooks 5 and 7 lie just above the frame and hooks 6 and 8 just below it. Each runs inward
		// from a corner for hookLength pixels.
		this._rect5.x = screenPoint.x - halfWidth;
		this._rect5.y = (float)Screen.height - screenPoint.y - halfHeight - barWidth;
		this._rect5.width = hookLength;
		this._rect5.height = barWidth;
		this._rect6.x = screenPoint.x - halfWidth;
		this._rect6.y = (float)Screen.height - screenPoint.y + halfHeight;
		this._rect6.width = hookLength;
		this._rect6.height = barWidth;
		this._rect7.x = screenPoint.x + halfWidth - hookLength;
		this._rect7.y = (float)Screen.height - screenPoint.y - halfHeight - barWidth;
		this._rect7.width = hookLength;
		this._rect7.height = barWidth;
		this._rect8.x = screenPoint.x + halfWidth - hookLength;
		this._rect8.y = (float)Screen.height - screenPoint.y + halfHeight;
		this._rect8.width = hookLength;
		this._rect8.height = barWidth;
		// A lower GUI.depth draws on top of other OnGUI output, so the default of -1000 keeps
		// these bars above most of it.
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
