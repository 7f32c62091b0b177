/*
 * Loads saved settings from PlayerPrefs into the menu controls in Start. Each public handler then
 * pushes one control's value into GameMaster or AudioManager and saves it back under the same key,
 * with booleans stored as 0 or 1. Resolution changes are staged: ChangeResolution only parses the
 * chosen size into newWidth and newHeight, and ApplySettings is what calls Screen.SetResolution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

//Class to handle options menu controls
public class Options : MonoBehaviour
{

    //UI controls
    public Toggle aaToggle;
    public Toggle aoToggle;
    public Toggle vsToggle;
    public Toggle vlToggle;
    public Toggle ccToggle;
    public Toggle fullscreenToggle;
    public Slider graphicsSlider;
    public Slider audioSlider;
    public Slider musicSlider;
    public Slider voipSlider;
    public Slider aimSlider;
    public Slider fovSlider;
    public Dropdown aaDropdown;
    public Dropdown resolutionDropdown;

    int newWidth;
    int newHeight;

    //Load PlayerPrefs and setup controls
    void Start()
    {
        // The second argument is the default used when no key is saved, so ambient occlusion
        // starts on (1) and light shafts start off (0).
        aaDropdown.value = PlayerPrefs.GetInt("aa", 1);
        aaDropdown.RefreshShownValue();
        aoToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("ao", 1));
        vsToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("vs", 1));
        vlToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("vl", 0));
        ccToggle.isOn = Convert.ToBoolean(PlayerPrefs.GetInt("cc", 1));
        // graphicsSlider may be unassigned, in which case texture quality is not restored.
        if (graphicsSlider)
        {
            graphicsSlider.value = PlayerPrefs.GetInt("tq", 5);
        }
        audioSlider.value = PlayerPrefs.GetFloat("vol", 0.3f);
        musicSlider.value = PlayerPrefs.GetFloat("mvol", 0.3f);
        voipSlider.value = PlayerPrefs.GetFloat("vvol", 1f);
        aimSlider.value = PlayerPrefs.GetFloat("aim", 4f);
        fovSlider.value = PlayerPrefs.GetInt("fov", 80);

        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(Screen.resolutions[i].width + "x" + Screen.resolutions[i].height + " @" + Screen.resolutions[i].refreshRate + "Hz");
            // Screen.resolutions can repeat the same size and refresh rate, so entries with
            // identical text are skipped and each label appears once.
            bool contains = options.Exists(o => o.text == option.text);

            if (!contains)
            {
                options.Add(option);
            }
        }
        resolutionDropdown.AddOptions(options);

        // Starting from the current size lets ApplySettings keep it when no new resolution was
        // picked.
        newWidth = Screen.width;
        newHeight = Screen.height;
        // The label is built in the same format as the entries so it can be matched by text; if
        // nothing matches, the dropdown keeps its previous value.
        string selectedResolution = newWidth + "x" + newHeight + " @" + Screen.currentResolution.refreshRate + "Hz";

        for (int i = 0; i < resolutionDropdown.options.Count; i++)
        {
            if (selectedResolution == resolutionDropdown.options[i].text) { 
                resolutionDropdown.value = i; break; }
        }
        resolutionDropdown.RefreshShownValue();
        fullscreenToggle.isOn = Screen.fullScreen;
    }
    //Toggle Anti-Aliasing
    public void ToggleAA()
    {
        // Anti-aliasing is applied at once rather than waiting for ApplySettings.
        GameMaster.ToggleAntiAliasing(aaDropdown.value);
        PlayerPrefs.SetInt("aa", aaDropdown.value);
    }
    //Toggle Ambient Occlusion
    public void ToggleAO()
    {
        GameMaster.ambientOcclusion = aoToggle.isOn;
        PlayerPrefs.SetInt("ao", Convert.ToInt32(aoToggle.isOn));
    }
    //Toggle Vsync
    public void ToggleVS()
    {
        GameMaster.ToggleVSync(vsToggle.isOn);
        PlayerPrefs.SetInt("vs", Convert.ToInt32(vsToggle.isOn));
    }
    //Toggle Light Shafts
    public void ToggleVL()
    {
        GameMaster.lightShafts = vlToggle.isOn;
        PlayerPrefs.SetInt("vl", Convert.ToInt32(vlToggle.isOn));
    }
    //Toggle Color Correction
    public void ToggleCC()
    {
        GameMaster.colorCorrection = ccToggle.isOn;
        // The camera's color correction component is switched only when a local player exists;
        // otherwise only the flag is set.
        if (GameMaster.myPlayer != null)
        {
            GameMaster.myPlayer.GetFPSCam().gameObject.GetComponent<ColorCorrectionCurves>().enabled = GameMaster.colorCorrection;
        }
        PlayerPrefs.SetInt("cc", Convert.ToInt32(GameMaster.colorCorrection));
    }
    //Change Resolution
    public void ChangeResolution()
    {
        // For the caption "1920x1080 @60Hz", the split on 'x' gives "1920" and "1080 @60Hz", and
        // the split on '@' gives "1080 ", which int.Parse reads as 1080 because trailing white
        // space is allowed.
        string[] parts = resolutionDropdown.captionText.text.Split('x');
        string[] heightParts = parts[1].Split('@');
        int width = int.Parse(parts[0]);
        int height = int.Parse(heightParts[0]);
        Debug.Log("New Resolution: " + width + "x" + height);
        newWidth = width;
        newHeight = height;
    }
    //Apply Screen Settings
    public void ApplySettings()
    {
        // The staged width and height and the fullscreen toggle are applied together, and the
        // settings file is written afterwards.
        Screen.SetResolution(newWidth, newHeight, fullscreenToggle.isOn);
        Canvas.ForceUpdateCanvases();
        GameMaster.WriteDataToFile();
    }
    //Change texture quality
    public void ChangeTextureQuality()
    {
        // The slider value is truncated to an int. ToggleAA and ToggleAO then rerun, so the
        // current anti-aliasing and ambient occlusion choices are applied again and saved.
        GameMaster.ChangeTextureQuality((int)graphicsSlider.value);
        ToggleAA();
        ToggleAO();
        PlayerPrefs.SetInt("tq", (int)graphicsSlider.value);
    }
    //Change overall volume levels
    public void ChangeMasterAudio()
    {
        AudioManager.masterVolume = audioSlider.value;
        PlayerPrefs.SetFloat("vol", AudioManager.masterVolume);
    }
    //Change music volume levels
    public void ChangeMusicAudio()
    {
        AudioManager.musicVolume = musicSlider.value;
        PlayerPrefs.SetFloat("mvol", AudioManager.musicVolume);
    }
    //Change voip volume levels
    public void ChangeVoipAudio()
    {
        AudioManager.voipVolume = voipSlider.value;
        PlayerPrefs.SetFloat("vvol", AudioManager.voipVolume);
    }
    //Change mouse sensitivity
    public void ChangeAimSensitivity()
    {
        GameMaster.aimSensitivity = aimSlider.value;
        PlayerPrefs.SetFloat("aim", GameMaster.aimSensitivity);
        // The stored value also reaches the live player when one exists.
        if (GameMaster.myPlayer != null)
        {
            GameMaster.myPlayer.SetSensitivity(GameMaster.aimSensitivity);
        }
    }
    //Change Field of View
    public void ChangeFOV()
    {
        // The cast truncates, so a slider value of 80.7 is saved and applied as 80.
        GameMaster.fov = (int)fovSlider.value;
        PlayerPrefs.SetInt("fov", GameMaster.fov);
        if (GameMaster.myPlayer != null)
        {
            GameMaster.myPlayer.GetFPSCam().fieldOfView = GameMaster.fov;
        }
    }
}
