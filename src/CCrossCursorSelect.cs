using UnityEngine;

/// <summary>
/// Draws crosshair lines with IMGUI: one full-height vertical bar, plus horizontal bars left and
/// right of it that leave the crossing open.
/// </summary>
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
		Vector2 vector = this.GetPos();
		// _offset is a fraction of the rect size measured from its lower-left corner, so (0.5,
		// 0.5) is the centre. scaleFactor turns canvas units into pixels.
		vector = (Vector2)this._camera.WorldToScreenPoint(vector) + (Vector2.Scale(this._transform.rect.size, this._offset) - this._transform.rect.size * 0.5f) * CInputModule.Inst.canvas.scaleFactor;
		float num = (float)this._width * CInputModule.Inst.canvas.scaleFactor;
		float num2 = num * 0.5f;
		// Rounding keeps bar edges on whole pixels.
		vector.x = Mathf.Round(vector.x);
		vector.y = Mathf.Round(vector.y);
		num = Mathf.Round(num);
		num2 = Mathf.Round(num2);
		this._rect1.x = vector.x - num2;
		this._rect1.y = 0f;
		this._rect1.width = num;
		this._rect1.height = (float)Screen.height;
		this._rect2.x = 0f;
		// GUI rects count y from the top and screen points from the bottom, hence the flip.
		this._rect2.y = (float)Screen.height - vector.y - num2;
		this._rect2.width = vector.x - num2;
		this._rect2.height = num;
		this._rect3.x = vector.x + num2;
		this._rect3.y = (float)Screen.height - vector.y - num2;
		this._rect3.width = (float)Screen.width;
		this._rect3.height = num;
		CGUI.DrawRect(this._rect1, this._color);
		CGUI.DrawRect(this._rect2, this._color);
		CGUI.DrawRect(this._rect3, this._color);
	}
}
