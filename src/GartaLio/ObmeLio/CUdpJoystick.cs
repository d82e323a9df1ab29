/*
 * A joystick whose button queries go to CReceiver for the controller number set by SetController,
 * which is 0 until that is called. Analogue reads always give 0 or false, and vibration calls do
 * nothing.
 */
using GartaLio.ObmeLio;
using UDPController;

namespace GartaLio.ObmeLio {

	public class CUdpJoystick : CJoystick {

		/// <summary>
		/// Passed on every call, so changing it redirects later reads at once.
		/// </summary>
		private int _controller;

		public void SetController(int aController){
			_controller = aController;
		}

		#region CJoystick_implementation

		public override bool GetButton (Axis aButton) {
			return CReceiver.GetButton(_controller, aButton);
		}
		
		public override bool GetButtonDown (Axis aButton) {
			return CReceiver.GetButtonDown(_controller, aButton);
		}
		
		public override bool GetButtonUp (Axis aButton) {
			return CReceiver.GetButtonUp(_controller, aButton);
		}

		public override float GetAxis(Axis aAxis){
			return 0;
		}

		public override bool GetTrigger (Axis aAxis, float aThreshold=1) {
			return false;
		}

		public override void Vibrate (float aValueLeft, float aValueRight) {
		}

		public override void VibrateMotor (int aMotor, float aIntensity, float aDecay, float aDelay) {
		}

		public override void VibrateMotor (int aMotor, CVibration aData) {
		}

		#endregion
	}

}
