/*
 * Tracks 60 button flags for one controller plus a copy from the previous frame, and finds press
 * and release edges by comparing the two. NewFrame copies current into previous and has to run
 * once per frame after the edge checks. For example, a press set since the last NewFrame reads as
 * down until the next one.
 */
using GartaLio.ObmeLio;

namespace UDPController {

	public class CControllerState {
		public const int TOTAL_BUTTONS = 60;
		
		private bool[] _prevState;
		private bool[] _state;
		
		public CControllerState(){
			_state = new bool[TOTAL_BUTTONS];
			_prevState = new bool[TOTAL_BUTTONS];
		}
		
		/// <summary>
		/// Indexes outside 0..59 are ignored here and read as false in the getters.
		/// </summary>
		public void SetButton(int aButton, bool aState){
			if(aButton>=0 && aButton<_state.Length)
				_state[aButton] = aState;
		}
		
		public bool GetButton(int aButton){
			if(aButton>=0 && aButton<_state.Length)
				return _state[aButton];
			return false;
		}
		
		public bool GetButton(CJoystick.Axis aButton){
			return GetButton((int)aButton);
		}
		
		public bool GetButtonDown(int aButton){
			if(aButton>=0 && aButton<_state.Length)
				return _state[aButton] && !_prevState[aButton];
			return false;
		}
		
		public bool GetButtonDown(CJoystick.Axis aButton){
			return GetButtonDown((int)aButton);
		}
		
		public bool GetButtonUp(int aButton){
			if(aButton>=0 && aButton<_state.Length)
				return !_state[aButton] && _prevState[aButton];
			return false;
		}
		
		public bool GetButtonUp(CJoystick.Axis aButton){
			return GetButtonUp((int)aButton);
		}
		
		public void NewFrame(){
			for(int i = 0; i<_state.Length; ++i){
				_prevState[i] = _state[i];
			}
		}
	}

}
