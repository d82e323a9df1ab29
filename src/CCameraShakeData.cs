/*
 * Asset grouping one CVibration setting per shake event, with a single float for the crumbling
 * loop shake.
 */
using UnityEngine;
using GartaLio;

public class CCameraShakeData : ScriptableObject
{
    public CVibration _playerHitShake;
    public CVibration _playerDieShake;
    public CVibration _itemMaxShake;
    public CVibration _suddenDeathShake;
    public float _crumblingLoopShake;
    public CVibration _glassBreakShake;
    public CVibration _itemExplosionShake;
}
