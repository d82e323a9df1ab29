using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Outline that follows an animated character: each frame it shows the sprite of its sheet with the
/// frame number of the sprite the reference (the parent's renderer or image) shows now.
/// </summary>
public class CReskinWithReference : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer _referenceRenderer;
	[SerializeField]
	private Image _referenceImage;

	private Sprite[] _sheet;
	private SpriteRenderer _renderer;
	private Image _image;

	private void Awake()
	{
		_renderer = GetComponent<SpriteRenderer>();
		_image = GetComponent<Image>();
		Transform lParent = transform.parent;
		if (_referenceRenderer == null && _referenceImage == null && lParent != null)
		{
			_referenceRenderer = lParent.GetComponent<SpriteRenderer>();
			_referenceImage = lParent.GetComponent<Image>();
		}
	}

	public void SetSpriteSheet(Sprite[] aSheet)
	{
		_sheet = aSheet;
	}

	private void LateUpdate()
	{
		Sprite lReference = _referenceRenderer != null ? _referenceRenderer.sprite : (_referenceImage != null ? _referenceImage.sprite : null);
		if (lReference == null || _sheet == null || _sheet.Length == 0)
			return;

		Sprite lOutline = _sheet[Mathf.Clamp(FrameNumber(lReference.name), 0, _sheet.Length - 1)];
		if (_renderer != null)
			_renderer.sprite = lOutline;
		if (_image != null)
			_image.sprite = lOutline;
	}

	/// <summary>
	/// The number a sprite name ends with ("run_12" is 12); 0 when there is none.
	/// </summary>
	private static int FrameNumber(string aName)
	{
		int lStart = aName.Length;
		while (lStart > 0 && char.IsDigit(aName[lStart - 1]))
			lStart--;
		int lFrame;
		return int.TryParse(aName.Substring(lStart), out lFrame) ? lFrame : 0;
	}
}
