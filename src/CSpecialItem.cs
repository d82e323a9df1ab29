/*
 * A thrown item with its own trail particles and an aura. The trail assigned in the inspector
 * always replaces the one a caller passes, and the aura plays only while the item sits in the
 * background.
 */
using UnityEngine;

public class CSpecialItem : CThrownItem 
{

    [SerializeField]
    private ParticleSystem _parAura;
    [SerializeField]
    private ParticleSystem _overrideTrailParticles;

    public override void Awake()
    {
        // Assigned before base.Awake runs, so any use of _trailParticles there finds this item's
        // trail.
        _trailParticles = _overrideTrailParticles;

        base.Awake(); 
    }

    /// <summary>
    /// aTrail is not used. The item's own trail is activated, handed to the game manager for
    /// purging, and tinted with aColor when it has a CParticleTinter. Every ParticleSystem in it,
    /// including its root, is set to loop before it plays.
    /// </summary>
    public override void SetParticles(GameObject aTrail, GameObject aCrash, Color aColor)
    {
        _trailParticles = _overrideTrailParticles;

        _trailParticles.gameObject.SetActive(true);
        CGameManager.Inst.AddObjectToPurge(_trailParticles.gameObject);

        CParticleTinter tint = _trailParticles.GetComponent<CParticleTinter>();

        if (tint != null)
        {
            tint.TintParticle(aColor);
        }


        _trailParticlesTransform = _trailParticles.transform;
        _trailChilds = _trailParticles.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < _trailChilds.Length; i++)
        {
            _trailChilds[i].loop = true;
        }

        _trailParticles.Play();

        SetCrashParticles(aCrash, aColor);
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);

        // States other than these three leave the aura as it is, and a missing aura is skipped.
        if (aState == State.FLYING)
        {
            if (_parAura != null)
            {
                _parAura.Stop();
            }
        }
        else if (aState == State.IN_BACKGROUND)
        {
            if (_parAura != null)
            {
                _parAura.Play();
            }
        }
        else if (aState == State.GRABBED)
        {
            if (_parAura != null)
            {
                _parAura.Stop();
            }
        }
    }
}
