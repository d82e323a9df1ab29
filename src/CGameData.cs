using System.Collections.Generic;
using GartaLio;
using UnityEngine;

/// <summary>
/// Field defaults here only seed newly created assets; values saved in an asset override them.
/// </summary>
public class CGameData : ScriptableObject
{
    public string version;
    /// <summary>
    /// The colors asigned to all the players
    /// </summary>
    public List<Color> playerColors;
    /// <summary>
    /// The team asigned to the players by default
    /// </summary>
    public List<Color> teamColors;
    /// <summary>
    /// The layermask for the players
    /// </summary>
    public LayerMask playersLayer;

    /// <summary>
    /// The colors readily available
    /// </summary>
    public Color[] availableColors;

    public List<CExtraRuleDescription> rules;

    public CExtraRules defaultExtraRules;

    [Header("Exclusive rules")]
    public CExclusiveRules exclusiveRules;

    [Header("Misc")]
    public float glassBreakThreshold = 15.0f;
    public Color defaultBorderColor = Color.black;

    /// <summary>
    /// Holds three entries by default, like replayProcessFrameSkipping; replayQuality holds one.
    /// </summary>
    public int[] replayFramerate = new int[] {24, 24, 48};

    //Replay
    public float recordTimeAfterEvent = 1;
    public float replayTime = 3;
    public int[] replayQuality = new int[] {15};
    public int[] replayProcessFrameSkipping = new int[] {5,3,1};

    [Header("Fight")]
    public float saveAttackerTime = 4.0f;
    public float knockbackDeviation = 0.15f;

    [Header("Respawn")]
    public float respawnTime = 2.0f;
    /// <summary>
    /// A period of time between death the player enters the level colliding so he cannot be hit
    /// </summary>
    public float preRespawnTime = 1.0f;
    public float respawnPointCooldown = 3.0f;

    [Header("Graffiti")]
    public float graffitiRespawnTime = 4.0f;
    public int graffitiSampleAmount = 100;

    [Header("Extra rules")]
    public float itemTimeLimit = 3;

    /// <summary>
    /// The prefab to spawn when the enemies respawn
    /// </summary>
    public GameObject enemyRespawnPortal;

    [Header("Arcade")]
    public float spawnDistanceTop = 1f;
    public float spawnDistanceBottom = 2f;
    public float enemyRespawnTime = 0.3f;
    [SerializeField]
    public int randomUnlockFreq = 5;

    [Header("Sprites")]
    public Sprite defaultKeyboardSprite;
    [SerializeField]
    private KeySprite[] _keySprites;
    public Dictionary<KeyCode, Sprite> keySprites;

    /// <summary>
    /// keySprites stays null until this runs, so call it before any lookup. If _keySprites lists a
    /// key twice, the later sprite wins.
    /// </summary>
    public void Init()
    {
        keySprites = new Dictionary<KeyCode, Sprite>();
        for (int i = 0; i < _keySprites.Length; i++)
        {
            KeySprite ks = _keySprites[i];
            keySprites[ks.key] = ks.sprite;
        }
    }

    [System.Serializable]
    public class KeySprite
    {
        public KeyCode key;
        public Sprite sprite;
    }
}
