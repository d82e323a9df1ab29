/*
 * Runs the player-join and character-select screen. An accept press from a new keyboard or
 * joystick takes a team colour from a pool and fills a name slot. The ready panel appears once
 * enough joined players are ready. Show rebuilds the unlocked character and palette lists that
 * slots query through GetNextCharacter, GetPalette and GetPaletteLength. A start press from a
 * ready player turns the joined slots into the player list and match data, then fires a forward
 * event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GartaLio.ObmeLio;

public class CCharacterSelect : CMenu {
	[SerializeField] private CJoystick.Axis[] _startButton = {CJoystick.Axis.START};
	[SerializeField] private KeyCode[]	_startKey = {KeyCode.Return};
	[SerializeField] private CGUIObject		_readyPanel;
	[SerializeField] private CCharacterName[]	_names;
	[SerializeField] private Color				_unselectedColor = Color.gray;
	[SerializeField] private UnityEngine.Events.UnityEvent	_onForward;
	[SerializeField] private UnityEngine.Events.UnityEvent	_arcadeForward;
	[SerializeField] private UnityEngine.UI.Text			_subtitle;
	[SerializeField] private string							_arcadeSubtitle;
	[SerializeField] private string							_versusSubtitle;
	[SerializeField] private AudioClip						_joinFX;
	[SerializeField] private AudioClip						_leaveFX;
	public List<int> characterList { get { return _characterList; } }
	public static CCharacterSelect Inst { get; private set; }
	private enum State {
		SELECTING,
		READY
	};
	/// <summary>
	/// Counts filled slots: raised on join, lowered in RemovePlayer, and used as the size of the
	/// player array built on start.
	/// </summary>
	private int						_numOfPlayers;
	/// <summary>
	/// Pool of unused team colours: a joiner takes the front entry and a leaver's colour goes back
	/// to the front, so the next joiner receives it.
	/// </summary>
	private List<Color>				_colors;
	private CButtonHoldMonitor		_buttonHold;
	private bool					_skip;
	/// <summary>
	/// Holds unlocked character ids in CharactersOrder order; _palettes is indexed by position in
	/// CGlobalValues.Characters and lists that character's unlocked palette numbers.
	/// </summary>
	private List<int>				_characterList;
	private List<List<int>>			_palettes;
	private State					_state;

	public override void Awake() {
		// A second instance destroys its own object and returns before base.Awake, so Inst stays
		// on the first one.
		if( CCharacterSelect.Inst != null && CCharacterSelect.Inst != this ) {
			Destroy( gameObject );
			return;
		}
		CCharacterSelect.Inst = this;
		base.Awake();
		_buttonHold = GetComponent<CButtonHoldMonitor>();
		CGlobalValues.ConfigureButtonHoldMonitor( _buttonHold );
	}
	public override void APIInit() {
		base.APIInit();
		_subtitle.text = CStringConstants.FillText( CGlobalValues.ArcadeModeOn ? _arcadeSubtitle : _versusSubtitle );
		_colors = new List<Color>();
		Color[] colors;
		CGlobalValues.GetTeamColors( out colors );
		for( int i = 0; i < colors.Length; i++ ) {
			_colors.Add( colors[i] );
		}
		for( int i = 0; i < _names.Length; i++ ) {
			CCharacterName name = _names[i];
			name.SetNumber( i );
			name.RemoveChar();
			name.SetColor( _unselectedColor );
		}
	}

	public override void Show() {
		base.Show();
		SelectNothing();
		SetState( State.SELECTING );
		// Slots still reporting ready from an earlier visit are sent back to choosing.
		for( int i = 0; i < _names.Length; i++ ) {
			CCharacterName name = _names[i];
			name.ResetColor();
			if( name.IsReady() ) {
				name.SetChoosing();
			}
		}
		// The next APIUpdate returns before reading input, so a press still registering on the
		// frame the menu appears is not taken as a join.
		_skip = true;
		_characterList = new List<int>();
		_palettes = new List<List<int>>();
		for( int i = 0; i < CGlobalValues.CharactersOrder.Length; i++ ) {
			int ch = CGlobalValues.CharactersOrder[i];
			if( CGlobalValues.Unlockables.IsUnlocked( CUnlockables.Type.Character, ch, 0 ) ) {
				_characterList.Add( ch );
			}
		}
		for( int c = 0; c < CGlobalValues.Characters.Length; c++ ) {
			CCharacterData ch = CGlobalValues.Characters[c];
			List<int> palettes = new List<int>();
			for( int p = 0; p < ch.palettes.Length; p++ ){ 
				// Palettes are tested per character index c; e.g. with palette 1 of four locked,
				// the list is 0, 2, 3.
				if( CGlobalValues.Unlockables.IsUnlocked( CUnlockables.Type.Palette, p, c ) ) {
					palettes.Add( p );
				}
			}
			_palettes.Add( palettes );
		}
	}

	private void SetState( State aState ){
		_state = aState;
		switch( _state ) {
		case State.SELECTING:
			_readyPanel.Hide();
			break;
		case State.READY:
			_readyPanel.Show();
			break;
		}
	}

	public override void APIUpdate() {
		if( _skip ) {
			_skip = false;
			return;
		}
		base.APIUpdate();

		int joystickNum = AcceptDown();
		if( joystickNum != -1 ) {
			bool found = false;
			// check if player is already participating
			for( int i = 0; i < _names.Length; i++ ) {
				if( _names[i].IsDevice( joystickNum ) ) {
					found = true;
				}
			}
			// A device already in a slot, or a press past MaxPlayers, falls through to the rest of
			// the update; a join returns at once, skipping the hold and start checks this frame.
			if( !found && _numOfPlayers < CGlobalValues.MaxPlayers ) {
				CPlayerAssign assign = new CPlayerAssign();
				assign.isKeyboard = false;
				assign.joystickNum = joystickNum;
				assign.color = _colors[0];
				if( joystickNum == CInputModule.KEYBOARD_ID )
					assign.isKeyboard = true;
				_colors.RemoveAt( 0 );
				CAudioManager.Inst.PlayFX( _joinFX );
				_names[GetFreeSlot()].SetPlayer( assign );
				_numOfPlayers++;
				return;
			}
		}

		// Check button hold
		_buttonHold.APIUpdate();
		// Checked before the state logic, so holding the input leaves for the main menu in either
		// state.
		if( _buttonHold.isDown ) {
			CGlobalValues.Inst.LoadMenu( CMainUiManager.Menu.MAIN );
			return;
		}

		switch( _state ) {
		case State.SELECTING:
			if( AllPlayersReady() ) {
				SetState( State.READY );
			}
			break;
		case State.READY:
			// Losing readiness, or a new unready join, drops back to SELECTING and hides the ready
			// panel.
			if( !AllPlayersReady() ) {
				SetState( State.SELECTING );
			} else if(  StartIsDown() ) {
				// Players are packed in slot order, skipping empty slots: with slots 0 and 2
				// filled, players[0] comes from slot 0 and players[1] from slot 2.
				CPlayerAssign[] players = new CPlayerAssign[_numOfPlayers];
				int playerIndex = 0;
				for( int j = 0; j < _names.Length; j++ ) {
					CCharacterName name = _names[j];
					if( !name.IsEmpty() ) {
						players[playerIndex] = name.GetAssign();
						playerIndex++;
					}
				}
				CGlobalValues.Inst.SetPlayers( players );

				// Set Rules
				CExtraRules rules = new CExtraRules();
				MatchData matchData = new MatchData();
				matchData.extraRules = rules;
				CGlobalValues.GetTeamColors( out matchData.teamColors );
				CGlobalValues.Inst.SetMatchData( matchData );
				if( CGlobalValues.ArcadeModeOn ) {
					matchData.special = MatchData.Special.Arcade;
					_arcadeForward.Invoke();
				} else {
					_onForward.Invoke();
				}
			}
			break;
		}
	}

	// Gets first free slot or right after last player
	private int GetFreeSlot() {
		for( int i = 0; i < _names.Length; i++ ) {
			if( _names[i].IsEmpty() ) {
				return i;
			}
		}
		return _numOfPlayers;
	}

	private bool AllPlayersReady() {
		int rdy = 0;
		for( int i = 0; i < _names.Length; i++ ) {
			CCharacterName name = _names[i];
			if( !name.IsEmpty() && name.IsReady() )
				rdy++;
		}
		// Versus needs at least two ready players, arcade at least one, and every joined player
		// must be ready; e.g. versus with three joined and two ready gives rdy 2, not 3, so false,
		// and with nobody joined both tests fail.
		return ((CGlobalValues.ArcadeModeOn && rdy >= 1) || (!CGlobalValues.ArcadeModeOn && rdy > 1)) &&
				rdy == _numOfPlayers;
	}

	public void RemovePlayer( int aPlayer ) {
		CAudioManager.Inst.PlayFX( _leaveFX );
		CCharacterName nameObject = _names[aPlayer];
		CPlayerAssign assign = nameObject.GetAssign();
		_numOfPlayers--;
		nameObject.RemoveChar();
		nameObject.SetColor( _unselectedColor );
		// The colour returns to the pool front, so whoever joins next gets it.
		_colors.Insert( 0, assign.color );
	}
	public void ClearPlayers() {
		for( int i = 0; i < _names.Length; i++ ) {
			if( !_names[i].IsEmpty() ) {
				RemovePlayer( i );
			}
		}
	}
	private int AcceptDown() {
		return ButtonDown( CInputModule.Inst.acceptButton, CInputModule.Inst.acceptKey );
	}
	/// <summary>
	/// The first listed button that any joystick pressed wins, before keys are checked; a key press
	/// maps to KEYBOARD_ID, and -1 means no press.
	/// </summary>
	private int ButtonDown( CJoystick.Axis[] aButton, KeyCode[] aKey ) {
		for( int i = 0; i < aButton.Length; i++ ) {
			int joystickNum = CInputControl.GetJoystickDown( aButton[i] );
			if( joystickNum >= 0 ) return joystickNum;
		}
		for( int i = 0; i < aKey.Length; i++ ) {
			if( Input.GetKeyDown(aKey[i]) ) return CInputModule.KEYBOARD_ID;
		}
		return -1; 
	}
	/// <summary>
	/// Any one ready player pressing start is enough; joined players who are not ready cannot
	/// start.
	/// </summary>
	private bool StartIsDown() {
		for( int i = 0; i < _names.Length; i++ ) {
			CCharacterName name = _names[i];
			if( name.IsReady() ) {
				if( name.GetJoystick() == CInputModule.KEYBOARD_ID ) {
					for( int j = 0; j < _startKey.Length; j++ ) {
						if( Input.GetKeyDown(_startKey[j]) ) return true;
					}
				}
				else {
					for( int j = 0; j < _startButton.Length; j++ ) {
						if( CInputControl.GetButtonDown( name.GetJoystick(), _startButton[j] ) ) return true;
					}
				}
			}
		}
		return false;
	}
	public bool GetButtonDown( int aNum, CJoystick.Axis[] aButtons, KeyCode[] aKeys ) {
		if( aNum == CInputModule.KEYBOARD_ID ) {
			for( int i = 0; i < aKeys.Length; i++ ) {
				if( Input.GetKeyDown( aKeys[i] ) ) return true;
			}
		}
		else {
			for( int i = 0; i < aButtons.Length; i++ ) {
				if( CInputControl.GetButtonDown(aNum, aButtons[i]) ) return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Same split as GetButtonDown, but a joystick counts an axis crossing 0.7 on the positive
	/// side; GetAxisNegativeDown mirrors it for the negative side.
	/// </summary>
	private bool GetAxisPositiveDown( int aNum, CJoystick.Axis[] aAxis, KeyCode[] aKeys ) {
		if( aNum == CInputModule.KEYBOARD_ID ) {
			for( int i = 0; i < aKeys.Length; i++ ) {
				if( Input.GetKeyDown( aKeys[i] ) ) return true;
			}
		}
		else {
			for( int i = 0; i < aAxis.Length; i++ ) {
				if( CInputControl.GetAxisPositiveDown( aNum, aAxis[i], 0.7f ) ) return true;
			}
		}
		return false;
	}
	private bool GetAxisNegativeDown( int aNum, CJoystick.Axis[] aAxis, KeyCode[] aKeys ) {
		if( aNum == CInputModule.KEYBOARD_ID ) {
			for( int i = 0; i < aKeys.Length; i++ ) {
				if( Input.GetKeyDown( aKeys[i] ) ) return true;
			}
		}
		else {
			for( int i = 0; i < aAxis.Length; i++ ) {
				if( CInputControl.GetAxisNegativeDown( aNum, aAxis[i], 0.7f ) ) return true;
			}
		}
		return false;
	}
	private bool GetBackButtonDown( int aNum ) {
		return GetButtonDown( aNum, CGlobalValues.BackButton, CGlobalValues.BackKey );
	}

	public void RefreshCharacters() {
		for( int i = 0; i < _names.Length; i++ ) {
			CCharacterName name = _names[i];
			name.CheckAvailable();
		}
	}

	/// <summary>
	/// A character counts as taken only when a ready slot holds it; slots still choosing do not
	/// block it.
	/// </summary>
	public bool CharAvailable( int aChar ) {
		for( int i = 0; i < _names.Length; i++ ) {
			CCharacterName name = _names[i];
			if( name.GetCharNum() == aChar && name.IsReady() ) return false;
		}
		return true;
	}

	public int GetNextCharacter( int aChar, int aPlayer ) {
		// The start value wraps once: anything at or past Count becomes 0, anything negative
		// becomes Count - 1.
		int newChar = aChar;
		if( newChar >= _characterList.Count ) {
			newChar = 0;
		}
		else if( newChar < 0 ) {
			newChar = _characterList.Count - 1;
		}
		// Each other occupied slot holding the choice pushes it forward by one with wrap-around;
		// e.g. Count 4 and aChar 4 give 0, a slot on 0 moves it to 1, a slot on 1 moves it to 2,
		// and 2 is returned.
		for( int i = 0; i < _names.Length; i++ ) {
			if( i != aPlayer && !_names[i].IsEmpty() && _names[i].GetCharNum() == newChar ) {
				newChar++;
				if( newChar >= _characterList.Count ) {
					newChar = 0;
				}
				// Checks every slot again against the new character.
				i = -1;
			}
		}
		return newChar;
	}

	public int GetPalette( int aChar, int aPalette ) {
		// aPalette is a position in the unlocked list, not a palette number: with list 0, 2, 3,
		// position 1 gives palette 2, while position 3 or an unknown character gives -1.
		if( aPalette >= 0 && aChar >= 0 && aChar < _palettes.Count ) {
			List<int> paletteList = _palettes[aChar];
			if( aPalette < paletteList.Count ) {
				return paletteList[aPalette];
			}
		}
		return -1;
	}

	public int GetPaletteLength( int aChar ) {
		if( aChar >= 0 && aChar < _palettes.Count ) {
			return _palettes[aChar].Count;
		}
		return 0;
	}
}
