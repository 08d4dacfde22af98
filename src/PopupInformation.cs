using UnityEngine;

// The references of a popup (setting, shop, notice or question) that PopupManager's handlers use.
public class PopupInformation : MonoBehaviour
{
    #region Setting
    // 1 Profile, 2 Option, 3 Share, 4 Language, 5 Story Chapters, 6 Country
    public GameObject[] SettingMenu = new GameObject[7];
    // 0-3 On and 4-7 Off labels of BGM, SFX, Recording, Push; 8 Google; 13-15 Low, Medium, High
    public UILabel[] SettingStrings_2 = new UILabel[16];
    public UIButton Setting_btn_LanguageClose;
    public UIButton Setting_btn_StoryClose;
    public UIButton Setting_btn_CountryClose;
    public UIButton Setting_btn_OptionBack;
    public UIButton Setting_btn_ProfileBack;
    public UIButton Setting_btn_ShareBack;
    public UIButton Setting_btn_Google;
    public UIButton Setting_btn_Push;
    public UIButton Setting_btn_Quality_High;
    public UIButton Setting_btn_Quality_Medium;
    public UIButton Setting_btn_Quality_Low;
    public UIButton BGMButton;
    public UIButton SFXButton;
    public UIButton RecordingButton;
    public UIInput UserName;
    public UILabel Setting_txt_ProfileID;
    public UILabel Setting_txt_UserInformation;
    public UILabel Setting_txt_Version;
    public UILabel Setting_txt_Language;
    public UILabel Setting_txt_GoldPoint;
    public UILabel totalRetry;
    public UILabel totalGetStars;
    public UILabel totalPlayTime;
    public UILabel totalClearStage;
    public UILabel totalCreateMaps;
    public UILabel totalCustomMapStars;
    public UISprite CountryFlag;
    public UISprite LanguageCountryFlag;
    public GameObject RestoreButton;
    public GameObject Restored;
    #endregion

    #region Shop
    // Tabs and their goods panels: 0 Special, 1 Solution, 2 Stamina, 3 Gem, 4 Donation
    public UIButton[] ShopTab = new UIButton[5];
    public GameObject[] ShopPanel = new GameObject[5];
    public UILabel[] ShopStrings = new UILabel[5];
    // 0 the free gem video
    public GameObject[] ShopGemGoods = new GameObject[1];
    public UIButton Shop_btn_Exit;
    public UILabel Shop_txt_Title;
    public UILabel GemEA;
    public UILabel HintEA;
    public UILabel StaminaEA;
    public GameObject GoodsPanel;
    public UIGrid ShopSolutionGrid;
    public UIGrid ShopStaminaGrid;
    public UIGrid ShopGemGrid;
    #endregion

    #region Notice
    public UILabel Popup_txt_Notice;
    public UIButton Popup_btn_Close;
    public UIButton Popup_btn_Yes;
    public UIButton Popup_btn_No;
    #endregion
}
