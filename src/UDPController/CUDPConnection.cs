using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace UDPController
{
    /// <summary>
    /// One UDP socket on the port: what arrives is handed to the interpreters on the main thread
    /// (Update); broadcasts go to the broadcast address on CConstants.PORT_SEND.
    /// </summary>
    public class CUDPConnection : MonoBehaviour
    {
        /// <summary>
        /// Where broadcasts go: the broadcast address unless the start sets another.
        /// </summary>
        public static string broadcastAddress = IPAddress.Broadcast.ToString();

        [SerializeField]
        int _port = CConstants.PORT_RECEIVE;

        [SerializeField]
        bool _autoStart = true;

        UdpClient _client;
        IPAddress _ip;
        readonly List<Action<IPEndPoint, byte[]>> _interpreters = new List<Action<IPEndPoint, byte[]>>();
        readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>
        /// Milliseconds since this connection was made.
        /// </summary>
        public long timeSinceStart { get { return _clock.ElapsedMilliseconds; } }

        public bool isListening { get { return _client != null; } }

        void Start()
        {
            if (_autoStart)
            {
                StartListening();
            }
        }

        /// <summary>
        /// While listening, the socket moves to the new port.
        /// </summary>
        public void SetPort(int aPort)
        {
            _port = aPort;
            if (_client != null)
            {
                Stop();
                StartListening();
            }
        }

        /// <summary>
        /// The bound port while listening (the one the system chose when 0 was set).
        /// </summary>
        public int GetPort()
        {
            return _client != null ? ((IPEndPoint)_client.Client.LocalEndPoint).Port : _port;
        }

        public void SetAutoStart(bool aAutoStart)
        {
            _autoStart = aAutoStart;
        }

        public void AddInterpreter(Action<IPEndPoint, byte[]> aInterpreter)
        {
            _interpreters.Add(aInterpreter);
        }

        /// <summary>
        /// The last peer that asked for a slot.
        /// </summary>
        public void SetIP(IPAddress aIP)
        {
            _ip = aIP;
        }

        /// <summary>
        /// Does nothing when already listening.
        /// </summary>
        public void StartListening()
        {
            if (_client != null)
            {
                return;
            }
            _client = new UdpClient(new IPEndPoint(IPAddress.Any, _port));
            _client.EnableBroadcast = true;
        }

        public void Stop()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }

        public void SendData(byte[] aData, IPEndPoint aTo)
        {
            if (_client == null)
            {
                return;
            }
            try
            {
                _client.Send(aData, aData.Length, aTo);
            }
            catch (SocketException e)
            {
                UnityEngine.Debug.Log("UDP send to " + aTo + " failed: " + e.Message);
            }
        }

        public void BroadcastData(byte[] aData)
        {
            SendData(aData, new IPEndPoint(IPAddress.Parse(broadcastAddress), CConstants.PORT_SEND));
        }

        void Update()
        {
            while (_client != null && _client.Available > 0)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = _client.Receive(ref from);
                }
                catch (SocketException)
                {
                    // A peer that went away: nothing to read.
                    return;
                }
                if (data.Length != CConstants.MESSAGE_LENGTH)
                {
                    continue;
                }
                for (int i = 0; i < _interpreters.Count; i++)
                {
                    _interpreters[i](from, data);
                }
            }
        }

        void OnDestroy()
        {
            Stop();
        }
    }
}
