/*
 * Drives a character editor with four preview models, male and female police and male and female
 * criminal, of which one is shown and edited at a time through currentModel. Start copies the
 * saved genders from GameMaster, shows a police model and applies GameMaster's stored parts,
 * textures, accessories and skin to the models. The UI handlers change meshes, textures, skin and
 * accessory renderers on currentModel only, and team or gender changes hide every model and
 * activate one. OnBackClick copies the edited models back into GameMaster, writes all four models
 * to ObscuredPrefs and returns to the main menu; LoadFromFile reads those same keys back into
 * GameMaster.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class EditCharacter : MonoBehaviour {
    public MainMenu menu; // reference to main menu gui script
    
    /// <summary>
    /// Compared only against "Male"; any other value makes OnBackClick and OnChangeGender use the
    /// female police model.
    /// </summary>
    public string currentPoliceGender;
    /// <summary>
    /// Compared only against "Male"; any other value makes OnBackClick and OnChangeGender use the
    /// female criminal model.
    /// </summary>
    public string currentCrimGender;
    /// <summary>
    /// Compared only against "Police"; any other value sends gender and model choices to the
    /// criminal models.
    /// </summary>
    public string currentTeam;

    public CustomModel malePoliceModel; // reference to male model
    public CustomModel femalePoliceModel; // reference to female model
    public CustomModel criminalMaleModel;
    public CustomModel criminalFemaleModel;

    /// <summary>
    /// The one model that every edit handler acts on. Start sets it before any handler can run, and
    /// after that only OnChangeTeam and SetCurrentModel change it.
    /// </summary>
    private CustomModel currentModel; // reference to current model

    // references to toggles: helmet, hat, glasses, armor
    public Toggle helmetToggle;
    public Toggle hatToggle;
    public Toggle glassesToggle;
    public Toggle armorToggle;

    // references to our indexes
    int currentHead, currentBody, currentLegs;

	// Use this for initialization
	void Start () {
        // The editor opens on police with the saved genders; nothing saved counts as male, as the
        // spawned player does.
        currentPoliceGender = GameMaster.myCustomPoliceCharacter.currentGender == "Female" ? "Female" : "Male";
        currentCrimGender = GameMaster.myCustomCriminalCharacter.currentGender == "Female" ? "Female" : "Male";
        currentTeam = "Police";
        // All four models are deactivated first, so only the police model chosen next is visible.
        HideAllModels();
        currentModel = currentPoliceGender == "Male" ? malePoliceModel : femalePoliceModel;
        currentModel.gameObject.SetActive(true);
        // LoadAllAssets reads currentModel, so it must come after the assignment above.
        LoadAllAssets();
        // This branches on GameMaster's own gender strings, not on the two fields set above.
        SetupModels();
	}

    /// <summary>
    /// Reads the saved gender strings under "pgen" and "cgen". It then reads each team's parts from
    /// keys whose prefix follows that gender: "mp" or "fp" for police, "mc" or "fc" for criminals.
    /// A gender that is not exactly "Male", including one never saved, reads the female keys. Only
    /// GameMaster is updated here; the preview models keep their state until SetupModels applies
    /// the data.
    /// </summary>
    public void LoadFromFile() {
        GameMaster.myCustomPoliceCharacter.currentGender = ObscuredPrefs.GetString("pgen");
        if (GameMaster.myCustomPoliceCharacter.currentGender == "Male") {
            GameMaster.myCustomPoliceCharacter.currentHead = ObscuredPrefs.GetInt("mphead");
            GameMaster.myCustomPoliceCharacter.currentBody = ObscuredPrefs.GetInt("mpbody");
            GameMaster.myCustomPoliceCharacter.currentLegs = ObscuredPrefs.GetInt("mplegs");
            GameMaster.myCustomPoliceCharacter.currentHead = ObscuredPrefs.GetInt("mphead");
            GameMaster.myCustomPoliceCharacter.currentSkin = ObscuredPrefs.GetString("mpskin");
            GameMaster.myCustomPoliceCharacter.torsoTex = ObscuredPrefs.GetInt("mpbtex");
            GameMaster.myCustomPoliceCharacter.legTex = ObscuredPrefs.GetInt("mpltex");
            GameMaster.myCustomPoliceCharacter.hasHat = ObscuredPrefs.GetBool("mphat");
            GameMaster.myCustomPoliceCharacter.hasHelmet = ObscuredPrefs.GetBool("mphelm");
            GameMaster.myCustomPoliceCharacter.hasGlasses = ObscuredPrefs.GetBool("mpglass");
            GameMaster.myCustomPoliceCharacter.hasArmor = ObscuredPrefs.GetBool("mparmor");
        } else {
            GameMaster.myCustomPoliceCharacter.currentHead = ObscuredPrefs.GetInt("fphead");
            GameMaster.myCustomPoliceCharacter.currentBody = ObscuredPrefs.GetInt("fpbody");
            GameMaster.myCustomPoliceCharacter.currentLegs = ObscuredPrefs.GetInt("fplegs");
            GameMaster.myCustomPoliceCharacter.currentHead = ObscuredPrefs.GetInt("fphead");
            GameMaster.myCustomPoliceCharacter.currentSkin = ObscuredPrefs.GetString("fpskin");
            GameMaster.myCustomPoliceCharacter.torsoTex = ObscuredPrefs.GetInt("fpbtex");
            GameMaster.myCustomPoliceCharacter.legTex = ObscuredPrefs.GetInt("fpltex");
            GameMaster.myCustomPoliceCharacter.hasHat = ObscuredPrefs.GetBool("fphat");
            GameMaster.myCustomPoliceCharacter.hasHelmet = ObscuredPrefs.GetBool("fphelm");
            GameMaster.myCustomPoliceCharacter.hasGlasses = ObscuredPrefs.GetBool("fpglass");
            GameMaster.myCustomPoliceCharacter.hasArmor = ObscuredPrefs.GetBool("fparmor");
        }
        GameMaster.myCustomCriminalCharacter.currentGender = ObscuredPrefs.GetString("cgen");
        if (GameMaster.myCustomCriminalCharacter.currentGender == "Male")
        {
            GameMaster.myCustomCriminalCharacter.currentHead = ObscuredPrefs.GetInt("mchead");
            GameMaster.myCustomCriminalCharacter.currentBody = ObscuredPrefs.GetInt("mcbody");
            GameMaster.myCustomCriminalCharacter.currentLegs = ObscuredPrefs.GetInt("mclegs");
            GameMaster.myCustomCriminalCharacter.currentHead = ObscuredPrefs.GetInt("mchead");
            GameMaster.myCustomCriminalCharacter.currentSkin = ObscuredPrefs.GetString("mcskin");
            GameMaster.myCustomCriminalCharacter.torsoTex = ObscuredPrefs.GetInt("mcbtex");
            GameMaster.myCustomCriminalCharacter.legTex = ObscuredPrefs.GetInt("mcltex");
            // Criminal accessories are not read back but always cleared, which matches the false
            // values WriteToFile stores for them.
            GameMaster.myCustomCriminalCharacter.hasHat = false;
            GameMaster.myCustomCriminalCharacter.hasHelmet = false;
            GameMaster.myCustomCriminalCharacter.hasGlasses = false;
            GameMaster.myCustomCriminalCharacter.hasArmor = false;
        }
        else
        {
            GameMaster.myCustomCriminalCharacter.currentHead = ObscuredPrefs.GetInt("fchead");
            GameMaster.myCustomCriminalCharacter.currentBody = ObscuredPrefs.GetInt("fcbody");
            GameMaster.myCustomCriminalCharacter.currentLegs = ObscuredPrefs.GetInt("fclegs");
            GameMaster.myCustomCriminalCharacter.currentHead = ObscuredPrefs.GetInt("fchead");
            GameMaster.myCustomCriminalCharacter.currentSkin = ObscuredPrefs.GetString("fcskin");
            GameMaster.myCustomCriminalCharacter.torsoTex = ObscuredPrefs.GetInt("fcbtex");
            GameMaster.myCustomCriminalCharacter.legTex = ObscuredPrefs.GetInt("fcltex");
            GameMaster.myCustomCriminalCharacter.hasHat = false;
            GameMaster.myCustomCriminalCharacter.hasHelmet = false;
            GameMaster.myCustomCriminalCharacter.hasGlasses = false;
            GameMaster.myCustomCriminalCharacter.hasArmor = false;
        }
    }

    /// <summary>
    /// Applies GameMaster's stored character data to one police model and one criminal model, each
    /// chosen by whether its stored gender is exactly "Male"; the other two models are left as they
    /// are. Arm and forearm take the body's mesh index and the torso texture, so the three torso
    /// pieces stay matched.
    /// </summary>
    void SetupModels() {
        if (GameMaster.myCustomPoliceCharacter.currentGender == "Male") {
            malePoliceModel.head.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentHead);
            malePoliceModel.body.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentBody);
            malePoliceModel.arm.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentBody);
            malePoliceModel.forearm.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentBody);
            malePoliceModel.legs.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentLegs);
            malePoliceModel.body.ChangePartTexture(GameMaster.myCustomPoliceCharacter.torsoTex);
            malePoliceModel.arm.ChangePartTexture(GameMaster.myCustomPoliceCharacter.torsoTex);
            malePoliceModel.forearm.ChangePartTexture(GameMaster.myCustomPoliceCharacter.torsoTex);
            malePoliceModel.legs.ChangePartTexture(GameMaster.myCustomPoliceCharacter.legTex);
            malePoliceModel.hat.enabled = GameMaster.myCustomPoliceCharacter.hasHat;
            malePoliceModel.helmet.enabled = GameMaster.myCustomPoliceCharacter.hasHelmet;
            malePoliceModel.glasses.enabled = GameMaster.myCustomPoliceCharacter.hasGlasses;
            malePoliceModel.armor.enabled = GameMaster.myCustomPoliceCharacter.hasArmor;
            // Armor and vest share one flag, as in ToggleArmor.
            malePoliceModel.vest.enabled = GameMaster.myCustomPoliceCharacter.hasArmor;
            malePoliceModel.ChangeSkin(GameMaster.myCustomPoliceCharacter.currentSkin);
        } else {
            femalePoliceModel.head.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentHead);
            femalePoliceModel.body.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentBody);
            femalePoliceModel.arm.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentBody);
            femalePoliceModel.forearm.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentBody);
            femalePoliceModel.legs.ChangeToMesh(GameMaster.myCustomPoliceCharacter.currentLegs);
            femalePoliceModel.body.ChangePartTexture(GameMaster.myCustomPoliceCharacter.torsoTex);
            femalePoliceModel.arm.ChangePartTexture(GameMaster.myCustomPoliceCharacter.torsoTex);
            femalePoliceModel.forearm.ChangePartTexture(GameMaster.myCustomPoliceCharacter.torsoTex);
            femalePoliceModel.legs.ChangePartTexture(GameMaster.myCustomPoliceCharacter.legTex);
            femalePoliceModel.hat.enabled = GameMaster.myCustomPoliceCharacter.hasHat;
            femalePoliceModel.glasses.enabled = GameMaster.myCustomPoliceCharacter.hasGlasses;
            femalePoliceModel.armor.enabled = GameMaster.myCustomPoliceCharacter.hasArmor;
            femalePoliceModel.vest.enabled = GameMaster.myCustomPoliceCharacter.hasArmor;
            femalePoliceModel.ChangeSkin(GameMaster.myCustomPoliceCharacter.currentSkin);
        }
        if (GameMaster.myCustomCriminalCharacter.currentGender == "Male")
        {
            criminalMaleModel.head.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentHead);
            criminalMaleModel.body.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentBody);
            criminalMaleModel.arm.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentBody);
            criminalMaleModel.forearm.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentBody);
            criminalMaleModel.legs.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentLegs);
            criminalMaleModel.body.ChangePartTexture(GameMaster.myCustomCriminalCharacter.torsoTex);
            criminalMaleModel.arm.ChangePartTexture(GameMaster.myCustomCriminalCharacter.torsoTex);
            criminalMaleModel.forearm.ChangePartTexture(GameMaster.myCustomCriminalCharacter.torsoTex);
            criminalMaleModel.legs.ChangePartTexture(GameMaster.myCustomCriminalCharacter.legTex);
            // Criminal models get only meshes, textures and skin here; no accessory renderers are
            // touched.
            criminalMaleModel.ChangeSkin(GameMaster.myCustomCriminalCharacter.currentSkin);
        } else {
            criminalFemaleModel.head.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentHead);
            criminalFemaleModel.body.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentBody);
            criminalFemaleModel.arm.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentBody);
            criminalFemaleModel.forearm.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentBody);
            criminalFemaleModel.legs.ChangeToMesh(GameMaster.myCustomCriminalCharacter.currentLegs);
            criminalFemaleModel.body.ChangePartTexture(GameMaster.myCustomCriminalCharacter.torsoTex);
            criminalFemaleModel.arm.ChangePartTexture(GameMaster.myCustomCriminalCharacter.torsoTex);
            criminalFemaleModel.forearm.ChangePartTexture(GameMaster.myCustomCriminalCharacter.torsoTex);
            criminalFemaleModel.legs.ChangePartTexture(GameMaster.myCustomCriminalCharacter.legTex);
            criminalFemaleModel.ChangeSkin(GameMaster.myCustomCriminalCharacter.currentSkin);
        }
    }

    /// <summary>
    /// Writes all four models, not only the selected ones, so edits to the model of the other
    /// gender are kept as well. Only the two genders come from GameMaster, which is why OnBackClick
    /// updates them first. Each key is a gender letter, a team letter and a part name, the same
    /// keys LoadFromFile reads. Arm and forearm are not stored, because SetupModels restores them
    /// from the body values.
    /// </summary>
    void WriteToFile() {
        ObscuredPrefs.SetString("pgen", GameMaster.myCustomPoliceCharacter.currentGender);
        ObscuredPrefs.SetString("cgen", GameMaster.myCustomCriminalCharacter.currentGender);
        // male police
        ObscuredPrefs.SetInt("mphead", malePoliceModel.head.currentMesh);
        ObscuredPrefs.SetInt("mpbody", malePoliceModel.body.currentMesh);
        ObscuredPrefs.SetInt("mplegs", malePoliceModel.legs.currentMesh);
        ObscuredPrefs.SetInt("mpbtex", malePoliceModel.body.currentTex);
        ObscuredPrefs.SetInt("mpltex", malePoliceModel.legs.currentTex);
        // Accessory values are the renderers' enabled flags, read straight from the model.
        ObscuredPrefs.SetBool("mphat", malePoliceModel.hat.enabled);
        ObscuredPrefs.SetBool("mphelm", malePoliceModel.helmet.enabled);
        ObscuredPrefs.SetBool("mpglass", malePoliceModel.glasses.enabled);
        ObscuredPrefs.SetBool("mparmor", malePoliceModel.armor.enabled);
        ObscuredPrefs.SetString("mpskin", malePoliceModel.currentSkin);
        // female police
        ObscuredPrefs.SetInt("fphead", femalePoliceModel.head.currentMesh);
        ObscuredPrefs.SetInt("fpbody", femalePoliceModel.body.currentMesh);
        ObscuredPrefs.SetInt("fplegs", femalePoliceModel.legs.currentMesh);
        ObscuredPrefs.SetInt("fpbtex", femalePoliceModel.body.currentTex);
        ObscuredPrefs.SetInt("fpltex", femalePoliceModel.legs.currentTex);
        ObscuredPrefs.SetBool("fphat", femalePoliceModel.hat.enabled);
        // The female police helmet is stored as false whatever the model shows, the same value
        // OnBackClick puts in GameMaster.
        ObscuredPrefs.SetBool("fphelm", false);
        ObscuredPrefs.SetBool("fpglass", femalePoliceModel.glasses.enabled);
        ObscuredPrefs.SetBool("fparmor", femalePoliceModel.armor.enabled);
        ObscuredPrefs.SetString("fpskin", femalePoliceModel.currentSkin);
        // male criminal
        ObscuredPrefs.SetInt("mchead", criminalMaleModel.head.currentMesh);
        ObscuredPrefs.SetInt("mcbody", criminalMaleModel.body.currentMesh);
        ObscuredPrefs.SetInt("mclegs", criminalMaleModel.legs.currentMesh);
        ObscuredPrefs.SetInt("mcbtex", criminalMaleModel.body.currentTex);
        ObscuredPrefs.SetInt("mcltex", criminalMaleModel.legs.currentTex);
        // Criminal accessory keys are always written as false.
        ObscuredPrefs.SetBool("mchat", false);
        ObscuredPrefs.SetBool("mchelm", false);
        ObscuredPrefs.SetBool("mcglass", false);
        ObscuredPrefs.SetBool("mcarmor", false);
        ObscuredPrefs.SetString("mcskin", criminalMaleModel.currentSkin);
        // female criminal
        ObscuredPrefs.SetInt("fchead", criminalFemaleModel.head.currentMesh);
        ObscuredPrefs.SetInt("fcbody", criminalFemaleModel.body.currentMesh);
        ObscuredPrefs.SetInt("fclegs", criminalFemaleModel.legs.currentMesh);
        ObscuredPrefs.SetInt("fcbtex", criminalFemaleModel.body.currentTex);
        ObscuredPrefs.SetInt("fcltex", criminalFemaleModel.legs.currentTex);
        ObscuredPrefs.SetBool("fchat", false);
        ObscuredPrefs.SetBool("fchelm", false);
        ObscuredPrefs.SetBool("fcglass", false);
        ObscuredPrefs.SetBool("fcarmor", false);
        ObscuredPrefs.SetString("fcskin", criminalFemaleModel.currentSkin);
    }

    /// <summary>
    /// Back button
    /// </summary>
    public void OnBackClick() {
        // save values
        if (currentPoliceGender == "Male") {
            // Only the police model of the selected gender is copied into GameMaster. Its torso
            // texture comes from the body alone, and ChangeTorsoColor keeps that value equal to
            // the arm's and forearm's.
            GameMaster.myCustomPoliceCharacter.currentHead = malePoliceModel.head.currentMesh;
            GameMaster.myCustomPoliceCharacter.currentBody = malePoliceModel.body.currentMesh;
            GameMaster.myCustomPoliceCharacter.currentLegs = malePoliceModel.legs.currentMesh;
            GameMaster.myCustomPoliceCharacter.currentGender = currentPoliceGender;
            GameMaster.myCustomPoliceCharacter.currentSkin = malePoliceModel.currentSkin;
            GameMaster.myCustomPoliceCharacter.hasArmor = malePoliceModel.armor.enabled;
            GameMaster.myCustomPoliceCharacter.hasGlasses = malePoliceModel.glasses.enabled;
            GameMaster.myCustomPoliceCharacter.hasHat = malePoliceModel.hat.enabled;
            GameMaster.myCustomPoliceCharacter.hasHelmet = malePoliceModel.helmet.enabled;
            GameMaster.myCustomPoliceCharacter.torsoTex = malePoliceModel.body.currentTex;
            GameMaster.myCustomPoliceCharacter.legTex = malePoliceModel.legs.currentTex;
        } else {
            GameMaster.myCustomPoliceCharacter.currentHead = femalePoliceModel.head.currentMesh;
            GameMaster.myCustomPoliceCharacter.currentBody = femalePoliceModel.body.currentMesh;
            GameMaster.myCustomPoliceCharacter.currentLegs = femalePoliceModel.legs.currentMesh;
            GameMaster.myCustomPoliceCharacter.currentGender = currentPoliceGender;
            GameMaster.myCustomPoliceCharacter.currentSkin = femalePoliceModel.currentSkin;
            GameMaster.myCustomPoliceCharacter.hasArmor = femalePoliceModel.armor.enabled;
            GameMaster.myCustomPoliceCharacter.hasGlasses = femalePoliceModel.glasses.enabled;
            GameMaster.myCustomPoliceCharacter.hasHat = femalePoliceModel.hat.enabled;
            GameMaster.myCustomPoliceCharacter.hasHelmet = false; // females can't have helmets
            GameMaster.myCustomPoliceCharacter.torsoTex = femalePoliceModel.body.currentTex;
            GameMaster.myCustomPoliceCharacter.legTex = femalePoliceModel.legs.currentTex;
        }
        // Criminal accessories are always cleared here, whatever the criminal model shows.
        if (currentCrimGender == "Male")
        {
            GameMaster.myCustomCriminalCharacter.currentHead = criminalMaleModel.head.currentMesh;
            GameMaster.myCustomCriminalCharacter.currentBody = criminalMaleModel.body.currentMesh;
            GameMaster.myCustomCriminalCharacter.currentLegs = criminalMaleModel.legs.currentMesh;
            GameMaster.myCustomCriminalCharacter.currentGender = currentCrimGender;
            GameMaster.myCustomCriminalCharacter.currentSkin = criminalMaleModel.currentSkin;
            GameMaster.myCustomCriminalCharacter.hasArmor = false;
            GameMaster.myCustomCriminalCharacter.hasGlasses = false;
            GameMaster.myCustomCriminalCharacter.hasHat =  false;
            GameMaster.myCustomCriminalCharacter.hasHelmet = false; 
            GameMaster.myCustomCriminalCharacter.torsoTex = criminalMaleModel.body.currentTex;
            GameMaster.myCustomCriminalCharacter.legTex = criminalMaleModel.legs.currentTex;
        }
        else
        {
            GameMaster.myCustomCriminalCharacter.currentHead = criminalFemaleModel.head.currentMesh;
            GameMaster.myCustomCriminalCharacter.currentBody = criminalFemaleModel.body.currentMesh;
            GameMaster.myCustomCriminalCharacter.currentLegs = criminalFemaleModel.legs.currentMesh;
            GameMaster.myCustomCriminalCharacter.currentGender = currentCrimGender;
            GameMaster.myCustomCriminalCharacter.currentSkin = criminalFemaleModel.currentSkin;
            GameMaster.myCustomCriminalCharacter.hasArmor = false;
            GameMaster.myCustomCriminalCharacter.hasGlasses = false;
            GameMaster.myCustomCriminalCharacter.hasHat = false;
            GameMaster.myCustomCriminalCharacter.hasHelmet = false;
            GameMaster.myCustomCriminalCharacter.torsoTex = criminalFemaleModel.body.currentTex;
            GameMaster.myCustomCriminalCharacter.legTex = criminalFemaleModel.legs.currentTex;
        }
        // Must follow the copies above, because WriteToFile takes the two gender strings from
        // GameMaster; calling it first would store the genders from before this edit.
        WriteToFile();
        // move back to main menu
        menu.ReturnToMenu();
    }

    public void OnChangeSkin(string _skin) {
        // Applies the skin to the selected model only; the other three models are unaffected.
        currentModel.ChangeSkin(_skin);
    }

    /// <summary>
    /// Sets the current model
    /// </summary>
    void SetCurrentModel(CustomModel _model) {
        // Does not hide any other model; its only caller, OnChangeGender, hides all four models
        // first, so this model ends up the only active one.
        _model.gameObject.SetActive(true);
        currentModel = _model;
    }

    /// <summary>
    /// Records the gender on the team being edited and activates the matching model; any value
    /// other than "Male" picks the female one. For example, team "Police" with "Female" hides all
    /// four models, stores "Female" in currentPoliceGender and makes femalePoliceModel current.
    /// </summary>
    public void OnChangeGender(string _newGender) {
        HideAllModels();
        if (currentTeam == "Police")
        {
            currentPoliceGender = _newGender;
        }
        else
        {
            currentCrimGender = _newGender;
        }
        if (_newGender == "Male") {
            if (currentTeam == "Police") {
                SetCurrentModel(malePoliceModel);
            }
            else
            {
                SetCurrentModel(criminalMaleModel);
            }
        } else {
            if (currentTeam == "Police") {
                SetCurrentModel(femalePoliceModel);
            }
            else 
            {
                SetCurrentModel(criminalFemaleModel);
            }
        }
        // Refreshes which accessory toggles are shown, since the new model may lack some
        // renderers.
        LoadAllAssets();
    }

    /// <summary>
    /// Switching team shows that team's model in the gender it has, through OnChangeGender, which
    /// hides and activates the models again.
    /// </summary>
    public void OnChangeTeam(string _team) {
        HideAllModels();
        currentTeam = _team;
        if (currentTeam == "Police")
        {
            // The male model is activated here and made current, then replaced by the
            // OnChangeGender call below. With team "Criminal" and currentCrimGender "Female",
            // criminalMaleModel is activated here, then hidden again while criminalFemaleModel
            // becomes current.
            malePoliceModel.gameObject.SetActive(true);
            currentModel = malePoliceModel;
        }
        else 
        {
            criminalMaleModel.gameObject.SetActive(true);
            currentModel = criminalMaleModel;
        }
        // Keeps this team's gender and selects its model of that gender.
        OnChangeGender(currentTeam == "Police" ? currentPoliceGender : currentCrimGender);
        // Runs after currentModel has its final value, so the toggles match the model left active.
        LoadAllAssets();
    }
    /// <summary>
    /// Changes the model's torso color
    /// </summary>
    /// <param name="i"></param>
    public void ChangeTorsoColor(int i) {
        // The same texture index goes to body, arm and forearm so the torso pieces match;
        // OnBackClick and WriteToFile read only the body's index.
        currentModel.body.ChangePartTexture(i);
        currentModel.arm.ChangePartTexture(i);
        currentModel.forearm.ChangePartTexture(i);
    }

    /// <summary>
    /// Changes the model's leg color
    /// </summary>
    /// <param name="i"></param>
    public void ChangeLegColor(int i) {
        // The leg texture is saved as legs.currentTex.
        currentModel.legs.ChangePartTexture(i);
    }

    /// <summary>
    /// shows the models head
    /// </summary>
    public void OnChangeHeadLeft() {
        // The head index that gets saved is head.currentMesh after this step.
        currentModel.head.PreviousMesh();
    }

    /// <summary>
    /// shows the models right head
    /// </summary>
    public void OnChangeHeadRight() {
        currentModel.head.NextMesh();
    }

    /// <summary>
    /// shows the models body
    /// </summary>
    public void OnChangeBodyLeft() {
        // Body, arm and forearm step together so they keep one mesh index; SetupModels restores
        // all three from the body value.
        currentModel.body.PreviousMesh();
        currentModel.arm.PreviousMesh();
        currentModel.forearm.PreviousMesh();
    }

    public void OnChangeBodyRight() {
        // Same as OnChangeBodyLeft in the other direction; the three parts must stay in step.
        currentModel.body.NextMesh();
        currentModel.arm.NextMesh();
        currentModel.forearm.NextMesh();
    }

    /// <summary>
    /// shows the models leg
    /// </summary>
    public void OnChangeLegsLeft() {
        currentModel.legs.PreviousMesh();
    }

    /// <summary>
    /// shows the models legs
    /// </summary>
    public void OnChangeLegsRight() {
        // The leg mesh index is saved as legs.currentMesh.
        currentModel.legs.NextMesh();
    }

    /// <summary>
    /// Toggles helmet on/off
    /// </summary>
    public void ToggleHelmet() {
        // Copies the UI toggle's state instead of flipping the renderer, so the renderer matches
        // what the toggle shows.
        currentModel.helmet.enabled = helmetToggle.isOn;
    }

    /// <summary>
    /// Toggles hat on/off
    /// </summary>
    public void ToggleHat() {
        currentModel.hat.enabled = hatToggle.isOn;
    }

    /// <summary>
    /// Toggles glasses on/off
    /// </summary>
    public void ToggleGlasses() {
        currentModel.glasses.enabled = glassesToggle.isOn;
    }

    /// <summary>
    /// Toggles armor on/off
    /// </summary>
    public void ToggleArmor() {
        currentModel.armor.enabled = armorToggle.isOn;
        // The vest follows the armor flag, as it does in SetupModels, although only the armor's
        // state is saved.
        currentModel.vest.enabled = armorToggle.isOn;
    }

    /// <summary>
    /// Loads all available customizations, and toggles button off if there are none
    /// </summary>
    void LoadAllAssets() {
        // When the current model has no renderer for an accessory, its toggle is hidden, so that
        // accessory can't be switched on that model.
        helmetToggle.gameObject.SetActive(currentModel.helmet != null);
        glassesToggle.gameObject.SetActive(currentModel.glasses != null);
        hatToggle.gameObject.SetActive(currentModel.hat != null);
        armorToggle.gameObject.SetActive(currentModel.armor != null);
    }

    /// <summary>
    /// Hides all models
    /// </summary>
    void HideAllModels() {
        // Callers then activate exactly one model.
        malePoliceModel.gameObject.SetActive(false);
        femalePoliceModel.gameObject.SetActive(false);
        criminalMaleModel.gameObject.SetActive(false);
        criminalFemaleModel.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
	    
	}
}
