/*
 * Runs a UDP receiver for up to _maxControllers remote controllers as one persistent instance
 * reached through Inst. Packets from CUDPConnection arrive in Interpreter, which assigns slots by
 * handshake, refreshes keep-alive stamps and queues button changes. Connection and disconnection
 * callbacks are queued in _buffer and run from FixedUpdate. In BROADCASTING, FixedUpdate sends
 * periodic broadcasts and handles keep-alives. In LISTENING that work moves to ApiUpdate, which
 * this class never calls itself. ApiUpdate also applies queued button changes to the per-slot
 * CControllerState objects that the static GetButton methods read.
 */
using System;
using System.Net;
using System.Collections.Generic;
using UnityEngine;

namespace UDPController
{
    [RequireComponent(typeof(CUDPConnection))]
    public class CReceiver : MonoBehaviour 
	{
        enum State
        {
            IDLE,
            BROADCASTING,
            LISTENING
        }

        CUDPConnection _connection;
        State _state;
        /// <summary>
        /// Seconds since the last broadcast or state change; SetState resets it.
        /// </summary>
        float _timer;

        /// <summary>
        /// Reused outgoing packet, refilled by a CConstants setter before each send.
        /// </summary>
        byte[] _message;
        /// <summary>
        /// Slot table: index i holds the endpoint that confirmed slot i, or null when free.
        /// Handshake IDs on the wire are the slot index plus 2.
        /// </summary>
        IPEndPoint[] _connectedControllers;
        /// <summary>
        /// Value of _connection.timeSinceStart at the last confirm or keep-alive from each slot.
        /// </summary>
        long[] _connectedTimes;
        CControllerState[] _states;

        System.Action<int> _onDisconnection;
        System.Action<int> _onConnection;

        [SerializeField]
        bool _showDebug = true;

        [SerializeField]
        [Tooltip("In seconds")]
        float _broadcastFrequency = .1f;

        [SerializeField]
        [Tooltip("In seconds")]
        float _timeout = 3f;

        [SerializeField]
        int _maxControllers = 4;
        /// <summary>
        /// Seconds since the last keep-alive pass; FixedUpdate advances it in BROADCASTING and
        /// ApiUpdate advances it in LISTENING.
        /// </summary>
        float _keepAliveTimer = 0;

        struct Action
        {
            public System.Action<int> func;
            public int data;
        }
        /// <summary>
        /// Callbacks paired with their slot index, run and cleared in the next FixedUpdate rather
        /// than where the change is detected.
        /// </summary>
        List<Action> _buffer;

        struct ButtonSet
        {
            public int joystick;
            public int button;
            public bool state;
        }
        /// <summary>
        /// _sets holds button changes to apply at the next ApiUpdate. _nextSets holds changes
        /// deferred one more update because an opposite change for the same button was already
        /// pending.
        /// </summary>
        List<ButtonSet> _sets;
        List<ButtonSet> _nextSets;

        public static CReceiver Inst { get; private set; }
        void Awake()
        {
            // A second instance destroys its whole GameObject and returns before setting any
            // field, so Inst keeps pointing at the first.
            if (Inst != null && Inst != this)
            {
                Destroy(gameObject);
                return;
            }
            Inst = this;
            DontDestroyOnLoad(gameObject);

            _connection = GetComponent<CUDPConnection>();
            _connection.SetPort(CConstants.PORT_RECEIVE);
            // With auto start off, the socket opens only when SetState calls StartListening.
            _connection.SetAutoStart(false);
            _connection.AddInterpreter(Interpreter);

            _message = CConstants.GetEmptyBytelist();

            // Array sizes are fixed here from _maxControllers; changing that field later does not
            // resize them.
            _connectedControllers = new IPEndPoint[_maxControllers];
            _states = new CControllerState[_maxControllers];
            for (int i = 0; i < _states.Length; i++)
			{
                _states[i] = new CControllerState();
			}
            _connectedTimes = new long[_maxControllers];

            _buffer = new List<Action>();

            _sets = new List<ButtonSet>();
            _nextSets = new List<ButtonSet>();
        }

        void Interpreter(IPEndPoint aEndPoint, byte[] aData)
        {
            var dataType = CConstants.GetType(aData);
            if (dataType == CConstants.Type.Handshake)
            {
                // A request is answered with the lowest free slot as ID slot+2, but the slot stays
                // free until a confirm arrives, so GetEmptyID can offer it to other requesters
                // meanwhile. When every slot is filled, the request gets no reply.
                if (CConstants.HandshakeIsRequest(aData))
                {
                    var emptyId = GetEmptyID();
                    if (emptyId >= 0)
                    {
                        CConstants.SetHandshake(ref _message, CConstants.ID_RECEIVER, (byte)(emptyId + 2));
                        _connection.SetIP(aEndPoint.Address);
                        _connection.SendData(_message, aEndPoint);
                    }
                }
                else
                {
                    // A confirm fills its slot only if the slot is still empty. For example, ID 3
                    // maps to slot 1, and a later confirm for an already filled slot 1 is ignored.
                    var id = CConstants.GetID(aData) - 2;
                    if (id >= 0 && id < _connectedControllers.Length && _connectedControllers[id] == null)
                    {
                        _connectedControllers[id] = aEndPoint;
                        _connectedTimes[id] = _connection.timeSinceStart;
                        if (_onConnection != null) _buffer.Add(new Action { func = _onConnection, data = id });
                    }
                }
            }
            else if (dataType == CConstants.Type.Button)
            {
                var id = CConstants.GetID(aData) - 2;
                // Button packets count only from the endpoint that confirmed the slot.
                if (id >= 0 && id < _states.Length && aEndPoint.Equals(_connectedControllers[id]))
                {
                    int button = CConstants.GetButtonValue(aData);
                    bool state = CConstants.GetButtonState(aData);
                    SetButton(id, button, state);
                }
            }
            else if (dataType == CConstants.Type.KeepAlive)
            {
                var id = CConstants.GetID(aData) - 2;
                // Only the endpoint that holds the slot refreshes its stamp; keep-alives from
                // anywhere else leave the timeout running.
                if (id >= 0 && id < _connectedControllers.Length && aEndPoint.Equals(_connectedControllers[id]))
                {
                    _connectedTimes[id] = _connection.timeSinceStart;
                }
            }
        }

        void Start()
        {
            SetState(State.IDLE);
        }

        void SetState(State aState)
        {
            _state = aState;
            _timer = 0;

            if (_state == State.IDLE)
            {
                // Slots are emptied without queuing disconnection callbacks.
                _connection.Stop();
                for (int i = 0; i < _connectedControllers.Length; i++)
                {
                    _connectedControllers[i] = null;
                }
            }
            else if (_state == State.BROADCASTING)
            {
                _connection.StartListening();
                for (int i = 0; i < _connectedControllers.Length; i++)
                {
                    _connectedControllers[i] = null;
                }
            }
            else if( _state == State.LISTENING )
            {
                // LISTENING keeps the existing slots, so controllers that connected while
                // broadcasting stay connected.
                _connection.StartListening();
            }
        }

        void CheckConnections()
        {
            // Keep-alives reuse _broadcastFrequency as their period, for example 0.1 s gives about
            // ten per second to each connected endpoint; one silent for _timeout is disconnected.
            if(_keepAliveTimer >= _broadcastFrequency)
            {
                CConstants.SetKeepAlive(ref _message, CConstants.ID_RECEIVER);
                for (int i = 0; i < _connectedControllers.Length; i++)
                {
                    var ip = _connectedControllers[i];
                    // For example, _timeout 3 gives a limit of 3000. A slot stamped at 10000 is
                    // dropped once timeSinceStart passes 13000, which queues the disconnection
                    // instead of sending that slot a keep-alive.
                    if (ip != null && _connection.timeSinceStart - _connectedTimes[i] > _timeout * 1000)
                    {
                        _connectedControllers[i] = null;
                        if (_onDisconnection != null) _buffer.Add(new Action { func = _onDisconnection, data = i });
                    }
                    else if (ip != null) _connection.SendData(_message, ip);
                }
                _keepAliveTimer = 0;
            }
        }

        void FixedUpdate()
        {
            if (_state == State.BROADCASTING )
            {
                // _timer grows in every state, but SetState resets it, so the first broadcast goes
                // out about _broadcastFrequency after entering BROADCASTING.
                if (_timer >= _broadcastFrequency )
                {
                    CConstants.SetBroadcast(ref _message);
                    _connection.BroadcastData(_message);
                    _timer = 0;
                }
                CheckConnections();
                _keepAliveTimer += Time.fixedDeltaTime;
            }

            // Runs in every state, so callbacks queued by a handshake still fire after leaving
            // BROADCASTING.
            if (_buffer.Count > 0)
            {
                for (int i = 0; i < _buffer.Count; i++)
                {
                    var a = _buffer[i];
                    a.func(a.data);
                }
                _buffer.Clear();
            }

            _timer += Time.fixedDeltaTime;
        }

        public void ApiUpdate()
        {
            if(_state == State.LISTENING)
            {
                // NewFrame runs on every slot before this update's button changes are applied.
                for (int i = 0; i < _states.Length; i++)
                {
                    _states[i].NewFrame();
                }
                CheckConnections();
                _keepAliveTimer += Time.deltaTime;
            } 

            // Changes are applied in any state, but only LISTENING calls NewFrame first.
            if(_sets.Count > 0)
            {
                for (int i = 0; i < _sets.Count; i++)
                {
                    var s = _sets[i];
                    // s.joystick was range-checked against _states in Interpreter before SetButton
                    // queued it.
                    _states[s.joystick].SetButton(s.button, s.state);
                }
                // Once applied, the deferred changes become the set for the next call.
                CopySetsBuffer();
            }
        }

        /// <summary>
        /// Keeps a press and a release that arrive between two ApiUpdate calls on separate updates.
        /// For example, press then release of button 5: the press goes to _sets and the release to
        /// _nextSets; the first ApiUpdate applies the press, and the second applies the release.
        /// </summary>
        void SetButton(int aJoystick, int aButton, bool aState)
        {
            var b = new ButtonSet();
            b.joystick = aJoystick;
            b.button = aButton;
            b.state = aState;

            for (int i = 0; i < _sets.Count; i++)
            {
                var s = _sets[i];
                if (s.joystick == aJoystick && s.button == aButton && s.state != aState)
                {
                    _nextSets.Add(b);
                    return;
                }
            }
            _sets.Add(b);
        }

        void CopySetsBuffer()
        {
            _sets.Clear();
            for (int i = 0; i < _nextSets.Count; i++)
            {
                _sets.Add(_nextSets[i]);
            }
            _nextSets.Clear();
        }

        /// <summary>
        /// Returns the lowest free slot index, or -1 when all slots are filled.
        /// </summary>
        int GetEmptyID()
        {
            for (int i = 0; i < _connectedControllers.Length; i++)
            {
                if (_connectedControllers[i] == null) return i;
            }
            return -1;
        }

        public void Broadcast()
        {
            SetState(State.BROADCASTING);
        }

        public void Stop()
        {
            SetState(State.IDLE);
        }

        public void StartListening()
        {
            SetState(State.LISTENING);
        }

        public int GetMaxControllers()
        {
            return _maxControllers;
        }

        bool PrGetButton(int aController, int aButton)
        {
            // Out-of-range controller indices read as false rather than throwing; the other Pr
            // methods follow the same rule.
            if(aController >= 0 && aController < _states.Length)
            {
                return _states[aController].GetButton(aButton);
            }
            return false;
        }

        bool PrGetButton(int aController, GartaLio.ObmeLio.CJoystick.Axis aButton)
        {
            if (aController >= 0 && aController < _states.Length)
            {
                return _states[aController].GetButton(aButton);
            }
            return false;
        }

        bool PrGetButtonDown(int aController, int aButton)
        {
            if (aController >= 0 && aController < _states.Length)
            {
                return _states[aController].GetButtonDown(aButton);
            }
            return false;
        }

        bool PrGetButtonDown(int aController, GartaLio.ObmeLio.CJoystick.Axis aButton)
        {
            if (aController >= 0 && aController < _states.Length)
            {
                return _states[aController].GetButtonDown(aButton);
            }
            return false;
        }

        bool PrGetButtonUp(int aController, int aButton)
        {
            if (aController >= 0 && aController < _states.Length)
            {
                return _states[aController].GetButtonUp(aButton);
            }
            return false;
        }

        bool PrGetButtonUp(int aController, GartaLio.ObmeLio.CJoystick.Axis aButton)
        {
            if (aController >= 0 && aController < _states.Length)
            {
                return _states[aController].GetButtonUp(aButton);
            }
            return false;
        }

        public static bool GetButton(int aController, int aButton)
        {
            // Returns false while no instance exists, as do the other static readers.
            if (Inst != null) return Inst.PrGetButton(aController, aButton);
            return false;
        }

        public static bool GetButton(int aController, GartaLio.ObmeLio.CJoystick.Axis aButton)
        {
            if (Inst != null) return Inst.PrGetButton(aController, aButton);
            return false;
        }

        public static bool GetButtonDown(int aController, int aButton)
        {
            if (Inst != null) return Inst.PrGetButtonDown(aController, aButton);
            return false;
        }

        public static bool GetButtonDown(int aController, GartaLio.ObmeLio.CJoystick.Axis aButton)
        {
            if (Inst != null) return Inst.PrGetButtonDown(aController, aButton);
            return false;
        }

        public static bool GetButtonUp(int aController, int aButton)
        {
            if (Inst != null) return Inst.PrGetButtonUp(aController, aButton);
            return false;
        }

        public static bool GetButtonUp(int aController, GartaLio.ObmeLio.CJoystick.Axis aButton)
        {
            if (Inst != null) return Inst.PrGetButtonUp(aController, aButton);
            return false;
        }

        public IPEndPoint[] GetConnectedControllers()
        {
            // Returns the live slot array, not a copy, so its entries change as controllers
            // connect and time out.
            return _connectedControllers;
        }

        public void SetOnDisconnection(System.Action<int> aCallback)
        {
            // Removing first means registering the same delegate again does not subscribe it
            // twice.
            _onDisconnection -= aCallback;
            _onDisconnection += aCallback;
        }

        public void RemoveOnDisconnection(System.Action<int> aCallback)
        {
            _onDisconnection -= aCallback;
        }

        public void SetOnConnection(System.Action<int> aCallback)
        {
            _onConnection -= aCallback;
            _onConnection += aCallback;
        }

        public void RemoveOnConnection(System.Action<int> aCallback)
        {
            _onConnection -= aCallback;
        }

        public int GetPort()
        {
            return _connection.GetPort();
        }

        public void SetPort( int aPort )
        {
            _connection.SetPort(aPort);
        }

		void OnGUI()
		{
            if (!_showDebug) return;

			// The status column sits at the bottom right. For example, with 4 slots and a height
			// of 1080, it starts at 1080-100-10 = 970, and the state label plus four slot labels
			// end at 1070.
			Rect r = new Rect(Screen.width-200, Screen.height -20*(_connectedControllers.Length + 1) - 10, 200, 20);
            GUI.Label(r, "State: " + _state);
            r.y += r.height;

			for( int i=0; i<_connectedControllers.Length; i++ )
			{
				GUI.Label(r, i + " - " + (_connectedControllers[i]!=null));
				r.y += r.height;
			}

            if (_state == State.LISTENING)
            {
                r.x = 10;
                r.y = 10;
                for (int i = 0; i < _states.Length; i++)
                {
                    if (_connectedControllers[i] != null)
                    {
                        // Lists buttons 0 to 54 for each connected slot, starting a new column 50
                        // pixels right whenever a label reaches the screen bottom.
                        for (int j = 0; j < 55; j++)
                        {
                            GUI.Label(r, j + " " + _states[i].GetButton(j));
                            r.y += r.height;
                            if (r.y >= Screen.height)
                            {
                                r.y = 0;
                                r.x += 50;

                            }
                        }
                    }
                }
            }
		}
    }
}
