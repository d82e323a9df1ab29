/*
 * Feeds a fog color and a 0–1 distance into this object's sprite material; the setters only store
 * values, so UpdateShader must be called to apply them.
 */
using UnityEngine;

public class CFogEffect : MonoBehaviour {
	public const string PARAM_DISTANCE = "_Distance";
	public const string PARAM_FOG_COLOR = "_FogColor";

	[ Range(0.0f, 1.0f) ]
	[ SerializeField ] float _distance;
	protected SpriteRenderer _spriteRenderer;
	[ SerializeField ] Color _fogColor = Color.gray;
	
	public virtual void Awake() {
		_spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public virtual void Start() {
		// Only the color is applied at start; the distance waits for UpdateShader.
		_spriteRenderer.material.SetColor(PARAM_FOG_COLOR, _fogColor);
	}

	public virtual void UpdateShader() {
		_spriteRenderer.material.SetColor(PARAM_FOG_COLOR, _fogColor);
		_spriteRenderer.material.SetFloat(PARAM_DISTANCE, _distance);
	}

	public void SetDistance(float aDistance) {
		_distance = aDistance;
	}

	public void SetFogColor(Color aColor) {
		_fogColor = aColor;
	}
}
