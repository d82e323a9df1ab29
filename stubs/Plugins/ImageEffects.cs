// Stand-in for the Standard Assets image effect VignetteAndChromaticAberration (absent): plain state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f;
		public float chromaticAberration = 0.2f;
	}
}
