/*
 * An Xbox 360 joystick that checks CInputControl.useXInput on every call. When the flag is set,
 * reads and vibration go to CXInput for the pad chosen by SetPlayerIndex. Otherwise reads fall
 * back to the CJoystick base implementation and vibration is skipped. Because the flag is read per
 * call, switching it takes effect on the next query.
 */
using XInputDotNetPure;
using GartaLio.ObmeLio;

namespace GartaLio.ObmeLio {

	public class CXBox360 : CJoystick {

		#region XBOX_DEFINICION

		private PlayerIndex _playerIndex;

		/// <summary>
		/// The integer is cast to PlayerIndex with no range check.
		/// </summary>
		public void SetPlayerIndex(int aIndex){
			_playerIndex = (PlayerIndex)aIndex;
		}

		#endregion

		#region CJoystick_implementation

		public override bool GetButton(Axis aButton){
			if(CInputControl.useXInput){ 
				return CXInput.GetButton(_playerIndex, aButton);
			}
			return base.GetButton(aButton);
		}
		
		public override bool GetButtonDown(Axis aButton){
			if(CInputControl.useXInput){
				return CXInput.GetButtonDown(_playerIndex, aButton);
			}
			return base.GetButtonDown(aButton);
		}
		
		public override bool GetButtonUp(Axis aButton){
			if(CInputControl.useXInput){
				return CXInput.GetButtonUp(_playerIndex, aButton);
			}
			return base.GetButtonUp(aButton);
		}

		public override float GetAxis(Axis aAxis){
			if(CInputControl.useXInput){
				return CXInput.GetAxis(_playerIndex, aAxis);
			}
			return base.GetAxis(aAxis);
		}

		public override bool GetTrigger(Axis aAxis, float aThreshold = 1){
			if(CInputControl.useXInput){
				return CXInput.GetTrigger(_playerIndex, aAxis, aThreshold);
			}
			return base.GetTrigger(aAxis, aThreshold);
		}

		/// <summary>
		/// Unlike the reads, this has no base fallback: without XInput the call has no effect.
		/// </summary>
		public override void Vibrate(float aValueLeft, float aValueRight){
			if(CInputControl.useXInput){ 
				CXInput.SetVibration(_playerIndex, aValueLeft, aValueRight);
			}
		}

		public override void VibrateMotor(int aMotor, float aIntensity, float aDecay, float aDelay){
			if(CInputControl.useXInput){ 
				CXInput.VibrateMotor(_playerIndex, aMotor, aIntensity, aDecay, aDelay);
			}
		}

		public override void VibrateMotor(int aMotor, CVibration aData){
			if(CInputControl.useXInput){ 
				CXInput.VibrateMotor(_playerIndex, aMotor, aData);
			}
		}
		#endregion
	}

}
