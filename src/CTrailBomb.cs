/*
 * A fading trail piece that flashes as it appears. While it is still opaque enough, it melee-hits
 * the first other living player it touches, on behalf of its owner, and then destroys itself.
 */
using UnityEngine;

public class CTrailBomb : CTrailFader {

    [SerializeField]
    private float _flashDecay = 0.05f;
    [SerializeField]
    private float _alphaThreshold = 0.30f;
    
    private CPlayer _player;
    private float _flashTimer;
    private float _flashingAmount;
    private Material _spriteMat;

    protected override void Start()
    {
        base.Start();
        _spriteMat = _sRenderer.material;
    }

    protected override void Update()
    {
        // Lerp clamps the ratio to 0..1. With a decay of 0.05, the flash stays full until 0.05 s
        // and is half at 0.1 s. On the first frame the timer is 0, the division gives infinity,
        // and this clamps to full.
        _flashingAmount = Mathf.Lerp(0f, 1f, _flashDecay / _flashTimer); 
        
        _spriteMat.SetFloat("_FlashAmount", _flashingAmount);

        _flashTimer += Time.deltaTime;

        base.Update();
    }
    

    void OnTriggerEnter2D(Collider2D aCol){
        CPlayer player = aCol.GetComponent<CPlayer>();
        // Once alpha fades to _alphaThreshold or below, it no longer hits anyone. A teammate is
        // hit only when FriendlyFire is on.
        if(player != null && !player.IsDead() && player != _player && _alpha > _alphaThreshold){
            if(CGameManager.Inst.extraRules.rules.Get(CExtraRules.Rules.FriendlyFire) || player.GetTeam() != _player.GetTeam()){
                player.MeleeHit(_player);
                Destroy(this.gameObject);
                return;
            }
        }
    }

    public void SetPlayer(CPlayer aPlayer){
        _player = aPlayer;
    }

    public CPlayer GetPlayer(){
        return _player;
    }
}
