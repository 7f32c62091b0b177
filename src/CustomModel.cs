/*
 * Customizes a character made of BodyPart components, each a SkinnedMeshRenderer that swaps among
 * its own meshes and textures and splits skin and clothing across two material slots. BodyPart
 * stores the chosen mesh, clothing texture and last skin texture, and HandleCurrentMesh reapplies
 * them after each change. CustomModel, looked up on each part's parent, maps a skin name to a
 * texture, sends it to all five parts and reports which accessory renderers are shown.
 */
using UnityEngine;
using System.Collections.Generic;


public class BodyPart : MonoBehaviour {
	SkinnedMeshRenderer skinMesh;
	public List<Mesh> customMeshes;
	/// <summary>
	/// Indexed by mesh, parallel to customMeshes; a mesh without skin gets the clothing texture in
	/// both slots.
	/// </summary>
	public bool[] hasSkinShowing;
	/// <summary>
	/// True puts skin in slot 1 and clothing in slot 0; false swaps them.
	/// </summary>
	public bool[] useSecondMaterialForSkin;
	public Texture2D[] customTextures;
	public int currentTex;
	Texture2D currentSkinTex;
	public int currentMesh = 0;
	
	void Awake(){
		skinMesh = GetComponent<SkinnedMeshRenderer>();
	}

	/// <summary>
	/// Stops at the last mesh without wrapping: with three meshes and currentMesh 2, the index
	/// stays 2, yet textures are still reapplied.
	/// </summary>
	public void NextMesh(){
		if(currentMesh < customMeshes.Count - 1){
			currentMesh++;
			skinMesh.sharedMesh = customMeshes[currentMesh];
		}
		HandleCurrentMesh();
	}

	public void HandleCurrentMesh(){
		// With no skin showing, both material slots get the clothing texture. Otherwise the last
		// skin tone is reapplied, so switching meshes keeps the chosen skin; before any is chosen
		// the model's default, white, is shown.
		if(!hasSkinShowing[currentMesh]){
			skinMesh.materials[0].mainTexture = customTextures[currentTex];
			skinMesh.materials[1].mainTexture = customTextures[currentTex];
		}else{
			ChangeSkinTexture(currentSkinTex != null ? currentSkinTex : transform.parent.GetComponent<CustomModel>().whiteSkinTexture);
		}
	}
	public void PreviousMesh(){
		if(currentMesh > 0){
			currentMesh--;
			skinMesh.sharedMesh = customMeshes[currentMesh];	
		}
		HandleCurrentMesh();
	}

	public void ChangeToMesh(int i){
		currentMesh = i;
		// Fetches the renderer itself so this works even before Awake has run.
		skinMesh = GetComponent<SkinnedMeshRenderer>();
		skinMesh.sharedMesh = customMeshes[i];
		HandleCurrentMesh();
	}

	public void ChangeTexture(int i){
		// Writes the clothing slot without updating currentTex, so the next HandleCurrentMesh
		// restores the stored texture.
		if(useSecondMaterialForSkin[currentMesh]){
			skinMesh.materials[0].mainTexture = customTextures[i];
		}else{
			skinMesh.materials[1].mainTexture = customTextures[i];
		}
	}
	public void ChangePartTexture(int i){
		currentTex = i;
		HandleCurrentMesh();
	}

	public void ChangeSkinTexture(Texture2D skinTexture){
		// Stored even for skinless meshes, so it appears once a skin-showing mesh is chosen.
		currentSkinTex = skinTexture;
		if(hasSkinShowing[currentMesh] == true){
			if(useSecondMaterialForSkin[currentMesh]){
				skinMesh.materials[0].mainTexture = customTextures[currentTex];
				skinMesh.materials[1].mainTexture = skinTexture;
			}else{
				skinMesh.materials[0].mainTexture = skinTexture;
				skinMesh.materials[1].mainTexture = customTextures[currentTex];
			}
		}
	}
}

public class CustomModel : MonoBehaviour {

	public BodyPart head;
	public BodyPart arm;
	public BodyPart forearm;
	public BodyPart body;
	public BodyPart legs;

	public SkinnedMeshRenderer helmet;
	public SkinnedMeshRenderer hat;
	public SkinnedMeshRenderer glasses;
	public SkinnedMeshRenderer armor;
	public SkinnedMeshRenderer vest;

	public Texture2D whiteSkinTexture;
	public Texture2D blackSkinTexture;
	public Texture2D asianSkinTexture;
	public Texture2D hispanicSkinTexture;
	public string currentSkin = "White";

	/// <summary>
	/// These return false when the renderer is unassigned, otherwise whether it is enabled.
	/// </summary>
	public bool HasArmor(){
		if(armor != null){
			return armor.enabled;
		}
		return false;
	}
	public bool HasHat(){
		if(hat != null){
			return hat.enabled;
		}
		return false;
	}
	public bool HasGlasses(){
		if(glasses != null){
			return glasses.enabled;
		}
		return false;
	}
	
	public bool HasHelmet(){
		if(helmet != null){
			return helmet.enabled;
		}
		return false;
	}

	/// <summary>
	/// An unmatched name is still stored in currentSkin but changes no texture.
	/// </summary>
	public void ChangeSkin(string _skin){
		currentSkin = _skin;
		switch(_skin){
			case "White":
				AssignSkinTexture(whiteSkinTexture);
				break;
			case "Black":
				AssignSkinTexture(blackSkinTexture);
				break;
			case "Asian":
				AssignSkinTexture(asianSkinTexture);
				break;
			case "Hispanic":
				AssignSkinTexture(hispanicSkinTexture);
				break;
		}
	}
	
	Texture2D ReplaceColorOnTexture(Texture2D _tex, Color32 colorToReplace, Color32 newColor){
		Texture2D newTex = new Texture2D(_tex.width, _tex.height);
		newTex.SetPixels(_tex.GetPixels());
		Color[] pixels = _tex.GetPixels();
		
		for(int i = 0; i < pixels.Length; i++){
			if (pixels[i] == colorToReplace){
				pixels[i] = newColor;
			}
		}
		
		newTex.SetPixels(pixels);
		newTex.Apply();
    
		return newTex;
	}
	
	void AssignSkinTexture(Texture2D _tex){
		head.ChangeSkinTexture(_tex);
		body.ChangeSkinTexture(_tex);
		arm.ChangeSkinTexture(_tex);
		forearm.ChangeSkinTexture(_tex);
		legs.ChangeSkinTexture(_tex);
	}
}
