/*
 * Drives a score display in which a text label and a fixed set of graphics share one color with
 * every portrait spawned under a container. SetColor stores the color, so portraits created later
 * by AddPortrait start tinted to match. ClearPortraits destroys the spawned portrait objects and
 * empties the list for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CScoreBase : CMenu {
    [SerializeField]
    private MaskableGraphic[] _graphics = null;

    [SerializeField]
    private Text _baseText = null;

    [SerializeField]
    private Transform _portraitTransform = null;

    [SerializeField]
    private GameObject _portraitPref = null;


    /// <summary>
    /// Created on demand by AddPortrait or ClearPortraits and null until then, so SetColor checks
    /// it before iterating.
    /// </summary>
    private List<GameObject> _portraits = null;

    private Color _color;

    public void SetColor( Color aColor ) {
        for( int i = 0;i < _graphics.Length;++i ) {
            _graphics[ i ].color = aColor;
        }
        if( _portraits != null ) {
            for( int i = 0;i < _portraits.Count;++i ) {
                _portraits[ i ].GetComponent<CPortrait>().SetColor( aColor );
            }
        }
        _color = aColor;
    }
    public void SetText( string aText ) {
        _baseText.text = aText;
    }
    public void AddPortrait( Sprite aSprite ) {
        if( _portraits == null ) {
            _portraits = new List<GameObject>();
        }
        GameObject portraitObject = Instantiate( _portraitPref );
        CPortrait portrait = portraitObject.GetComponent<CPortrait>();
        portrait.SetPortrait( aSprite );
        // Takes the color from the most recent SetColor call.
        portrait.SetColor( _color );
        Transform portraitTransform = portraitObject.transform;
        // SetParent keeps the world transform by default, which can change localScale, so the
        // scale is reset to one afterwards.
        portraitTransform.SetParent( _portraitTransform );
        portraitTransform.localScale = Vector3.one;
        _portraits.Add( portraitObject );
    }
    public void ClearPortraits() {
        if( _portraits == null ) {
            _portraits = new List<GameObject>();
        } else {
            for( int i = 0;i < _portraits.Count;++i ) {
                Destroy( _portraits[ i ] );
            }
            _portraits.Clear();
        }
    }
}
