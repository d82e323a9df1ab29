/*
 * Per-stage tuning asset: player cap, crumbling and sudden death timing, camera sinking, round
 * waits, item spin, speed threshold and gravity, countdown clips, special items and the arcade
 * wave pause.
 */
using UnityEngine;

public class CStageValues : ScriptableObject
{
    //General
    public int _maxPlayers = 4;
    
    //Crumbling
    public float _suddenDeathTime = 5;
    public float _crumblingSpeed = 5;
    
    //Camera
    public float _cameraSinking = 0.33f;

    //Gameplay
    public float _waitTimeBeforeRound = 2;
    public float _waitTimeAfterGo = 2;
    public float _waitTimeAfterRoundEnd = 1;

    public float _itemIdleAngularSpeed = 30.0f;

    //Sudden Death
    public float _suddenDeathMusicPitch = 1.2f;
    public float _pitchTransitionTime = 0.3f;

    //Items
    public float _itemSpeedThreshold = 20.0f;
    /// <summary>
    /// No initializer, so gravity is 0 unless set on the asset.
    /// </summary>
    public float _gravity;

    public AudioClip[] _audioCountdown;

    public GameObject[] specialItems;

    [Header("Arcade")]
    public float _intersticialWaveTime = 2.0f;
}
