/*
 * Cycles an animated sprite through a list of local positions and facings. It advances every
 * _delayTime seconds and fires the animator's Next trigger on each step. A particle effect is
 * moved to the sprite's current spot once per step, just before the sprite leaves it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPresenter : MonoBehaviour {

    public float _delayTime;
    float _timer;
    bool _particleMoved;

    int _animationNumber;

    public List<bool> _sides;
    public List<Vector3> _positions;

    public Transform _transform;
    public Animator _animator;

    public SpriteRenderer _sprite;

    public ParticleSystem _particle;
    public Transform _particleTf;

    void OnEnable()
    {
        // Each time the object is enabled, the cycle restarts at the first position.
        _timer = 0f;
        _particleMoved = false;

        _animationNumber = 0;
        ChangeAnimation();
    }

    void Update () {
        // The particle moves to the current spot 0.05s before the next jump, once per jump.
        if (!_particleMoved && _timer > _delayTime - 0.05f) {
            _particleMoved = true;
            MoveParticle();
        }

        if (_timer > _delayTime){
            ChangeAnimation();
            _timer = 0;
            _particleMoved = false;
        }else{
            // Unscaled time keeps the cycle running while Time.timeScale is zero.
            _timer += Time.unscaledDeltaTime;
        }
	}

    void MoveParticle()
    {
        _particle.Stop();

        _particleTf.position = _transform.position;

        _particle.Play();
    }

    void ChangeAnimation()
    {
        // _sides needs at least as many entries as _positions.
        _transform.localPosition = _positions[_animationNumber];
        _sprite.flipX = _sides[_animationNumber];
        
        _animator.SetTrigger("Next");

        // The index wraps to 0 after the last position.
        if(_animationNumber < _positions.Count - 1) {
            _animationNumber++;
        }else{
            _animationNumber = 0;
        }
    }
}
