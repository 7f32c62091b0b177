/*
 * Lets a player who is out of the round watch the scene through cameras tagged SpectateCamera.
 * While spectating, Update reads the gamepad each frame, steps through the cameras with A and D or
 * the shoulder buttons, and falls back to the first camera when the current one is gone. Spectate
 * rebuilds the camera list on every call. The first time it runs, it switches the HUD to spectate
 * mode and mutes the ragdoll's listener, and then it turns on only the chosen camera and its
 * listener.
 */
using UnityEngine;
using System.Collections.Generic;
using XInputDotNetPure;

public class SpectatorCameraControl : MonoBehaviour {
	List<Camera> spectateCameras;
	public bool spectating;
	int currentSpectateCam;

	PlayerIndex playerIndex;
	GamePadState gamePadState;
	GamePadState prevGamePadState;

	void Awake() {
		spectateCameras = new List<Camera>();
	}
		
	void Update() {
		if(spectating) {
			// The previous state is kept before the new one is read so that button presses can be
			// detected as edges.
			prevGamePadState = gamePadState;
			gamePadState = GamePad.GetState(playerIndex);
			HandleCameraOperation();
			
			// A watched camera whose object was destroyed compares equal to null, or is past the end
			// of the list, so the view falls back to the first camera.
			if (currentSpectateCam >= spectateCameras.Count || spectateCameras[currentSpectateCam] == null) {
				currentSpectateCam = 0;
				Spectate(0);
			}
		}
	}		

	public void InvokeCamera(float time) {
		Invoke("SpectateFirstCamera",time);
	}

	void HandleCameraOperation() {
		// Because && binds tighter than ||, this fires on the key, or when the shoulder button is
		// pressed now but was released last frame, so holding the button moves only one step.
		if(Input.GetKeyDown(KeyCode.A) || gamePadState.Buttons.LeftShoulder == ButtonState.Pressed && prevGamePadState.Buttons.LeftShoulder == ButtonState.Released) {  //A
			// Stepping stops at either end of the list and does not wrap around.
			if (currentSpectateCam > 0) {
				Spectate(--currentSpectateCam);
			}	
		}	
		if (Input.GetKeyDown(KeyCode.D) || gamePadState.Buttons.RightShoulder == ButtonState.Pressed && prevGamePadState.Buttons.RightShoulder == ButtonState.Released) { //D
			if (currentSpectateCam < spectateCameras.Count-1) {
				Spectate(++currentSpectateCam);
			}
		}
	}

	public void RefreshSpectatorCameras() { 
		if (spectateCameras.Count > 0)
			spectateCameras.Clear();
		
		GameObject[] spectateCams = GameObject.FindGameObjectsWithTag("SpectateCamera");
		for (int i = 0; i < spectateCams.Length; i++) {
			spectateCameras.Add(spectateCams[i].GetComponent<Camera>());
		}
	}

	public void SpectateFirstCamera() {
		// Unlike Spectate, this needs GameMaster.myRagdoll to be set.
		GameMaster.myRagdoll.GetComponent<RagdollControl>().DisableCamera();
		currentSpectateCam = 0;
		Spectate(0);
	}

	public void Spectate(int cameraIndex) {		
		// Because the list is rebuilt here, an index refers to the order of the current tag
		// search.
		RefreshSpectatorCameras();

		if (!spectating) {
			GameMaster.hud.ToggleBloodStain(false);
			
			spectating = true;
			GameMaster.hud.ToggleSpectateScreen(true);
			

			if (GameMaster.myRagdoll != null) {
				Camera[] cameras = GameMaster.myRagdoll.transform.GetComponentsInChildren<Camera>(true);
				// Turns off the listener on the ragdoll's first child camera so only one listener
				// stays active.
				cameras[0].GetComponent<AudioListener>().enabled = false;
			}
		}

		TurnOffAllSpectateCameras();
		// An out-of-range index leaves every camera off.
		if (cameraIndex >= spectateCameras.Count) return;
		spectateCameras[cameraIndex].enabled = true;
		spectateCameras[cameraIndex].GetComponent<AudioListener>().enabled = true;

		if (spectateCameras[cameraIndex].GetComponent<SpectatorCamera>()) { 
			GameMaster.hud.SetSpectateText(spectateCameras[cameraIndex].GetComponent<SpectatorCamera>().playerName);
		}
		else {
			// Cameras without a SpectatorCamera are numbered from 1, so index 2 shows "VIEWING
			// CAMERA 3".
			GameMaster.hud.SetSpectateText("VIEWING CAMERA "+(cameraIndex+1));
		}
	}

	public void TurnOffAllSpectateCameras() {
		for (int i = 0; i < spectateCameras.Count; i++) {
			if (spectateCameras[i] != null) {
				if (spectateCameras[i].enabled) {
					spectateCameras[i].enabled = false;
					spectateCameras[i].GetComponent<AudioListener>().enabled = false;
				}
			}
		}
	}
}
