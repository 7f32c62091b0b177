// Stand-ins for plug-ins with no package here: XInputDotNetPure (gamepad), Anti-Cheat Toolkit (CodeStage.AntiCheat),
// Final IK (RootMotion.FinalIK), image effects (UnityStandardAssets.ImageEffects), Dissonance (voice) and Steam's SteamManager.
namespace XInputDotNetPure { public struct GamePadState { } public enum PlayerIndex { One, Two, Three, Four } }
namespace CodeStage.AntiCheat.ObscuredTypes { public struct ObscuredInt { } public struct ObscuredFloat { } }
namespace CodeStage.AntiCheat.Detectors { public class ObscuredCheatingDetector { } }
namespace RootMotion.FinalIK { public class AimIK : UnityEngine.MonoBehaviour { } public class LimbIK : UnityEngine.MonoBehaviour { } public class HandPoser : UnityEngine.MonoBehaviour { } }
namespace UnityStandardAssets.ImageEffects { public class ColorCorrectionCurves : UnityEngine.MonoBehaviour { } }
namespace Dissonance { public class VoiceBroadcastTrigger : UnityEngine.MonoBehaviour { } public class DissonanceComms : UnityEngine.MonoBehaviour { } }
public class SteamManager { }
