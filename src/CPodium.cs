/*
 * Persistent singleton that stages the end-of-match podium. SetPlayers picks the arcade, team or
 * free-for-all layout and fires the arcade or versus events. It then places each player on a spot
 * for their finishing place, marks winners and losers, spawns the winners' 3D faces and moves the
 * camera to the close position. PanCamera then starts a timed move of the camera to the far
 * position, advanced by APIUpdate with CTimeKeeper.RealDeltaTime. IsPaning reports whether that
 * move is still running, and arcade matches skip it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CPodium : MonoBehaviour {

    private static CPodium _inst;

    private enum State{
        IDLE, TRANSITION
    }

    [SerializeField]
    float _transitionTime = 1f;

    #region Animation String
    [SerializeField]
    string _iconEnterAnim = "WinStarArrives";

    [SerializeField]
    string _iconOffAnim = "WinStarOff";
    #endregion

    [SerializeField]
    public CGameObject _camera;
    [SerializeField]
    public Vector3 _closeCameraPos;
    [SerializeField]
    public Vector3 _farCameraPos;

    [SerializeField]
    CPlaces _freeForAllPodium;
    [SerializeField]
    CPlaces _teamsPodium;
    [SerializeField]
    CPlaces _arcadePodium;

    #region Arcade
    [Header("Arcade")]
    [SerializeField]
    UnityEngine.Events.UnityEvent _onVictory;
    [SerializeField]
    UnityEngine.Events.UnityEvent _onDefeat;
    [SerializeField]
    UnityEngine.Events.UnityEvent _onVersus;
    [SerializeField]
    Animator _timeTrialIcon;
    [SerializeField]
    Animator _challengeIcon;
    #endregion

    [SerializeField]
    CSpawnPoint[] _onePlayerFaces;
    [SerializeField]
    CSpawnPoint[] _twoPlayerFaces;
    [SerializeField]
    CSpawnPoint[] _threePlayerFaces;
    [SerializeField]
    CSpawnPoint[] _fourPlayerFaces;

    State _state;
    float _stateTime;

    Vector3 _originCamPosition;
    int[] _place;

    CPlaces _podium;

    CSpawnPoint[][] _playersFaces;
    List<GameObject> _faces;

    int _iconEnterHash;
    int _iconOffHash;
    void Awake(){

        // A second instance destroys itself. The first survives scene loads and stays inactive
        // until SetPlayers.
        if(_inst != null && _inst != this){
			Destroy(this.gameObject);
			return;
		}
		_inst = this;

        DontDestroyOnLoad(this.gameObject);

        this.gameObject.SetActive(false);

        // Counts how many players have already been placed on each of the four places, so players
        // who tie fill consecutive spots.
        _place = new int[4];

        // The face layout is indexed by the number of winners minus one.
        _playersFaces = new CSpawnPoint[4][];
        _playersFaces[0] = _onePlayerFaces;
        _playersFaces[1] = _twoPlayerFaces;
        _playersFaces[2] = _threePlayerFaces;
        _playersFaces[3] = _fourPlayerFaces;

        _faces = new List<GameObject>();

        _iconEnterHash = Animator.StringToHash(_iconEnterAnim);
        _iconOffHash = Animator.StringToHash(_iconOffAnim);
    }
    public static CPodium Inst
    {
        get
        {
            return _inst;
        }
    }

    public void SetPlayers(){

        // The counters are reset so each podium starts from the first spot of every place.
        for(int i = 0; i < 4; i++){
            _place[i] = 0;
        }

        this.gameObject.SetActive(true);


        if(CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade){
            _teamsPodium.gameObject.SetActive(false);
            _freeForAllPodium.gameObject.SetActive(false);
            _podium = _arcadePodium;
        }else{
            if(CGameManager.Inst.TeamTypeIs(MatchData.TeamType.TEAM)){
                _freeForAllPodium.gameObject.SetActive(false);
                _arcadePodium.gameObject.SetActive(false);
                _podium = _teamsPodium;
            }else{
                _teamsPodium.gameObject.SetActive(false);
                _arcadePodium.gameObject.SetActive(false);
                _podium = _freeForAllPodium;
            }
        }

        _podium.gameObject.SetActive(true);

        // The podium camera renders into the tex_PodiumCamera render texture.
        _camera.GetComponent<Camera>().targetTexture = Resources.Load<RenderTexture>("tex_PodiumCamera");

        bool arcadeWin = false;

        if(CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade){

            // In arcade mode the game manager must be a CArcadeManager, or this cast yields null.
            arcadeWin = (CGameManager.Inst as CArcadeManager).Win();

            if(arcadeWin){
                _onVictory.Invoke();
                // After a win, each icon plays its arrival animation only if its mode flag is set,
                // and otherwise shows the off state.
                _timeTrialIcon.Play(CGlobalValues.arcadeTime ? _iconEnterHash : _iconOffHash);
                _challengeIcon.Play(CGlobalValues.arcadeChallenge ? _iconEnterHash : _iconOffHash);

            }else{
                _onDefeat.Invoke();

                _timeTrialIcon.Play(_iconOffHash);
                _challengeIcon.Play(_iconOffHash);
            }
        }else{
            _onVersus.Invoke();
        }

        // Faces spawned by an earlier podium are destroyed before new ones are made.
        for(int i = 0; i < _faces.Count; i++){
            Destroy(_faces[i]);
        }
        _faces.Clear();

        List<CPlayer> victory = new List<CPlayer>();

        for(int i = 0; i < CGameManager.Inst.GetPlayersLength(); i++){

            CPlayer player = CGameManager.Inst.GetPlayer(i);
            // GetPlayerPlace is one-based, so place 2 becomes index 1.
            int place = CGameManager.Inst.GetPlayerPlace(i) -1;

            if(CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade){
                // In arcade mode every player uses the single layout chosen by player count,
                // indexed by player number. With 2 players, spots [1][0] and [1][1] are used, and
                // everyone wins or loses together.
                player.SetOnPodium(_podium.GetPlacePositions(CGameManager.Inst.GetAmountOfPlayers() -1)[i].GetPos());
                if(arcadeWin){
                    player.SetVictory();
                    victory.Add(player);
                }else{
                    player.SetDefeat();
                }
            }else{
                // Players who tie take consecutive spots. For example, two first places use [0][0]
                // and [0][1], so each place's layout needs as many spots as tied players.
                player.SetOnPodium(_podium.GetPlacePositions(place)[_place[place]].GetPos());
                // Only players in first place count as winners.
                if(place == 0){
                    player.SetVictory();
                    victory.Add(player);
                }else{
                    player.SetDefeat();
                }
                _place[place]++;
            }


        }

        for(int i = 0; i < victory.Count; i++){

            CPlayer entry = victory[i];
            Transform instance = Instantiate(entry.GetCharacter().face3d).transform;
            // The winner count picks the face layout. With 2 winners, _twoPlayerFaces[0] and [1]
            // are used, so at most four winners fit.
            CSpawnPoint posInPlace = _playersFaces[victory.Count -1][i];
            instance.position = posInPlace.GetPos();
            instance.SetParent(posInPlace.GetTransform());

            _faces.Add(instance.gameObject);
        }

        // The camera starts close, and PanCamera later moves it out from here.
        _camera.SetPos(_closeCameraPos);
    }
    void SetState(State aState){
        _state = aState;
        _stateTime = 0f;

        if(_state == State.IDLE){
            
        }else if(_state == State.TRANSITION){
            // The start position is recorded so the move interpolates from wherever the camera is
            // now.
            _originCamPosition = _camera.GetPos();
        }
    }
    public void APIUpdate(){

        if(_state == State.IDLE){

           
        }else if(_state == State.TRANSITION){

            if(_stateTime < _transitionTime){
                // The move is linear. For example, with a _transitionTime of 1 and a _stateTime of
                // 0.25, the camera is a quarter of the way to _farCameraPos.
                _camera.SetPos( Vector3.Lerp(_originCamPosition, _farCameraPos, _stateTime / _transitionTime) );
            }else{
                // The camera snaps exactly to the target before going idle, so any overshoot of
                // the last frame is dropped.
                _camera.SetPos(_farCameraPos);
                SetState(State.IDLE);
                return;
            }
        }

        _stateTime += CTimeKeeper.RealDeltaTime;
    }

    public void PanCamera(){
        // Arcade matches never enter TRANSITION, so IsPaning stays false for them.
        if(CGameManager.Inst.GetSpecial() != MatchData.Special.Arcade){
            SetState(State.TRANSITION);
        }
    }

    public bool IsPaning(){
        return _state == State.TRANSITION;
    }
}
