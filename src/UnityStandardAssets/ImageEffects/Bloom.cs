/*
 * Declares HDR bloom modes Auto, On and Off, and screen blend modes Screen and Add.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public enum HDRBloomMode
	{
		Auto,
		On,
		Off,
	}

	public enum BloomScreenBlendMode
	{
		Screen = 0,
		Add = 1,
	}
}
