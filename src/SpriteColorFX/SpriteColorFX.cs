/*
 * Declares option sets for sprite effects: dissolve texture presets, dissolve shader variants,
 * colour ramp palettes, and lit or unlit mode.
 */
using UnityEngine;

namespace SpriteColorFX
{
    public enum DissolveTextureType
    {
        Burn,
        Explosion,
        Grow,
        Horizontal,
        Organic,
        Pixel,
        Plasma,
        Sphere,
        Vertical,
        Radial,
        Radial5,
        RaysCenter,
        RaysCorner,
        Spiral,
        SpiralFast1,
        SpiralFast2,
        SpiralFract,
        Squares,
        Waves,
        WavesVertical,
        /// <summary>
        /// The presets take values 0 to 19 in order; Custom is fixed at 99, so new presets added
        /// before it do not shift its value.
        /// </summary>
        Custom = 99
    }

    public enum DissolveShaderType
    {
        /// <summary>
        /// Normal is 0, so BorderColor and BorderTexture are 1 and 2.
        /// </summary>
        Normal = 0,
        BorderColor,
        BorderTexture

    }

    public enum SpriteColorRampPalettes
    {
        Fire1,
        Fire2,
        Water1,
        Gem1,
        Air1,
        Crystal1,
        Wood1,
        Wood2,
        Stone1,
        Stone2,
        Metal1,
        Metal2
    }

    public enum LightMode
    {
        UnLit,
        BumpLit
    }
}
