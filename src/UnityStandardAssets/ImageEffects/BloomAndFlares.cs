/*
 * Declares a basic or complex tweak mode and three lens flare styles numbered 0 to 2.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public enum TweakMode34
	{
		Basic = 0,
		Complex = 1,
	}

	public enum LensflareStyle34 
	{
		Ghosting    = 0,
		Anamorphic  = 1,
		Combined    = 2,
	}
}
