/*
 * Shows which UDP controllers are connected while the menu is open. Show broadcasts, sets each UI
 * slot from the receiver's connected endpoints and subscribes to connect and disconnect events;
 * Hide removes those handlers, rechecks joysticks and restarts listening.
 */
using UnityEngine;
using System.Net;
using UDPController;

public class CUdpControllerMenu : CMenu 
{
	[SerializeField]
	private CUdpControllerUIElement[] _controllersUI;

	public override void Show()
	{
		base.Show();

		CReceiver tReceiver = CReceiver.Inst;
		tReceiver.Broadcast();

		IPEndPoint[] tEndPoints = tReceiver.GetConnectedControllers();

		for (int i = 0; i < _controllersUI.Length; i++) 
		{
			// A null endpoint means that slot has no controller; UI slot i matches the controller
			// index passed to the callbacks.
			_controllersUI[i].SetState(tEndPoints[i] != null);
		}

		tReceiver.SetOnDisconnection(OnDisconnection);
		tReceiver.SetOnConnection(OnConnection);
	}

	public override void Hide()
	{
		base.Hide();
		CReceiver tReceiver = CReceiver.Inst;
		tReceiver.RemoveOnDisconnection(OnDisconnection);
		tReceiver.RemoveOnConnection(OnConnection);
		CInputManager.Inst.CheckJoysticks();
        tReceiver.StartListening();
	}

	private void OnDisconnection(int aController)
	{
		_controllersUI[aController].SetState(false);
	}

	private void OnConnection(int aController)
	{
		_controllersUI[aController].SetState(true);
		// Joysticks are rechecked on connection so the new controller takes part in input.
		CInputManager.Inst.CheckJoysticks();
	}

	public override void APIUpdate()
	{
		base.APIUpdate();

		if(CMainUiManager.Inst.BackPressed())
			CMainUiManager.Inst.ShowPreviousMenu();
	}
}
