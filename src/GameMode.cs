using UnityEngine;

public class GameMode : MonoBehaviour {
	protected virtual void Awake () { }
	protected virtual void Start () { }
	public virtual void OnGameStart() { }
	protected virtual void OnHostStartGame() { }
	public virtual void RPC_StartNewRound() { }
	protected virtual void RPC_ShowNewRoundInfo() { }
	public virtual void OnHostRoundStart () { }
	protected virtual void RestoreLevel() { }
	protected virtual void GetNewPlayer(string team, bool joinInP) { }
	protected virtual void RPC_GetNewPlayer(string team, bool joinInP) { }
	protected virtual void PoliceWin() { }
	protected virtual void CriminalsWin() { }
	protected virtual void ShowMVP(PhotonPlayer mvp) { }
	protected virtual void AskForCharacter() { }
	protected virtual void SendCharacter(string team, string gender, string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex, PhotonMessageInfo info) { }
}
