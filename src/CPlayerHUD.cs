/*
 * On-screen panel for one player that tints its parts in the player's colour, shows damage as a
 * colour between two colours, and switches to a noise and offline look while the player is dead.
 * SetPlayer must set the player index before APIInit, which looks up the player, registers the
 * damage and death callbacks and initialises the child shakers. Each APIUpdate polls the player
 * for damage and death. The callbacks shake every child shaker with the hit or death vibration.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPlayerHUD : CGUIObject{
    enum State
    {
        ALIVE,
        DEAD
    }

    [ReadOnly]
    [SerializeField] int _playerNum;
    [SerializeField] GameObject _content;
    [SerializeField] CText _playerNumber;
    [SerializeField] GameObject _noiseLayer;
    [SerializeField] CImage _damagePanel;
    [SerializeField] CText _offlinePanel;
    [SerializeField] MaskableGraphic[] _colorables;
    [SerializeField] Image _portrait;

    [Header("Shake")]
    [SerializeField] GartaLio.CVibration _hitShake;
    [SerializeField] GartaLio.CVibration _dieShake;
    
    CPlayer _player;
    CShaker2D[] _shakers;
    
    /// <summary>
    /// Starts as ALIVE, the enum's default value, without running SetState; Awake has already
    /// hidden the noise layer and offline panel to match.
    /// </summary>
    State _state;

    Color _lowDamageColor = Color.green;
    Color _highDamageColor = Color.red;
    


    public override void Awake()
    {
        base.Awake();
        _noiseLayer.SetActive(false);
        // Shakers are collected once, so children added later are neither updated nor shaken.
        _shakers = GetComponentsInChildren<CShaker2D>();
        _offlinePanel.Hide();
    }

    public override void APIInit()
    {
        base.APIInit();
        // Uses the index given by SetPlayer; if APIInit runs first it uses whatever index was
        // serialized.
        _player = CGameManager.Inst.GetPlayer(_playerNum);
        SetColor(_player.GetColor());
        CGameManager.Inst.RegisterDamageEvent(_playerNum, OnDamage);
        CGameManager.Inst.RegisterDeathEvent(_playerNum, OnDeath);

        for (int i = 0; i < _shakers.Length; i++)
        {
            _shakers[i].APIInit();

        }
        
        _portrait.sprite = _player.GetCharacter().portrait;
    }
    
    public void SetPlayer(int aPlayer, Color aLowColor, Color aHighColor)
    {
        _playerNum = aPlayer;
        Debug.Log("Player: " + (_playerNum + 1));
        _lowDamageColor = aLowColor;
        _highDamageColor = aHighColor;
        // The shown number is one-based: player index 0 is displayed as 1.
        _playerNumber.SetText((_playerNum + 1).ToString());
    }

    void SetState(State aState)
    {
        _state = aState;
        if (_state == State.ALIVE)
        {
            _noiseLayer.SetActive(false);
            _damagePanel.gameObject.SetActive(true);
            _offlinePanel.Hide();
        }
        else if (_state == State.DEAD)
        {
            _noiseLayer.SetActive(true);
            _damagePanel.gameObject.SetActive(false);
            _offlinePanel.Show();
        }
    }

    public override void APIUpdate()
    {
        base.APIUpdate();

        if (_state == State.ALIVE)
        {
            float damage = _player.GetDamage();
            // Damage serves as the lerp factor, which Color.Lerp clamps to 0..1; 0 gives the low
            // colour and 1 the high one.
            _damagePanel.SetColor(Color.Lerp(_lowDamageColor, _highDamageColor, damage));

            if (_player.IsDead())
            {
                SetState(State.DEAD);
                // Returning on a state change skips the shaker update for that frame.
                return;
            }
        }
        else if (_state == State.DEAD)
        {
            if (!_player.IsDead())
            {
                SetState(State.ALIVE);
                return;
            }
        }
        
        for (int i = 0; i < _shakers.Length; i++)
        {
            _shakers[i].APIUpdate();
        }
    }

    void OnDamage(float aIntensity)
    {
        for (int i = 0; i < _shakers.Length; i++)
        {
            CShaker2D shake = _shakers[i];
            // Hit shakes stop while the game is paused; death shakes below keep running during
            // pause.
            shake.workOnPause = false;
            shake.Shake(_hitShake);
        }
    }

    void OnDeath()
    {
        for (int i = 0; i < _shakers.Length; i++)
        {
            CShaker2D shake = _shakers[i];
            shake.workOnPause = true;
            shake.Shake(_dieShake);
        }
    }

    void FixedUpdate()
    {
        // Resets local scale on every fixed step, undoing any scale change made elsewhere.
        _transform.localScale = Vector3.one;
    }

    void SetColor(Color aColor)
    {
        foreach (var item in _colorables)
        {
            item.color = aColor;
        }

        _playerNumber.SetColor(aColor);
    }

    public override void Show()
    {
        // Show and Hide toggle only the content object, so this object stays active and
        // FixedUpdate keeps running while the panel is hidden.
        _content.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        _content.gameObject.SetActive(false);
    }
}
