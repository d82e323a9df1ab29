using UnityEngine;

/// <summary>
/// Tints an effect: every particle system of the object and its children takes the colour, each
/// keeping its own alpha.
/// </summary>
public class CParticleTinter : MonoBehaviour
{
	public void TintParticle(Color aColor)
	{
		ParticleSystem[] lSystems = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < lSystems.Length; i++)
		{
			Color lColor = aColor;
			lColor.a = lSystems[i].startColor.a;
			lSystems[i].startColor = lColor;
		}
	}
}
