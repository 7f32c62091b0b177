using UnityEngine;

/// <summary>
/// Marks a player's spectate camera with the name shown while it is watched.
/// </summary>
public class SpectatorCamera : MonoBehaviour {
	public string playerName;
}
