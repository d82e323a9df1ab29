/*
 * Plays a sudden death animation off the match's displayed time. When CGameManager's display time
 * drops below _timeToStart it fires Animate once, and below _timeToTurnOfParticles it deactivates
 * the listed objects each frame. ReturnToNormalState reverses both, except that its first call
 * after Start does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSuddenDeathAnimator : MonoBehaviour
{
    public float _timeToStart;

    public Animator _animator;

    private bool _animated;

    private bool _firstRestart;

    public float _timeToTurnOfParticles;
    public List<GameObject> _particles;

    private static CSuddenDeathAnimator _inst;
    public static CSuddenDeathAnimator Inst
    {
        get { return _inst; }
    }

    void Awake()
    {
        // A later instance destroys its own GameObject so the first keeps Inst.
        if (_inst != null && _inst != this)
        {
            Destroy(this.gameObject);

            return;
        }

        _inst = this;
    }

    void Start()
    {
        _animated = false;
        _firstRestart = true;
    }

	// Update is called once per frame
	void Update ()
    {
        if (CGameManager.Inst.DisplayTime() < _timeToStart && !_animated)
        {
            _animator.SetTrigger("Animate");
            _animated = true;
        }

        if (CGameManager.Inst.DisplayTime() < _timeToTurnOfParticles && _particles.Count != 0)
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                _particles[i].SetActive(false);
            }
        }
	}

    public void ReturnToNormalState()
    {
        if (_firstRestart)
        {
            _firstRestart = false;

            return;
        }

        _animator.SetTrigger("Return");

        // Clearing _animated lets Animate fire again the next time the display time drops below
        // _timeToStart.
        _animated = false;

        if (_particles.Count != 0)
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                _particles[i].SetActive(true);
            }
        }
    }
}
