// Stand-ins for plug-ins with no package here: XInputDotNetPure (gamepad), Anti-Cheat Toolkit (CodeStage.AntiCheat),
// Final IK (RootMotion.FinalIK), image effects (UnityStandardAssets.ImageEffects), Dissonance (voice) and Steam's SteamManager.
namespace XInputDotNetPure {
	public enum PlayerIndex { One, Two, Three, Four }
	public enum ButtonState { Released, Pressed }
	public struct GamePadButtons { public ButtonState A, B, X, Y, LeftShoulder, RightShoulder, LeftStick, RightStick; }
	public struct GamePadThumbSticks {
		public struct StickValue { public float X, Y; }
		public StickValue Left, Right;
	}
	public struct GamePadTriggers { public float Left, Right; }
	public struct GamePadState {
		public GamePadButtons Buttons;
		public GamePadThumbSticks ThumbSticks;
		public GamePadTriggers Triggers;
	}
	// No gamepad is attached here: every pad reads disconnected, buttons released, sticks and triggers 0.
	public static class GamePad { public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); } }
}
namespace CodeStage.AntiCheat.ObscuredTypes {
	using CodeStage.AntiCheat.Detectors;
	// The value is kept XORed with a random key; fakeValue is the plain copy a memory editor would find and change.
	public struct ObscuredInt {
		int key, hidden, fakeValue;
		ObscuredInt(int value) { key = ObscuredCheatingDetector.random.Next(); hidden = value ^ key; fakeValue = value; }
		int Value { get { int v = hidden ^ key; if (v != fakeValue) ObscuredCheatingDetector.Detected(); return v; } }
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++(ObscuredInt o) { return o.Value + 1; }
		public static ObscuredInt operator --(ObscuredInt o) { return o.Value - 1; }
	}
	public struct ObscuredFloat {
		int key, hidden;
		float fakeValue;
		ObscuredFloat(float value) { key = ObscuredCheatingDetector.random.Next(); hidden = System.BitConverter.SingleToInt32Bits(value) ^ key; fakeValue = value; }
		float Value {
			get {
				int bits = hidden ^ key;
				if (bits != System.BitConverter.SingleToInt32Bits(fakeValue)) ObscuredCheatingDetector.Detected();
				return System.BitConverter.Int32BitsToSingle(bits);
			}
		}
		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.Value; }
	}
	// Kept in PlayerPrefs with key and value XORed with a fixed key and base64-encoded.
	public static class ObscuredPrefs {
		const string cryptoKey = "e8f3a1c4";
		static byte[] X(byte[] b) { for (int i = 0; i < b.Length; i++) b[i] ^= (byte)cryptoKey[i % cryptoKey.Length]; return b; }
		static string Encode(string s) { return System.Convert.ToBase64String(X(System.Text.Encoding.UTF8.GetBytes(s ?? ""))); }
		static string Read(string key) {
			string k = Encode(key);
			return UnityEngine.PlayerPrefs.HasKey(k) ? System.Text.Encoding.UTF8.GetString(X(System.Convert.FromBase64String(UnityEngine.PlayerPrefs.GetString(k)))) : null;
		}
		public static void SetString(string key, string value) { UnityEngine.PlayerPrefs.SetString(Encode(key), Encode(value)); }
		public static string GetString(string key, string defaultValue = "") { return Read(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Read(key), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
		public static bool GetBool(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) == 1; }
	}
}
namespace CodeStage.AntiCheat.Detectors {
	// Once started, the first obscured value read whose plain copy was altered calls the callback, once.
	public class ObscuredCheatingDetector {
		internal static readonly System.Random random = new System.Random();
		static System.Action callback;
		public static void StartDetection(System.Action callback) { ObscuredCheatingDetector.callback = callback; }
		internal static void Detected() { System.Action c = callback; callback = null; if (c != null) c(); }
	}
}
namespace RootMotion.FinalIK {
	using UnityEngine;
	[System.Serializable]
	public class IKSolverAim {
		public Transform transform;
		public Vector3 IKPosition;
		public float IKPositionWeight = 1f;
		// Turns the aimed transform's forward toward IKPosition by the weight.
		public void Update() { if (transform != null && IKPositionWeight > 0f) transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(IKPosition - transform.position), IKPositionWeight); }
	}
	[System.Serializable]
	public class IKSolverLimb {
		public Transform target, bendGoal;
		public float IKPositionWeight = 1f;
		public void SetIKPositionWeight(float weight) { IKPositionWeight = Mathf.Clamp01(weight); }
	}
	/// <summary>
	/// Nothing here runs the solvers each frame, as Final IK's components do. Limbs are never
	/// posed, and the aim turns only where code calls solver.Update itself.
	/// </summary>
	public class AimIK : MonoBehaviour { public IKSolverAim solver = new IKSolverAim(); }
	public class LimbIK : MonoBehaviour { public IKSolverLimb solver = new IKSolverLimb(); }
	public class HandPoser : MonoBehaviour { public Transform poseRoot; }
}
namespace UnityStandardAssets.ImageEffects { public class ColorCorrectionCurves : UnityEngine.MonoBehaviour { } }
namespace Dissonance {
	public class VoiceBroadcastTrigger : UnityEngine.MonoBehaviour {
		public UnityEngine.KeyCode pushToTalkKey;
		/// <summary>
		/// Dissonance's trigger can also transmit through voice activation or an always-open mode;
		/// this one transmits only while pushToTalkKey is held.
		/// </summary>
		public bool IsTransmitting { get { return UnityEngine.Input.GetKey(pushToTalkKey); } }
	}
	public class DissonanceComms : UnityEngine.MonoBehaviour { public float audioVolume = 1f; }
}
namespace Steamworks { public struct CSteamID { public ulong m_SteamID; } }
// Signed out of Steam: no username, no id.
public class SteamManager {
	public static string s_username;
	public static Steamworks.CSteamID s_steamID;
}
