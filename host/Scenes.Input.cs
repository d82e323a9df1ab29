using System;
using UnityEngine;
using UDPController;

/// <summary>
/// The input area: the phone-controller receiver among the persistent managers, and the input tool
/// (the config scene).
/// </summary>
public static partial class Scenes
{
	static partial void AddInputManagers(GameObject aManagers)
	{
		// Phone-controller broadcasts stay on this machine unless UDP_BROADCAST_ADDRESS names another.
		CUDPConnection.broadcastAddress = Environment.GetEnvironmentVariable("UDP_BROADCAST_ADDRESS") ?? "127.0.0.1";
		// Its own root object: it keeps itself across scenes.
		GameObject receiver = new GameObject("UdpReceiver");
		receiver.AddComponent<CUDPConnection>();
		receiver.AddComponent<CReceiver>().Set("_showDebug", false);
	}

	static partial void RegisterInputScenes()
	{
		Engine.RegisterScene(INPUT_CONFIG, BuildInputConfig);
	}

	/// <summary>
	/// The three screens of the input tool on one object; the mapped-input tester shows first.
	/// </summary>
	static void BuildInputConfig()
	{
		SceneController("InputConfig");
		GameObject tool = new GameObject("InputTool");
		tool.AddComponent<CInputTester>().Set("_lineHeight", 20);
		tool.AddComponent<CRawInputTester>().enabled = false;
		tool.AddComponent<CInputConfigMenu>().enabled = false;
	}
}
