/*
 * Fades the sprite material's alpha from _iAlpha to zero over _lifetime seconds, then destroys the
 * object.
 */
using UnityEngine;

public class CTrailFader : MonoBehaviour {

    [SerializeField]
    private float _lifetime = 1f, _iAlpha = 0.50f;
    protected float _alpha;
    private float _timeState;
    protected SpriteRenderer _sRenderer;

    private Color _color;

    private float t;
    protected virtual void Start()
    {
        _sRenderer = this.GetComponent<SpriteRenderer>();
        _color = _sRenderer.material.color;
        _alpha = _iAlpha;
    }

    protected virtual void Update()
    {
        t = _timeState / _lifetime;
        // Squaring the progress makes the fade slow at first. With the defaults, halfway through
        // gives t = 0.25 and an alpha of 0.375.
        t = t * t;
        _alpha = Mathf.Lerp(_iAlpha, 0f, t);

        _color.a = _alpha;
        _sRenderer.material.color = _color;

        if (_timeState > _lifetime) {
            Destroy(this.gameObject);
        }
        _timeState += Time.deltaTime;
    }
}
