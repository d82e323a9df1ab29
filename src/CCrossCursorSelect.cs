/*
 * Draws a crosshair through the cursor's screen point with immediate-mode GUI, in the base class
 * color. It has one full-height vertical bar and two horizontal bars reaching the screen edges.
 */
using UnityEngine;

public class CCrossCursorSelect : CCursorSelect
{
	[SerializeField]
	private int _width;

	[SerializeField]
	private Vector2 _offset;

	private Rect _rect1;

	private Rect _rect2;

	private Rect _rect3;

	public override void Awake()
	{
		base.Awake();
		this._rect1 = default(Rect);
		this._rect2 = default(Rect);
	}

	private void OnGUI()
	{
		Vector2 screenPoint = this.GetPos();
		// _offset picks a point of the cursor rect as a fraction of its size, with (0.5, 0.5)
		// giving no shift. The shift is in canvas units, so the canvas scale factor turns it into
		// pixels.
		screenPoint = (Vector2)this._camera.WorldToScreenPoint(screenPoint) + (Vector2.Scale(this._transform.rect.size, this._offset) - this._transform.rect.size * 0.5f) * CInputModule.Inst.canvas.scaleFactor;
		float barWidth = (float)this._width * CInputModule.Inst.canvas.scaleFactor;
		float halfBarWidth = barWidth * 0.5f;
		screenPoint.x = Mathf.Round(screenPoint.x);
		screenPoint.y = Mathf.Round(screenPoint.y);
		barWidth = Mathf.Round(barWidth);
		halfBarWidth = Mathf.Round(halfBarWidth);
		this._rect1.x = screenPoint.x - halfBarWidth;
		this._rect1.y = 0f;
		this._rect1.width = barWidth;
		this._rect1.height = (float)Screen.height;
		this._rect2.x = 0f;
		// GUI rects measure y from the top and screen points from the bottom, hence the flip.
		this._rect2.y = (float)Screen.height - screenPoint.y - halfBarWidth;
		// The horizontal bars stop at the vertical bar's edges so the crossing is drawn once.
		this._rect2.width = screenPoint.x - halfBarWidth;
		this._rect2.height = barWidth;
		this._rect3.x = screenPoint.x + halfBarWidth;
		this._rect3.y = (float)Screen.height - screenPoint.y - halfBarWidth;
		this._rect3.width = (float)Screen.width;
		this._rect3.height = barWidth;
		CGUI.DrawRect(this._rect1, this._color);
		CGUI.DrawRect(this._rect2, this._color);
		CGUI.DrawRect(this._rect3, this._color);
	}
}
