/*
 * Fills one end-of-match card for a player with a label, portrait, tinted graphics and kill, fall
 * and suicide counts from the match stats. SetPlace sets the placement text and its color
 * separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class CVictoryCard : CGUIObject {
    [SerializeField]
    private MaskableGraphic[] _colorables = null;

    [SerializeField]
    private Image _portrait = null;

    [SerializeField]
    private Text _place = null;

    [SerializeField]
    private Text _playerNumber = null;

    [SerializeField]
    private Text _kills = null, _falls = null, _suicides = null;


    private Color _color;

    public void SetPlayer( CPlayer aPlayer ) {
        _playerNumber.text = CGameStrings.Inst.GetGeneral( "PLAYER_SHORT" ) + aPlayer.GetNumber();
        _portrait.sprite = aPlayer.GetCharacter().portrait;
        _color = aPlayer.GetColor();
        for( int i = 0;i < _colorables.Length;++i ) {
            _colorables[ i ].color = _color;
        }
        // Player numbers start at 1 and the stat arrays at 0, so player 2 reads entry 1.
        int index = aPlayer.GetNumber() - 1;
        _kills.text = CMatchDataCollection.Inst.matchKills[ index ].ToString();
        _falls.text = CMatchDataCollection.Inst.matchFalls[ index ].ToString();
        _suicides.text = CMatchDataCollection.Inst.matchSuicides[ index ].ToString();
    }

    public void SetPlace( int aPlace, Color aColor ) {
        // Place 1 becomes "#1"; its color comes from the caller rather than from the player.
        _place.text = "#" + aPlace;
        _place.color = aColor;
    }
}
