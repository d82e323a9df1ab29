/*
 * A graffiti trail piece whose fog colour can be tinted. It marks itself dead when a player
 * touches it after its first 0.3 s, or when a thrown item from anyone other than its owner touches
 * it.
 */
using UnityEngine;

public class CTrailGraffiti : CGameObject {

    public const string PARAM_FOG_COLOR = "_FogColor";

    Color _color;
    Material _spriteMat;
    CPlayer _player;

    float _lifeThreshold = 0.30f, _stateTimer;

    protected SpriteRenderer _renderer;

    public override void Awake(){
        base.Awake();
        _renderer = GetComponent<SpriteRenderer>();
        _spriteMat = _renderer.material;
    }

    public override void APIInit()
    {
        base.APIInit();

        // Resetting on init restarts the 0.3 s window each time the object is initialised.
        _stateTimer = 0;
    }

    public override void APIUpdate()
    {
        _stateTimer += Time.deltaTime;
    }


    public void ColorTint(Color aColor){
        // The tint goes on this renderer's own material instance, fetched in Awake, so other
        // pieces keep their colours.
        _spriteMat.SetColor(PARAM_FOG_COLOR, aColor);
    }

    void OnTriggerEnter2D(Collider2D aCol){
        CPlayer player = aCol.GetComponent<CPlayer>();
        CThrownItem thrownItem = aCol.GetComponent<CThrownItem>();
        // Player contact counts only after _lifeThreshold seconds. Item contact has no delay, and
        // it also kills the piece for items with no thrower while an owner is set.
        if(player != null && _stateTimer > _lifeThreshold){
            SetDead(true);
            return;
        }
        if(thrownItem != null && thrownItem.GetPlayer() != _player){
            SetDead(true);
            return;
        }
    }

    public void SetPlayer(CPlayer aPlayer){
        _player = aPlayer;
    }

    public CPlayer GetPlayer(){
        return _player;
    }

    public void SetSprite(Sprite aSprite){
        _renderer.sprite = aSprite;
    }

    public void Flip(bool aFlip){
        _renderer.flipX = aFlip;
    }
}
