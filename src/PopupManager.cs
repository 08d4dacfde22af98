/*
 * Drives the setting popup's panels and the notice popups opened from them. Each panel is an entry
 * of info.SettingMenu that is made active, faded in by playing its TweenAlpha from 0 to 1 over 0.2
 * s, and pushed onto Global.loadedObjects. The close and back handlers fade the same panel from 1
 * to 0, start FadePopup to deactivate it after the same 0.2 s, and pop the last list entry, so
 * opens and closes must pair in stack order. Options and SetGraphicQuality paint on/off buttons
 * from global sound, recording, push and resolution settings, while the share and Facebook
 * handlers grant a gem reward guarded by saved flags. Notice and question popups are built from
 * prefabs by OpenPopup and join the loaded-object list of the active scene.
 */
using System;
using System.Text;
using UnityEngine;
using SA.Common.Models;
using SA.Common.Pattern;
using System.Collections;
using System.Collections.Generic;

public partial class PopupManager : MonoBehaviour {
    #region Setting Method
    // Setting Popup Fade Out & Close
    public void LanguageClose(PopupInformation info)
    {
        // Touch Sound Setting
        if(Global.isSFX)
            Global.SFX.PlayOneShot(SoundManager.audioResource[46]);

        // Find Current Popup and Fade Out Animation Setting
        info.Setting_btn_LanguageClose.enabled = false;
        // The close button was disabled just above, so a second tap during the 0.2 s fade cannot
        // start another fade and pop a second Global.loadedObjects entry; the matching open
        // handler must enable it again.
        info.SettingMenu[4].GetComponent<TweenAlpha>().from = 1.0f;
        info.SettingMenu[4].GetComponent<TweenAlpha>().to = 0.0f;
        info.SettingMenu[4].GetComponent<TweenAlpha>().duration = 0.2f;
        // ResetToBeginning rewinds the tween to its new from value (1), since the same TweenAlpha
        // was last left at the end of a 0 to 1 fade-in.
        info.SettingMenu[4].GetComponent<TweenAlpha>().ResetToBeginning();

        // Enable to Play Fade Out Animation
        info.SettingMenu[4].GetComponent<TweenAlpha>().enabled = true;

        // Method Copy Register
        StartCoroutine(FadePopup(0.2f, info.SettingMenu[4]));

        // Remove Recent Add Load Object Index
        Global.loadedObjects.RemoveAt(Global.loadedObjects.Count - 1);
    }

    // Select Story Chapter Setting
    public void SelectStoryChapter(PopupInformation info)
    {
        // Re-enables the close button that StoryClose disables, then pushes panel 5 so that
        // StoryClose's RemoveAt(Count - 1) pops exactly this entry.
        info.Setting_btn_StoryClose.enabled = true;

        // Setting Story Chapter Popup
        Global.loadedObjects.Add(info.SettingMenu[5]);
        // The panel is activated before its tween is enabled, because components on an inactive
        // GameObject do not update and the fade would not play.
        info.SettingMenu[5].SetActive(true);
        info.SettingMenu[5].GetComponent<TweenAlpha>().from = 0.0f;
        info.SettingMenu[5].GetComponent<TweenAlpha>().to = 1.0f;
        info.SettingMenu[5].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[5].GetComponent<TweenAlpha>().ResetToBeginning();
        info.SettingMenu[5].GetComponent<TweenAlpha>().enabled = true;
    }

    // Story Chapter Select Close
    public void StoryClose(PopupInformation info)
    {
        // Touch Sound Setting
        if(Global.isSFX)
            Global.SFX.PlayOneShot(SoundManager.audioResource[46]);

        // Find Current Popup and Fade Out Animation Setting
        info.Setting_btn_StoryClose.enabled = false;
        // Reverses the tween that SelectStoryChapter set on panel 5, using the same 0.2 s that
        // FadePopup waits, so the panel is deactivated as it reaches alpha 0.
        info.SettingMenu[5].GetComponent<TweenAlpha>().from = 1.0f;
        info.SettingMenu[5].GetComponent<TweenAlpha>().to = 0.0f;
        info.SettingMenu[5].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[5].GetComponent<TweenAlpha>().ResetToBeginning();

        // Enable to Play Fade Out Animation
        info.SettingMenu[5].GetComponent<TweenAlpha>().enabled = true;

        // Method Copy Register
        StartCoroutine(FadePopup(0.2f, info.SettingMenu[5]));

        // Remove Recent Add Load Object Index
        Global.loadedObjects.RemoveAt(Global.loadedObjects.Count - 1);
    }

    // Move Setting Popup To Option Popup
    public void SettingBackButton(PopupInformation info)
    {
        // Method Copy Register
        info.Setting_btn_OptionBack.GetComponent<ButtonSFX>().OnClick();

        // Unlike the other close handlers this one names no panel: it fades whatever is last in
        // Global.loadedObjects, for example panel 2 right after Options pushed it. The tap goes to
        // the button's ButtonSFX component instead of the Global.isSFX check, and an empty list
        // makes the Count - 1 index throw.
        info.Setting_btn_OptionBack.enabled = false;
        Global.loadedObjects[Global.loadedObjects.Count - 1].GetComponent<TweenAlpha>().from = 1.0f;
        Global.loadedObjects[Global.loadedObjects.Count - 1].GetComponent<TweenAlpha>().to = 0.0f;
        Global.loadedObjects[Global.loadedObjects.Count - 1].GetComponent<TweenAlpha>().duration = 0.2f;
        Global.loadedObjects[Global.loadedObjects.Count - 1].GetComponent<TweenAlpha>().ResetToBeginning();

        // Enable to Play Fade Out Animation
        Global.loadedObjects[Global.loadedObjects.Count - 1].GetComponent<TweenAlpha>().enabled = true;

        // Method Copy Register
        StartCoroutine(FadePopup(0.2f, Global.loadedObjects[Global.loadedObjects.Count - 1]));

        // Remove Recent Add Load Object Index
        Global.loadedObjects.RemoveAt(Global.loadedObjects.Count - 1);
    }

    // Fade Out Current Popup Coroutine
    IEnumerator FadePopup(float time, GameObject parent)
    {
        // Waits as long as the fade tween runs, then deactivates the panel. If the same panel is
        // reopened before the wait ends, this coroutine still sets it inactive when the wait is
        // over.
        yield return new WaitForSeconds(time);
        parent.SetActive(false);
    }

    // Change Current User Name
    public void ChangeUserName(UIInput input)
    {
        // Setting isSelected on the NGUI input gives it focus, so typed text goes into this field.
        input.isSelected = true;
    }

    // Update Current User Name
    public void SetUserName(PopupInformation info)
    {
        // If User Name Something Length Update Current User Name
        if (info.UserName.value.Length > 0)
        {
            // Any name with length above 0 is taken, including one made only of spaces; an empty
            // field falls through to NoticeNameLength and changes nothing.
            info.Setting_txt_ProfileID.text = info.UserName.value;

            Global.userData.username = info.UserName.value;

            // The new name is written to the user record in the database, which is keyed by the
            // string form of the player's UUID.
            Singleton<DBHelper>.Instance.UpdateUser(Global.userData, Data.pData.GetUUID().ToString());

            // If Current Scene is Game Scene, Update Map Lists
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("GameScene"))
            {
                // In GameScene the top entry of GameEngine.loadedObjects is handed to Back before
                // the map list is published again, so that list must hold at least one entry
                // there.
                GameEngine.engine.Back(GameEngine.loadedObjects[GameEngine.loadedObjects.Count - 1]);
                GameEngine.engine.PublishMap();
            }
        }
        // User Name Nothing Length then Notice Case
        else
            NoticeNameLength();
    }

    // Select Country Change Setting
    public void ChangeCountry(PopupInformation info)
    {
        // Works like SelectStoryChapter with panel 6: re-enables the close button CountryClose
        // disables and pushes the panel so CountryClose can pop it.
        info.Setting_btn_CountryClose.enabled = true;

        // Setting Country Change Popup
        Global.loadedObjects.Add(info.SettingMenu[6]);
        info.SettingMenu[6].SetActive(true);
        info.SettingMenu[6].GetComponent<TweenAlpha>().from = 0.0f;
        info.SettingMenu[6].GetComponent<TweenAlpha>().to = 1.0f;
        info.SettingMenu[6].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[6].GetComponent<TweenAlpha>().ResetToBeginning();
        info.SettingMenu[6].GetComponent<TweenAlpha>().enabled = true;
    }

    // Country Select Close
    public void CountryClose(PopupInformation info)
    {
        // Touch Sound Setting
        if(Global.isSFX)
            Global.SFX.PlayOneShot(SoundManager.audioResource[46]);

        // Find Current Popup and Fade Out Animation Setting
        info.Setting_btn_CountryClose.enabled = false;
        // Mirrors ChangeCountry on panel 6: fade from 1 to 0 over 0.2 s, deactivate through
        // FadePopup, and pop the top list entry.
        info.SettingMenu[6].GetComponent<TweenAlpha>().from = 1.0f;
        info.SettingMenu[6].GetComponent<TweenAlpha>().to = 0.0f;
        info.SettingMenu[6].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[6].GetComponent<TweenAlpha>().ResetToBeginning();

        // Enable to Play Fade Out Animation
        info.SettingMenu[6].GetComponent<TweenAlpha>().enabled = true;

        // Method Copy Register
        StartCoroutine(FadePopup(0.2f, info.SettingMenu[6]));

        // Remove Recent Add Load Object Index
        Global.loadedObjects.RemoveAt(Global.loadedObjects.Count - 1);
    }

    // Select Setting Profile Button To Move Profile
    public void Profile(PopupInformation info)
    {
        // GetCreateMaps runs first so that Global.createMaps holds the current count when it is
        // written to totalCreateMaps at the end of this method.
        Global.GetCreateMaps();

        // Global.Language is 1-based, so language 1 picks Global.Fonts[0]; a language of 0 or
        // beyond the font list would index out of range.
        info.Setting_txt_ProfileID.bitmapFont = Global.Fonts[Global.Language - 1];
        info.totalCustomMapStars.bitmapFont   = Global.Fonts[Global.Language - 1];
        info.totalCreateMaps.bitmapFont       = Global.Fonts[Global.Language - 1];

        info.Setting_txt_ProfileID.text = Global.userData.username;
        info.CountryFlag.spriteName     = Global.userData.country;

        info.Setting_btn_ProfileBack.enabled = true;
        // Panels 1, 2 and 3 are shown one at a time: the profile panel is pushed and the other two
        // are hidden, but their list entries, if any, are not popped here.
        Global.loadedObjects.Add(info.SettingMenu[1]);
        info.SettingMenu[1].SetActive(true);
        info.SettingMenu[2].SetActive(false);
        info.SettingMenu[3].SetActive(false);
        info.SettingMenu[1].GetComponent<TweenAlpha>().from = 0.0f;
        info.SettingMenu[1].GetComponent<TweenAlpha>().to = 1.0f;
        info.SettingMenu[1].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[1].GetComponent<TweenAlpha>().ResetToBeginning();
        info.SettingMenu[1].GetComponent<TweenAlpha>().enabled = true;

        // Each statistic is read from the playData dictionary by key and shown with ToString; a
        // missing key would throw.
        info.totalRetry.text = Data.pData.playData["TotalRetries"].ToString();
        info.totalGetStars.text = Data.pData.playData["StarsCollected"].ToString();

        // TotalPlayed is in seconds and shown as total hours, minutes and seconds. For example,
        // 90061 s (1 d 1 h 1 m 1 s) shows as "25h:01m:01s".
        TimeSpan t = TimeSpan.FromSeconds(Data.pData.playData["TotalPlayed"]);
        info.totalPlayTime.text = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", (int)t.TotalHours, t.Minutes, t.Seconds);
        info.totalClearStage.text = Data.pData.playData["TotalStagesCleared"].ToString();
        info.totalCreateMaps.text = Global.createMaps.ToString();
        info.totalCustomMapStars.text = Global.userData.star.ToString();
    }
    
    // Select Setting Options Button To Move Option
    public void Options(PopupInformation info)
    {
        // Rebuilds the whole option panel from current global state each time it opens, so it also
        // serves RefreshSetting after a login change.
        info.Setting_txt_UserInformation.bitmapFont = Global.Fonts[Global.Language - 1];
        info.Setting_txt_Version.bitmapFont         = Global.Fonts[Global.Language - 1];

        // The version label is a localized prefix from Global.Strings followed by
        // Application.version.
        info.Setting_txt_Version.text = Global.Strings[0][53] + Application.version;

        // Login Check
        if (Global.pTP_GPS.isLogin)
            info.Setting_txt_UserInformation.text = Global.Strings[0][43] + ((GooglePlayGames.PlayGamesPlatform)Social.Active).GetUserDisplayName() + "      " + Global.Strings[0][44] + Data.pData.GetUUID();
        else
            info.Setting_txt_UserInformation.text = Global.Strings[0][44] + Data.pData.GetUUID().ToString();

        // SetLanguageFlag and the switch below both read Global.Language, so the flag and the
        // language name stay in step.
        SetLanguageFlag(info);

        // The restore button is shown again and the restored marker hidden each time the panel
        // opens, resetting any earlier restore display.
        info.Setting_btn_OptionBack.enabled = true;
        info.RestoreButton.SetActive(true);
        info.Restored.SetActive(false);
        info.RestoreButton.transform.FindChild("txt_On").gameObject.SetActive(true);

        // Panel 2 is pushed on every call; RefreshSetting removes it first before calling again,
        // so it is not left in the list twice.
        Global.loadedObjects.Add(info.SettingMenu[2]);
        info.SettingMenu[1].SetActive(false);
        info.SettingMenu[2].SetActive(true);
        info.SettingMenu[3].SetActive(false);
        info.SettingMenu[2].GetComponent<TweenAlpha>().from = 0.0f;
        info.SettingMenu[2].GetComponent<TweenAlpha>().to = 1.0f;
        info.SettingMenu[2].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[2].GetComponent<TweenAlpha>().ResetToBeginning();

        // Play TweenAlpha
        info.SettingMenu[2].GetComponent<TweenAlpha>().enabled = true;

        // Global.Language is 1-based, so 1 maps to index 0.
        int indInfo = Global.Language - 1;

        // Language Check
        switch (indInfo)
        {
            // A Global.Language outside 1 to 4 gives an index outside 0 to 3, which matches no
            // case and leaves the label text unchanged.
            case 0:  info.Setting_txt_Language.text = "한국어"; break;
            case 1:  info.Setting_txt_Language.text = "English"; break;
            case 2:  info.Setting_txt_Language.text = "français"; break;
            case 3:  info.Setting_txt_Language.text = "日本語"; break;
        }

        // Login Check
        if (Global.pTP_GPS.isLogin)
        {
            // When logged in, the button is disabled and all four sprite states get the same
            // sprite so hover and press do not change its look; the label takes a different
            // Global.Strings entry than when logged out.
            info.Setting_btn_Google.enabled = false;
            info.Setting_btn_Google.GetComponent<UISprite>().spriteName = "Btn_Setting_4";
            info.Setting_btn_Google.normalSprite = "Btn_Setting_4";
            info.Setting_btn_Google.hoverSprite = "Btn_Setting_4";
            info.Setting_btn_Google.pressedSprite = "Btn_Setting_4";
            info.Setting_btn_Google.disabledSprite = "Btn_Setting_4";
            info.SettingStrings_2[8].text = Global.Strings[0][29];
        }
        else
        {
            info.Setting_btn_Google.enabled = true;
            info.Setting_btn_Google.GetComponent<UISprite>().spriteName = "Btn_Setting_2";
            info.Setting_btn_Google.normalSprite = "Btn_Setting_2";
            info.Setting_btn_Google.hoverSprite = "Btn_Setting_2";
            info.Setting_btn_Google.pressedSprite = "Btn_Setting_2";
            info.Setting_btn_Google.disabledSprite = "Btn_Setting_2";
            info.SettingStrings_2[8].text = Global.Strings[0][28];
        }

        // BGM Play Setting Check
        if (Global.isBGM) 
        {
            // Each toggle drives a pair of labels: here entry 0 is shown at full alpha and entry 4
            // at half when BGM is on, and the other way round when off; SFX, recording and push
            // use pairs 1/5, 2/6 and 3/7.
            info.BGMButton.GetComponent<UISprite>().spriteName = "Btn_Setting_On";
            info.BGMButton.normalSprite = "Btn_Setting_On";
            info.BGMButton.hoverSprite = "Btn_Setting_On";
            info.BGMButton.pressedSprite = "Btn_Setting_On";
            info.BGMButton.disabledSprite = "Btn_Setting_On";
            info.SettingStrings_2[0].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
            info.SettingStrings_2[4].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        }
        else
        {
            info.BGMButton.GetComponent<UISprite>().spriteName = "Btn_Setting_Off";
            info.BGMButton.normalSprite = "Btn_Setting_Off";
            info.BGMButton.hoverSprite = "Btn_Setting_Off";
            info.BGMButton.pressedSprite = "Btn_Setting_Off";
            info.BGMButton.disabledSprite = "Btn_Setting_Off";
            info.SettingStrings_2[0].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
            info.SettingStrings_2[4].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
        }

        // SFX Play Setting Check
        if (Global.isSFX)
        {
            info.SFXButton.GetComponent<UISprite>().spriteName = "Btn_Setting_On";
            info.SFXButton.normalSprite = "Btn_Setting_On";
            info.SFXButton.hoverSprite = "Btn_Setting_On";
            info.SFXButton.pressedSprite = "Btn_Setting_On";
            info.SFXButton.disabledSprite = "Btn_Setting_On";
            info.SettingStrings_2[1].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
            info.SettingStrings_2[5].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        }
        else
        {
            info.SFXButton.GetComponent<UISprite>().spriteName = "Btn_Setting_Off";
            info.SFXButton.normalSprite = "Btn_Setting_Off";
            info.SFXButton.hoverSprite = "Btn_Setting_Off";
            info.SFXButton.pressedSprite = "Btn_Setting_Off";
            info.SFXButton.disabledSprite = "Btn_Setting_Off";
            info.SettingStrings_2[1].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
            info.SettingStrings_2[5].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
        }

        // Recording Setting Check
        if (Global.isRecording)
        {
            info.RecordingButton.GetComponent<UISprite>().spriteName = "Btn_Setting_On";
            info.RecordingButton.normalSprite = "Btn_Setting_On";
            info.RecordingButton.hoverSprite = "Btn_Setting_On";
            info.RecordingButton.pressedSprite = "Btn_Setting_On";
            info.RecordingButton.disabledSprite = "Btn_Setting_On";
            info.SettingStrings_2[2].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
            info.SettingStrings_2[6].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        }
        else
        {
            info.RecordingButton.GetComponent<UISprite>().spriteName = "Btn_Setting_Off";
            info.RecordingButton.normalSprite = "Btn_Setting_Off";
            info.RecordingButton.hoverSprite = "Btn_Setting_Off";
            info.RecordingButton.pressedSprite = "Btn_Setting_Off";
            info.RecordingButton.disabledSprite = "Btn_Setting_Off";
            info.SettingStrings_2[2].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
            info.SettingStrings_2[6].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
        }

        // Push Notification Setting Check
        if (Data.bNotify)
        {
            info.Setting_btn_Push.GetComponent<UISprite>().spriteName = "Btn_Setting_On";
            info.Setting_btn_Push.normalSprite = "Btn_Setting_On";
            info.Setting_btn_Push.hoverSprite = "Btn_Setting_On";
            info.Setting_btn_Push.pressedSprite = "Btn_Setting_On";
            info.Setting_btn_Push.disabledSprite = "Btn_Setting_On";
            info.SettingStrings_2[3].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
            info.SettingStrings_2[7].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        }
        else
        {
            info.Setting_btn_Push.GetComponent<UISprite>().spriteName = "Btn_Setting_Off";
            info.Setting_btn_Push.normalSprite = "Btn_Setting_Off";
            info.Setting_btn_Push.hoverSprite = "Btn_Setting_Off";
            info.Setting_btn_Push.pressedSprite = "Btn_Setting_Off";
            info.Setting_btn_Push.disabledSprite = "Btn_Setting_Off";
            info.SettingStrings_2[3].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
            info.SettingStrings_2[7].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
        }

        // All three quality buttons are first set off and their labels 13, 14 and 15 dimmed; the
        // switch then lights only the one matching Global.bResolutionMode.
        info.Setting_btn_Quality_High.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.normalSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.hoverSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.pressedSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.disabledSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Medium.GetComponent<UISprite>().spriteName = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.normalSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.hoverSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.pressedSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.disabledSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Low.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.normalSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.hoverSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.pressedSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.disabledSprite = "Btn_option_medium_round_off";
        info.SettingStrings_2[13].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        info.SettingStrings_2[14].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        info.SettingStrings_2[15].color = new Color(1f, 1f, 1f, Global.Alpha_Half);

        // Setting Game Resolution
        switch (Global.bResolutionMode)
        {
            // Mode 0 lights the medium button and label 14, mode 1 the high button and label 15,
            // and mode 2 the low button and label 13; any other mode leaves all three off.
            case 0:
                info.Setting_btn_Quality_Medium.GetComponent<UISprite>().spriteName = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.normalSprite = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.hoverSprite = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.pressedSprite = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.disabledSprite = "Btn_option_medium_rect_on";
                info.SettingStrings_2[14].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
                break;
            case 1:
                info.Setting_btn_Quality_High.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.normalSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.hoverSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.pressedSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.disabledSprite = "Btn_option_medium_round_on";
                info.SettingStrings_2[15].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
                break;
            case 2:
                info.Setting_btn_Quality_Low.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.normalSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.hoverSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.pressedSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.disabledSprite = "Btn_option_medium_round_on";
                info.SettingStrings_2[13].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
                break;
        }

        return;
    }

    // Set Language Flag Image
    public void SetLanguageFlag(PopupInformation info)
    {
        // Check Language
        switch (Global.Language)
        {
            // The 1-based Global.Language picks the flag sprite, using the same 1 to 4 order as
            // the language names in Options; other values keep the current sprite.
            case 1:  info.LanguageCountryFlag.spriteName = "kr"; break;
            case 2:  info.LanguageCountryFlag.spriteName = "Ico_English"; break;
            case 3:  info.LanguageCountryFlag.spriteName = "fr"; break;
            case 4:  info.LanguageCountryFlag.spriteName = "jp"; break;
        }
    }

    // Setting Graphic Resolution Check Out
    public void SetGraphicQuality(GameObject pressed, PopupInformation info)
    {
        // Same reset as in Options: every quality button is set off and its label dimmed before
        // the pressed one is lit.
        info.Setting_btn_Quality_High.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.normalSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.hoverSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.pressedSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_High.disabledSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Medium.GetComponent<UISprite>().spriteName = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.normalSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.hoverSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.pressedSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Medium.disabledSprite = "Btn_option_medium_rect_off";
        info.Setting_btn_Quality_Low.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.normalSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.hoverSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.pressedSprite = "Btn_option_medium_round_off";
        info.Setting_btn_Quality_Low.disabledSprite = "Btn_option_medium_round_off";
        info.SettingStrings_2[13].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        info.SettingStrings_2[14].color = new Color(1f, 1f, 1f, Global.Alpha_Half);
        info.SettingStrings_2[15].color = new Color(1f, 1f, 1f, Global.Alpha_Half);

        // The choice comes from the pressed object's name; a name other than the three cases
        // leaves all buttons off and Global.bResolutionMode unchanged, yet the steps after the
        // switch still run.
        switch (pressed.name)
        {
            case "Resolution_Low":
                info.Setting_btn_Quality_Low.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.normalSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.hoverSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.pressedSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_Low.disabledSprite = "Btn_option_medium_round_on";
                info.SettingStrings_2[13].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
                Global.bResolutionMode = 2;
                break;

            case "Resolution_Medium":
                info.Setting_btn_Quality_Medium.GetComponent<UISprite>().spriteName = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.normalSprite = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.hoverSprite = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.pressedSprite = "Btn_option_medium_rect_on";
                info.Setting_btn_Quality_Medium.disabledSprite = "Btn_option_medium_rect_on";
                info.SettingStrings_2[14].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
                Global.bResolutionMode = 0;
                break;

            case "Resolution_High":
                info.Setting_btn_Quality_High.GetComponent<UISprite>().spriteName = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.normalSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.hoverSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.pressedSprite = "Btn_option_medium_round_on";
                info.Setting_btn_Quality_High.disabledSprite = "Btn_option_medium_round_on";
                info.SettingStrings_2[15].color = new Color(1f, 1f, 1f, Global.Alpha_Full);
                Global.bResolutionMode = 1;
                break;
        }

        // Called after the mode is set so that it reads the new Global.bResolutionMode.
        Data.ChangeResolution();

        // The mode is kept under the "Resolution" key so it survives a restart.
        PlayerPrefs.SetInt("Resolution", Global.bResolutionMode);

        // Modes map to quality levels as follows: pressing Resolution_High sets mode 1 and quality
        // level 1, Resolution_Medium sets mode 0 and level 0, and Resolution_Low sets mode 2,
        // which is sent to level 0 as well.
        if (Global.bResolutionMode == 2)
            QualitySettings.SetQualityLevel(0);
        else
            QualitySettings.SetQualityLevel(Global.bResolutionMode);
    }

    // Select Popup To Share Setting
    public void Share(PopupInformation info)
    {
        // Shows panel 3 alone among panels 1 to 3 and pushes it, with the same 0 to 1 fade over
        // 0.2 s as the profile and option panels.
        info.Setting_btn_ShareBack.enabled = true;
        Global.loadedObjects.Add(info.SettingMenu[3]);
        info.SettingMenu[1].SetActive(false);
        info.SettingMenu[2].SetActive(false);
        info.SettingMenu[3].SetActive(true);
        info.SettingMenu[3].GetComponent<TweenAlpha>().from = 0.0f;
        info.SettingMenu[3].GetComponent<TweenAlpha>().to = 1.0f;
        info.SettingMenu[3].GetComponent<TweenAlpha>().duration = 0.2f;
        info.SettingMenu[3].GetComponent<TweenAlpha>().ResetToBeginning();
        info.SettingMenu[3].GetComponent<TweenAlpha>().enabled = true;
    }

    // Select Popup to Sharing
    public void ShareToSocial(GameObject pressed)
    {
        // CheckNetwork refreshes Global.bConnectNetwork, which is read just below; without a
        // connection only the disconnect notice opens.
        checkNetwork.CheckNetwork();

        if (Global.bConnectNetwork) {
            string imgURI = "ShareImages/Img_ShareImage";
            // The texture is loaded for every button but only the Instagram case uses it; the
            // other cases pass the shared text alone.
            Texture2D texture = Resources.Load<Texture2D>(imgURI);

            switch (pressed.gameObject.name)
            {
                case "btn_ShareFacebook":
                    SPShareUtility.FacebookShare(Global.Strings[8][1]);
                    break;
                case "btn_ShareTwitter":
                    SPShareUtility.TwitterShare(Global.Strings[8][1]);
                    break;
                case "btn_ShareInstagram":
                    Singleton<SPInstagram>.Instance.Share(texture, Global.Strings[8][1]);
                    break;
                case "btn_ShareEtc":
                    SPShareUtility.ShareMedia("Share Stellar Fox!", Global.Strings[8][1]);
                    break;
            }

            // The coroutine is started only when CheckShared reports false, so the share reward is
            // given once.
            if (!Data.pData.CheckShared())
                StartCoroutine(ShareReward());
        } else { DisconnectNetwork(); }
    }

    // Get Share Gem
    IEnumerator ShareReward()
    {
        // wait for review load
        yield return new WaitForSeconds(3.0f);
        // The shared flag is checked again after the 3 s wait, so if two taps started two
        // coroutines the first one saves the flag and the second stops here.
        if (Data.pData.CheckShared())
            yield break;

        // The gem count is raised in both the saved player data and the in-memory user data, by
        // 300 each.
        Data.pData.userData["Gem"] += 300;
        Global.userData.gem += 300;
        if(Global.isSFX)
            Global.SFX.PlayOneShot(SoundManager.audioResource[41]);
        // The shared flag is set before SaveData so the flag and the new gem count are written
        // together.
        Data.pData.SaveShared(true);
        Data.SaveData();
    }

    // Contact Us Called State Email App if Email Application Exist
    public void Contact()
    {
        string email   = "support@game-help.example";
        // Subject and body are escaped separately so their spaces, newlines and symbols cannot
        // break the mailto query string.
        string subject = EscapeURL(Global.Strings[0][111]);
        string body    = EscapeURL(Global.Strings[0][112] + 
            "\n\n\n\n________Device Model : " + SystemInfo.deviceModel + 
            "\n\nDevice OS : " + SystemInfo.operatingSystem + 
            "\n\nUserID : " + Data.pData.GetUUID() + 
            "\n\n________");
        // The mailto link is handed to the OS, which opens a mail app if one is installed.
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    // URL Escape Clean Encoding
    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    // Facebook Like Connect Script Request
    public void Facebook(PopupInformation Info)
    {
        // Refreshes Global.bConnectNetwork before it is read below; with no connection only the
        // disconnect notice opens and no reward starts.
        checkNetwork.CheckNetwork();

        // Login Check
        if (Global.bConnectNetwork) {
            // If the Facebook app package is installed, the page opens in the app, otherwise in
            // the browser.
            if (checkPackageAppIsPresent("com.facebook.katana"))
                Application.OpenURL("fb://page/YOUR_FACEBOOK_PAGE_ID");
            // Do not exist Facebook Application then using Browser
            else
                Application.OpenURL("https://www.facebook.com/examplegamepage");

            // Check Like Reward Checker if Facebook Connect
            if (!Data.pData.CheckLiked())
                StartCoroutine(FacebookLikeReward(Info));
        } else { DisconnectNetwork(); }
    }

    // Find Facebook Application
    private bool checkPackageAppIsPresent(string package)
    {
        // Reaches the current Android activity through JNI to query its package manager; these
        // AndroidJavaClass calls need the Android player to run.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        // Flag 0 asks for the installed packages with no extra info, which is enough to read
        // packageName.
        AndroidJavaObject packageInfos = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int sizeInfos = packageInfos.Call<int>("size");
        for (int i = 0; i < sizeInfos; i++)
        {
            AndroidJavaObject info = packageInfos.Call<AndroidJavaObject>("get", i);
            string pkgName = info.Get<string>("packageName");
            // Each element is disposed once its name is read, so no Java reference is held per
            // loop pass.
            info.Dispose();
            // CompareTo returning 0 means the names are equal; the loop returns on the first
            // match.
            if (pkgName.CompareTo(package) == 0)
            {
                return true;
            }
        }
        // An empty package list, or no match, gives false.
        return false;
    }

    // Rewards Facebook Like connect about Coroutine
    IEnumerator FacebookLikeReward(PopupInformation Info)
    {
        // Update User Gem Account
        if (!Global.isReward)
            Data.pData.userData["Gem"] += 300;

        // When Global.isReward is set the saved count above is skipped, but this in-memory count
        // still rises by 300 and the gold label shows it.
        Global.userData.gem += 300;
        Info.Setting_txt_GoldPoint.text = Global.userData.gem.ToString();

        // Sound Effect Setting
        if(Global.isSFX)
            Global.SFX.PlayOneShot(SoundManager.audioResource[41]);
        // The like is marked before the data is saved, so the flag is saved with the gems and
        // another tap gives no second reward.
        Data.pData.SaveLiked(true);
        Data.SaveData();

        // Wait for PopUp Ready
        yield return new WaitForSeconds(1.1f);

        // After the 1.1 s wait the flag is cleared, so the next reward adds to the saved count
        // again.
        Global.isReward = false;
    }

    // Calling Everyplay Main Popup
    public void EveryPlay()
    {
        // Opens the Everyplay view; nothing else in this class is changed.
        Everyplay.Show();
    }

    // Calling Google Achievements
    public void GoogleAchivement()
    {
        // Forwards to the Google Play Games helper to show the achievement board.
        Global.pTP_GPS.ShowAchieveBoard();
    }

    // Facebook & Google Connect to External Account Function
    public void FacebookConnect()
    {
    }
    #endregion

    #region Notice Method
    /// <summary>
    /// NetworkCheck fills Global.bConnectNetwork, which the share and Facebook handlers read right
    /// after calling it.
    /// </summary>
    public NetworkCheck checkNetwork = new NetworkCheck();
    public UISprite fade;
    public Transform UI_Camera;
    /// <summary>
    /// Set when a Google sign-in has been asked for; Update watches it together with Global.bLogin.
    /// </summary>
    bool bLoginChange = false;

    // Once the Google sign-in that GoogleLogin asked for succeeds, the account changes to it
    void Update()
    {
        if (bLoginChange && Global.bLogin)
        {
            // The flag is cleared before ChangeAccount runs, so one sign-in triggers only one
            // account change even though Update runs every frame.
            bLoginChange = false;
            ChangeAccount(null, null);
        }
    }

    // Opens a notice or question popup under the UI camera, as Shop opens the shop
    PopupInformation OpenPopup(string prefab, string text)
    {
        // Loads the prefab from Resources under Prefabs/Popups; a wrong name makes Resources.Load
        // return null and the cast or GetComponent fail.
        GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/" + prefab));
        PopupInformation info = popup.GetComponent<PopupInformation>();
        popup.transform.parent = UI_Camera;
        info.Popup_txt_Notice.text = text;
        // The close button is wired here for every popup; callers such as LinkAccountQuestionPopup
        // add their own buttons to the returned info.
        EventDelegate.Add(info.Popup_btn_Close.onClick, delegate {
            ExitButton(info.Popup_btn_Close.transform);
        });
        // The popup joins GameEngine.loadedObjects in GameScene and Global.loadedObjects
        // elsewhere, the same lists the close paths pop from.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene")
            GameEngine.loadedObjects.Add(popup);
        else
            Global.loadedObjects.Add(popup);
        return info;
    }

    /// <summary>
    /// This and the three notices below differ only in which Global.Strings[2] entry OpenPopup
    /// shows.
    /// </summary>
    public void DisconnectNetwork()
    {
        OpenPopup("NoticePopup", Global.Strings[2][1]);
    }

    public void NoticeNameLength()
    {
        OpenPopup("NoticePopup", Global.Strings[2][2]);
    }

    public void NoticeRestoreAccount()
    {
        OpenPopup("NoticePopup", Global.Strings[2][3]);
    }

    public void NoticeLoginGameCenter()
    {
        OpenPopup("NoticePopup", Global.Strings[2][4]);
    }

    // The Google account already has data: Yes loads it, No keeps this device's data
    public void LinkAccountQuestionPopup()
    {
        PopupInformation info = OpenPopup("QuestionPopup", Global.Strings[2][9]);
        // Each choice first closes the popup through ExitButton, then calls CHANGE_PLAYER_DATA
        // with true for Yes and false for No.
        EventDelegate.Add(info.Popup_btn_Yes.onClick, delegate {
            ExitButton(info.Popup_btn_Yes.transform);
            Global.pNetwork.CHANGE_PLAYER_DATA(true);
        });
        EventDelegate.Add(info.Popup_btn_No.onClick, delegate {
            ExitButton(info.Popup_btn_No.transform);
            Global.pNetwork.CHANGE_PLAYER_DATA(false);
        });
    }

    // The open option panel of the setting popup shows the new login state
    public void RefreshSetting()
    {
        // Looked up by object name, so if no SettingPopup is open nothing is refreshed.
        GameObject setting = GameObject.Find("SettingPopup");
        if (setting == null) return;
        PopupInformation info = setting.GetComponent<PopupInformation>();
        // List.Remove returns true only when panel 2 was in the list, so Options runs again only
        // while the option panel is open, and the removal keeps Options' own Add from listing it
        // twice.
        if (Global.loadedObjects.Remove(info.SettingMenu[2]))
            Options(info);
    }
    #endregion
}
