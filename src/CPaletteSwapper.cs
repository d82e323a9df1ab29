using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recolours a character by palette: the colour at each place of the original palette becomes the
/// colour at the same place of the chosen palette. The swap table goes to the material of the
/// sprite renderer or image on this object; switched off, the material shows the original colours.
/// </summary>
public class CPaletteSwapper : MonoBehaviour
{
	private const string SWAP_TEX = "_SwapTex";
	private const string SWAP_ACTIVE = "_SwapActive";

	private Texture2D _original;
	private Texture2D _palette;
	private Texture2D _swapTexture;
	private bool _active;

	public void SetSwapActive(bool aActive)
	{
		_active = aActive;
		Material lMaterial = GetMaterial();
		if (lMaterial != null)
			lMaterial.SetFloat(SWAP_ACTIVE, aActive ? 1 : 0);
	}

	public void SetPalettes(Texture2D aOriginal, Texture2D aPalette)
	{
		_original = aOriginal;
		_palette = aPalette;
	}

	/// <summary>
	/// Builds the swap table from the two palettes (one texel per palette entry) and hands it to the
	/// material.
	/// </summary>
	public void ApplyPalette()
	{
		if (_original == null || _palette == null)
			return;

		int lEntries = Mathf.Min(_original.width * _original.height, _palette.width * _palette.height);
		_swapTexture = new Texture2D(lEntries, 1);
		for (int i = 0; i < lEntries; i++)
		{
			_swapTexture.SetPixel(i, 0, _palette.GetPixel(i % _palette.width, i / _palette.width));
		}
		_swapTexture.Apply();

		Material lMaterial = GetMaterial();
		if (lMaterial != null)
		{
			lMaterial.SetTexture(SWAP_TEX, _swapTexture);
			lMaterial.SetFloat(SWAP_ACTIVE, _active ? 1 : 0);
		}
	}

	private Material GetMaterial()
	{
		SpriteRenderer lRenderer = GetComponent<SpriteRenderer>();
		if (lRenderer != null)
			return lRenderer.material;
		Image lImage = GetComponent<Image>();
		if (lImage != null)
		{
			if (lImage.material == null)
				lImage.material = new Material(Shader.Find("Sprites/Default"));
			return lImage.material;
		}
		return null;
	}
}
