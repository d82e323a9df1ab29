/*
 * Defines a six-byte UDP message layout and the helpers that fill and read it. Byte 0 is the type
 * and byte 1 the sender ID. Bytes 2-3 hold a button number, or byte 2 alone holds the assigned ID
 * in a handshake. Byte 4 is the press state, and bytes 4-5 hold a stick value. Each Set method
 * that builds a whole message first passes the buffer through CorrectList, which through ref swaps
 * a null or wrongly sized array for a new zeroed one, so callers must use the updated variable.
 * SetStickValue and SetButtonValue only write their own bytes into an existing buffer.
 */
using UnityEngine;
using System;

namespace UDPController {

	public static class CConstants {

		public const int IND_TYPE              = 0;
		public const int IND_ID                = 1;

		public const int IND_HANDSHAKE_ID_ASSIGN = 2;

		public const int IND_AXIS_NUM   = IND_HANDSHAKE_ID_ASSIGN;
		public const int IND_BUTTON_STATE = 4;
		public const int IND_STICK_VAL  = IND_BUTTON_STATE;

		public const int LEN_AXIS_NUM   = 2;
		public const int LEN_STICK_VAL  = 2;

		public const int PORT_SEND    = 8050;
		public const int PORT_RECEIVE = 8051;

		public const int MESSAGE_LENGTH = 6;

		/// <summary>
		/// Members carry the same numbers as the TYPE_ bytes below, which GetType maps between.
		/// </summary>
		public enum Type {
			Broadcast = 0,
			Handshake = 1,
			Button = 2,
			Stick = 3,
			KeepAlive = 4
		};

		public const byte TYPE_BROADCAST              = 0;
		public const byte TYPE_HANDSHAKE              = 1;
		public const byte TYPE_BUTTON                 = 2;
		public const byte TYPE_STICK                  = 3;
		public const byte TYPE_KEEPALIVE              = 4;

		public const byte ID_UNASIGNED               = 0;
		public const byte ID_RECEIVER                = 1;
		/// <summary>
		/// Equal to ID_UNASIGNED, so a handshake whose ID byte is still 0 counts as a request in
		/// HandshakeIsRequest.
		/// </summary>
		public const byte ID_REQUEST                 = 0;

		/// <summary>
		/// Pressed is 0, so a zeroed buffer reads as pressed in GetButtonState; SetButton always
		/// writes this byte after zeroing.
		/// </summary>
		public const byte STATE_PRESSED               = 0;
		public const byte STATE_RELEASED              = 1;

		public static byte[] GetEmptyBytelist(){
			byte[] data = new byte[MESSAGE_LENGTH];
			EmptyList(ref data);
			return data;
		}

		public static void EmptyList(ref byte[] aByteList){
			for (int i = 0; i < aByteList.Length; i++) {
				aByteList[i] = 0;
			}
		}

		public static void CorrectList(ref byte[] aByteList){
			if(aByteList == null || aByteList.Length != MESSAGE_LENGTH){
				aByteList = GetEmptyBytelist();
			}else{
				EmptyList(ref aByteList);
			}
		}

		public static void SetHandshake(ref byte[] aByteList, byte aID, byte aAssign = ID_UNASIGNED){
			CorrectList(ref aByteList);
			aByteList[IND_TYPE] = TYPE_HANDSHAKE;
			aByteList[IND_ID] = aID;
			aByteList[IND_HANDSHAKE_ID_ASSIGN] = aAssign; // {bit or 0} indicates about ID assgn... if it's set as an ID or not...
		}

		public static void SetBroadcast(ref byte[] aByteList){
			CorrectList(ref aByteList);
			aByteList[IND_TYPE] = TYPE_BROADCAST;
			aByteList[IND_ID] = ID_RECEIVER;
		}
		public static void SetKeepAlive(ref byte[] aByteList, byte aID){
			CorrectList(ref aByteList);
			aByteList[IND_TYPE] = TYPE_KEEPALIVE;
			aByteList[IND_ID] = aID;
		}
		public static void SetButton(ref byte[] aByteList, byte aID, int aButton, bool aPress){
			CorrectList(ref aByteList);
			aByteList[IND_TYPE] = TYPE_BUTTON;
			aByteList[IND_ID] = aID;
			SetButtonValue(ref aByteList, aButton);
			aByteList[IND_BUTTON_STATE] = (aPress) ? STATE_PRESSED : STATE_RELEASED;
		}

		/// <summary>
		/// BitConverter.ToInt32 reads four bytes, so the argument needs at least four bytes from
		/// index 0. 128 means centre, e.g. 255 gives (255-128)/127 = 1.0 and 0 gives -128/128 = -1.0.
		/// </summary>
		public static float GetStickValue(params byte[] aValue){
			int value = BitConverter.ToInt32(aValue, 0);
			if(value < 128) return (value-128)/128.0f;
			if(value == 128) return 0;
			else return (value-128)/127f;
		}

		/// <summary>
		/// Negative input scales by 128 and positive input by 127, then the result is clamped to
		/// 0..255: -1 gives 0, 0 gives 128, 0.5 gives 128+64 = 192 (63.5 rounds to 64), and 1 gives
		/// 255. Only the first two BitConverter bytes go to indexes 4 and 5; the type byte is left
		/// untouched and the buffer must already hold six bytes.
		/// </summary>
		public static void SetStickValue(ref byte[] aByteList, float aValue){
			//128 is centre, as GetStickValue reads it
			int rawValue = Mathf.Clamp(128 + Mathf.RoundToInt(aValue*(aValue < 0 ? 128 : 127)), 0, 255);

			//convert to bytes
			byte[] bytes  = BitConverter.GetBytes(rawValue);
			for(int i = 0; i < Mathf.Min(bytes.Length, LEN_STICK_VAL); i++){
				aByteList[i+IND_STICK_VAL] = bytes[i];
			}
		}

		/// <summary>
		/// Copies the first two BitConverter bytes of aButton into indexes 2 and 3; on a
		/// little-endian host, button 5 becomes the bytes 5, 0.
		/// </summary>
		public static void SetButtonValue(ref byte[] aByteList, int aButton){
			byte[] values = BitConverter.GetBytes(aButton);
			for(int i = 0; i < Mathf.Min(values.Length, LEN_AXIS_NUM); i++){
				aByteList[IND_AXIS_NUM+i] = values[i];
			}
		}

		/// <summary>
		/// HexToDec weights byte i by 16^i, so the bytes 5, 0 give 5.
		/// </summary>
		public static int GetButtonValue(byte[] aByteList){
			return HexToDec(aByteList, IND_AXIS_NUM, LEN_AXIS_NUM);
		}

		public static bool GetButtonState(byte[] aByteList){
			return aByteList[IND_BUTTON_STATE] == STATE_PRESSED;
		}

		/// <summary>
		/// Any unknown type byte falls back to Broadcast.
		/// </summary>
		public static Type GetType(byte[] aData){
			byte type = aData[IND_TYPE];
			switch(type){
			case TYPE_BROADCAST:
				return Type.Broadcast;
			case TYPE_BUTTON:
				return Type.Button;
			case TYPE_HANDSHAKE:
				return Type.Handshake;
			case TYPE_STICK:
				return Type.Stick;
			case TYPE_KEEPALIVE:
				return Type.KeepAlive;
			}
			return Type.Broadcast;
		}

		public static bool HandshakeIsRequest(byte[] aData){
			return aData[IND_ID] == ID_REQUEST;
		}

		public static byte GetAssignedID(byte[] aData){
			return aData[IND_HANDSHAKE_ID_ASSIGN];
		}

		public static byte GetID(byte[] aData){
			return aData[IND_ID];
		}

		private static int HexToDec(byte[] aData, int aFrom, int aLength){
			int toReturn = 0;
			for(int i = 0; i < aLength; i++){
				toReturn += aData[aFrom+i]*(int)Mathf.Pow(16,i);
			}
			return toReturn;
		}
	}
}
