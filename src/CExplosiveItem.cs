/*
 * An item that jitters its mesh while alive and blows up when it dies inside the bounds. The blast
 * shakes the camera, plays pooled explosion particles, hits each player collider within a radius
 * and shatters glass walls in that radius. Awake captures the mesh position, APIUpdate swaps last
 * frame's random offset for a new one, and Kill decides whether Explode runs. GetDamage gives each
 * hit player a push away from the blast center.
 */
using UnityEngine;

public class CExplosiveItem : CSpecialItem 
{
    [SerializeField]
    private float _damage;
    [SerializeField]
    private float _explodingRadious = 4.0f;
    [SerializeField]
    private GameObject _explosionParticles;
    [SerializeField]
    private float _rumbleIntensity;
    private Vector3 _meshPos;

    /// <summary>
    /// Stores the random offset applied last frame, so it can be removed before a new one is added
    /// and offsets never pile up.
    /// </summary>
    private Vector3 _translation;

    public override void Awake()
    {
        base.Awake();
        _meshPos = _mesh.position;
    }

    public override void APIUpdate()
    {
        base.APIUpdate();

        // Removes last frame's jitter to recover the unshaken position. For example, a mesh at
        // (5,0,0) with offset (0.2,0,0) gives (4.8,0,0) before a new offset of at most
        // _rumbleIntensity is added.
        _meshPos = _mesh.position - _translation;
        _mesh.position = _meshPos + Random.insideUnitSphere * _rumbleIntensity;
        _translation = _mesh.position - _meshPos;
    }

    public override void Kill(bool aPlayfx = true, bool aShowCrashParticles = true)
    {
        // The caller's aPlayfx is ignored: effects and the explosion happen only when a live item
        // dies inside the bounds, so a spent item does not explode again.
        aPlayfx = !IsDead() && !IsOutOfBounds();

        base.Kill(aPlayfx, aShowCrashParticles);
            
        if (aPlayfx)
        {
            Explode();
        }
    }

    private void Explode()
    {
        CCamera.Inst.Shake(CGlobalValues.ItemExplosionShake);

        GameObject fx = CFX_SpawnSystem.GetNextObject(_explosionParticles, GetCenter());

        ParticleSystem par = fx.GetComponent<ParticleSystem>();

        par.Play();
        // The circle test uses the same center as the particles, filtered by _hitMask.
        Collider2D[] list = Physics2D.OverlapCircleAll(GetCenter(), _explodingRadious, _hitMask);

        int playersHit = 0;

        for (int i = 0; i < list.Length; i++)
        {
            Collider2D col = list[i];

            if (Collide(col))
            {
                playersHit++;
            }
        }

        // Only colliders carrying a CPlayer are counted, and glass walls never are, so three or
        // more player hits are needed for the achievement.
        if (playersHit >= 3)
        {
            CAchievements.Inst.UnlockAchievement((int)CGameConstants.Achievement.BIG_BANG, null);
        }

        ResetSpeed();

    }

    /// <summary>
    /// Pushes the player away from the item's center with length _damage. A player 3 right and 4 up
    /// of the center with _damage 10 gets (6,8,0). If the centers coincide, Unity's Normalize
    /// yields zero and so does the result.
    /// </summary>
    public override Vector3 GetDamage(CPlayer aPlayer)
    {
        Vector3 result = aPlayer.GetCenter() - GetCenter();
        result.Normalize();
        return result * _damage;
    }

    /// <summary>
    /// Hits a player with this item and reports true. A glass wall is shattered from the item's
    /// center but reports false, as does any other collider.
    /// </summary>
    private bool Collide(Collider2D aCol)
    {
        CPlayer player = aCol.GetComponent<CPlayer>();

        if (player != null)
        {
            player.Hit(this, true);
            return true;
        }
        else
        {
            CGlassWall wall = aCol.GetComponent<CGlassWall>();

            if (wall != null)
            {
                wall.Explode(GetCenter());
                return false;
            }
        }

        return false;
    }
}
