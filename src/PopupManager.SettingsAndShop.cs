using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

#if UNITY_IPHONE
using Security;
#endif
using System.IO.Compression;
using System.Xml.Serialization;
using System.Collections.Generic;


public partial class PopupManager : MonoBehaviour {

    public void BGMOnOff(UISprite sprite, UIButton button, PopupInformation info) {
        if (Global.isBGM) {
            sprite.spriteName = Global.OFF_Img;
            button.normalSprite = Global.OFF_Img;
            button.hoverSprite = Global.OFF_Img;
            button.pressedSprite = Global.OFF_Img;
            button.disabledSprite = Global.OFF_Img;
            info.SettingStrings_2[0].color = new Color(1, 1, 1, Global.Alpha_Half);
            info.SettingStrings_2[4].color = new Color(1, 1, 1, Global.Alpha_Full);
            Global.isBGM = false;
        }
        else {
            sprite.spriteName = Global.ON_Img;
            button.normalSprite = Global.ON_Img;
            button.hoverSprite = Global.ON_Img;
            button.pressedSprite = Global.ON_Img;
            button.disabledSprite = Global.ON_Img;
            info.SettingStrings_2[0].color = new Color(1, 1, 1, Global.Alpha_Full);
            info.SettingStrings_2[4].color = new Color(1, 1, 1, Global.Alpha_Half);
            Global.isBGM = true;
        }
        MainSound.BGM.enabled = Global.isBGM;
        PlayerPrefs.SetString(Global.PREFS_BGM, Global.isBGM.ToString());
    }

    public void SFXOnOff(UISprite sprite, UIButton button, PopupInformation info) {
        if (Global.isSFX) {
            sprite.spriteName = Global.OFF_Img;
            button.normalSprite = Global.OFF_Img;
            button.hoverSprite = Global.OFF_Img;
            button.pressedSprite = Global.OFF_Img;
            button.disabledSprite = Global.OFF_Img;
            info.SettingStrings_2[1].color = new Color(1, 1, 1, Global.Alpha_Half);
            info.SettingStrings_2[5].color = new Color(1, 1, 1, Global.Alpha_Full);
            Global.isSFX = false;
        }
        else {
            sprite.spriteName = Global.ON_Img;
            button.normalSprite = Global.ON_Img;
            button.hoverSprite = Global.ON_Img;
            button.pressedSprite = Global.ON_Img;
            button.disabledSprite = Global.ON_Img;
            info.SettingStrings_2[1].color = new Color(1, 1, 1, Global.Alpha_Full);
            info.SettingStrings_2[5].color = new Color(1, 1, 1, Global.Alpha_Half);
            Global.isSFX = true;
        }
        PlayerPrefs.SetString(Global.PREFS_SFX, Global.isSFX.ToString());
    }

    public void VideoRecordingOnOff(UISprite sprite, UIButton button, PopupInformation info) {
        if (Global.isRecording) {
            sprite.spriteName = Global.OFF_Img;
            button.normalSprite = Global.OFF_Img;
            button.hoverSprite = Global.OFF_Img;
            button.pressedSprite = Global.OFF_Img;
            button.disabledSprite = Global.OFF_Img;
            info.SettingStrings_2[2].color = new Color(1, 1, 1, Global.Alpha_Half);
            info.SettingStrings_2[6].color = new Color(1, 1, 1, Global.Alpha_Full);
            Global.isRecording = false;
        }
        else {
            sprite.spriteName = Global.ON_Img;
            button.normalSprite = Global.ON_Img;
            button.hoverSprite = Global.ON_Img;
            button.pressedSprite = Global.ON_Img;
            button.disabledSprite = Global.ON_Img;
            info.SettingStrings_2[2].color = new Color(1, 1, 1, Global.Alpha_Full);
            info.SettingStrings_2[6].color = new Color(1, 1, 1, Global.Alpha_Half);
            Global.isRecording = true;
        }
        PlayerPrefs.SetString(Global.PREFS_RECORDING, Global.isRecording.ToString());
    }

    public void Push(UISprite sprite, UIButton button, PopupInformation info) {
        if (Data.bNotify) {
            sprite.spriteName = "Btn_Setting_Off";
            button.normalSprite = "Btn_Setting_Off";
            button.hoverSprite = "Btn_Setting_Off";
            button.pressedSprite = "Btn_Setting_Off";
            button.disabledSprite = "Btn_Setting_Off";
            info.SettingStrings_2[3].color = new Color(1, 1, 1, Global.Alpha_Half);
            info.SettingStrings_2[7].color = new Color(1, 1, 1, Global.Alpha_Full);
            Data.ChangeNotify();
        }
        else {
            sprite.spriteName = "Btn_Setting_On";
            button.normalSprite = "Btn_Setting_On";
            button.hoverSprite = "Btn_Setting_On";
            button.pressedSprite = "Btn_Setting_On";
            button.disabledSprite = "Btn_Setting_On";
            info.SettingStrings_2[3].color = new Color(1, 1, 1, Global.Alpha_Full);
            info.SettingStrings_2[7].color = new Color(1, 1, 1, Global.Alpha_Half);
            Data.ChangeNotify();
        }
    }

    public void Restore(PopupInformation info) {
        if (Social.localUser.authenticated) {
            NoticeRestoreAccount();
        }
        else {
            NoticeLoginGameCenter();
        }
    }

    public void GoogleLogin(UIButton button, PopupInformation info) {
        checkNetwork.CheckNetwork();
        if (Global.bConnectNetwork) {
            Global.pTP_GPS.LoginFromButton(button, info);
            bLoginChange = true;
        }
        else {
            DisconnectNetwork();
        }
    }

    IEnumerator Change(UIButton button, PopupInformation info) {
        yield return new WaitForSeconds(0.2f);

        while (true) {
            Global.pNetwork.IS_ACCOUNT(delegate () {
                if (Global.pNetwork.IsAccount()) {
                    LinkAccountQuestionPopup();
                }
                else {
                    Debug.Log("Change Login from (" + Data.pData.GetID() + ")");
                    Global.pNetwork.CHANGE_LOGIN();
                }
            });
            yield break;
        }

      
    }

    void ChangeAccount(UIButton button, PopupInformation info) {
        Global.pNetwork.IS_ACCOUNT(delegate () {
            if (Global.pNetwork.IsAccount()) {
                LinkAccountQuestionPopup();
            }
            else {
                Debug.Log("Change Login from (" + Data.pData.GetID() + ")");
                Global.pNetwork.CHANGE_LOGIN();
            }
        });
    }

    public bool CheckChangeLogin() {
        if (Global.pTP_GPS.isLogin) {
            return true;
        }
        else {
            return false;
        }
    }

    public IEnumerator LoginApply() {
        yield return new WaitForSeconds(0.1f);

        while (true) {
            if (Global.bLogin == true) {
                Assets.Scripts.Player_IO.Save();
                Global.pTP_GPS.isLogin = true;
                PlayerPrefs.SetInt(Global.PREFS_GPS_STATE, 1);
                RefreshSetting();
                break;
            }
            else {
                yield return new WaitForSeconds(0.2f);
            }
            yield return null;
        }

    }

    public void ViewStory(int num) {
        StartCoroutine(StoryScene(num));
    }

    private IEnumerator StoryScene(int num) {
        Debug.Log("STORYSCENE:" + num);
        TweenVolume.Begin(MainSound.BGM.gameObject, 0.5f, 0f);
        TweenAlpha.Begin(fade.gameObject, 0.5f, 1f);
        Global.nPreviousScene = SceneManager.GetActiveScene ().buildIndex;

        if (Global.loadedObjects.Count > 0 && Global.loadedObjects[Global.loadedObjects.Count - 1].name == "StoryChapters") {
            Global.bViewStoryPopup = true;
        }

        yield return new WaitForSeconds(Global.Popup_WaitTime);
        switch(num) {
        case 0:
            Global.bViewPrologue = true;
            SceneManager.LoadScene("Prologue");
            break;
        case 1:
            Global.bViewStory = true;
            Global.nViewStoryChapter = 0;
            SceneManager.LoadScene("StoryScene");
            break;
        case 2:
            Global.bViewStory = true;
            Global.nViewStoryChapter = 1;
            SceneManager.LoadScene("StoryScene");
            break;
        case 3:
            Global.bViewStory = true;
            Global.nViewStoryChapter = 2;
            SceneManager.LoadScene("StoryScene");
            break;
        case 4:
            Global.bViewStory = true;
            Global.nViewStoryChapter = 3;
            SceneManager.LoadScene("StoryScene");
            break;
        case 5:
            Global.bViewStory = true;
            Global.nViewStoryChapter = 4;
            SceneManager.LoadScene("StoryScene");
            break;
        }
        
    }
    public void Credit() {
        TweenVolume.Begin(MainSound.BGM.gameObject, 0.5f, 0f);
        TweenAlpha.Begin(fade.gameObject, 0.5f, 1f);
        Global.nPreviousScene = SceneManager.GetActiveScene ().buildIndex;
        Global.bViewCredit = true;
        StartCoroutine(CreditScene());
    }

    private IEnumerator CreditScene() {
        yield return new WaitForSeconds(Global.Popup_WaitTime);
        SceneManager.LoadScene("Credit");
        
    }

    public void Shop(int type) {
        checkNetwork.CheckNetwork();
        if (Global.isUpdateShop) {
            if (Global.bConnectNetwork) {
                GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/ShopPopup"));
                PopupInformation info = popup.GetComponent<PopupInformation>();
                popup.transform.parent = UI_Camera;
                popup.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                EventDelegate.Add(info.ShopGemGoods[0].transform.FindChild("btn_Buy").GetComponent<UIButton>().onClick, delegate {
                    Global.pTP_ADMOB.RewardVideoShow(0);
                });
                EventDelegate.Add(info.ShopTab[0].onClick, delegate {
                    SpecialTab(info);
                });

                EventDelegate.Add(info.ShopTab[1].onClick, delegate {
                    LevelSolutionTab(info);
                });

                EventDelegate.Add(info.ShopTab[2].onClick, delegate {
                    StaminaTab(info);
                });
                EventDelegate.Add(info.ShopTab[3].onClick, delegate {
                    GemTab(info);
                });
                EventDelegate.Add(info.ShopTab[4].onClick, delegate {
                    DonationTab(info);
                });
                EventDelegate.Add(info.Shop_btn_Exit.onClick, delegate {
                    ExitButton(info.Shop_btn_Exit.transform.parent);
                });
                if (SceneManager.GetActiveScene().name == "GameScene") {
                    GameEngine.loadedObjects.Add(popup);
                }
                else {
                    Global.loadedObjects.Add(popup);
                }


                info.GemEA.text = Data.pData.GetCash().ToString();
                info.HintEA.text = Data.pData.GetItemCount(Global.ITEM_HINT).ToString();
                info.StaminaEA.text = Data.pData.GetStamina().ToString();

                for (int i = 0; i < info.ShopStrings.Length; i++) {
                    info.ShopStrings[i].bitmapFont = Global.Fonts[(Global.Language - 1)];
                    if (i < info.ShopStrings.Length - 1) {
                        info.ShopStrings[i].text = Global.Strings[7][i + 1];
                    }
                }
                info.ShopStrings[4].text = Global.Strings[19][10];




                for (int i = 0; i < Data.solutionShop.Count; i++) {
                    CreateSolutionGoods(info, i);
                }

                for (int i = 0; i < Data.gemShop.Count; i++) {
                    CreateGemGoods(info, i);
                }

                for (int i = 0; i < Data.staminaShop.Count; i++) {
                    CreateStaminaGoods(info, i);
                }

                info.Shop_txt_Title.bitmapFont = Global.Fonts[(Global.Language - 1)];
                info.Shop_txt_Title.text = Global.Strings[0][42];


                info.ShopGemGoods[0].transform.FindChild("txt_GoodsTitle").GetComponent<UILabel>().bitmapFont = Global.Fonts[(Global.Language - 1)];
                info.ShopGemGoods[0].transform.FindChild("txt_GoodsTitle").GetComponent<UILabel>().text = Global.Strings[7][7];
                info.ShopGemGoods[0].transform.FindChild("txt_Price").GetComponent<UILabel>().bitmapFont = Global.Fonts[(Global.Language - 1)];

                if (bGemBest) {
                    info.ShopTab[3].transform.FindChild("img_Best").gameObject.SetActive(true);
                }
                if (bSolutionBest) {
                    info.ShopTab[1].transform.FindChild("img_Best").gameObject.SetActive(true);
                }
                if (bStaminaBest) {
                    info.ShopTab[2].transform.FindChild("img_Best").gameObject.SetActive(true);
                }
                if (bSpecialBest) {
                    info.ShopTab[0].transform.FindChild("img_Best").gameObject.SetActive(true);
                }
                SpecialTab(info);

                switch (type) {
                default:
                    break;
                case 0:
                    SpecialTab(info);
                    break;

                case 1:
                    LevelSolutionTab(info);
                    break;

                case 2:
                    StaminaTab(info);
                    break;
                case 3:
                    GemTab(info);
                    break;
                case 4:
                    DonationTab(info);
                    break;
                }
            }
            else {
                DisconnectNetwork();
            }

        }
        else {
            NotLoadedShop();
        }
    }

    public void CreateSolutionGoods(PopupInformation info, int i) {
        GameObject Original = (GameObject)Instantiate(info.GoodsPanel);
        ShopGoods GoodsInfo = Original.GetComponent<ShopGoods>();
        Original.transform.parent = info.ShopSolutionGrid.transform;
        Original.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        Original.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        info.ShopSolutionGrid.enabled = true;


        GoodsInfo.txt_Goods_Name.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_EA.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Price.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Currency.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Bonus.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Timer.bitmapFont = Global.Fonts[(Global.Language - 1)];

        GoodsInfo.txt_Goods_Currency.gameObject.SetActive(false);
        GoodsInfo.Goods_img_Currency.SetActive(true);
        GoodsInfo.Goods_BonusFlag.SetActive(false);
        GoodsInfo.txt_Goods_Price.alignment = NGUIText.Alignment.Right;

        GoodsInfo.GoodsNum = i;
        GoodsInfo.BuyType = Data.solutionShop[i].itemType;
        GoodsInfo.txt_Goods_Name.text = Global.Strings[Global.STRING_SOLUTION][i + 1];
        GoodsInfo.Goods_Img.spriteName = Data.solutionShop[i].imgName_1;

        GoodsInfo.Goods_BuyButton.GetComponent<UISprite>().spriteName = Data.solutionShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.normalSprite = Data.solutionShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.hoverSprite = Data.solutionShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.pressedSprite = Data.solutionShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.disabledSprite = Data.solutionShop[i].buttonImgName;
        GoodsInfo.txt_Goods_EA.text = "x " + Data.solutionShop[i].EA_1;
        GoodsInfo.txt_Goods_Price.text = Data.solutionShop[i].normalPrice.ToString();
        GoodsInfo.RemoveAds.SetActive(false);

        if (i == Data.solutionShop.Count - 1) {
            GoodsInfo.Goods_Hottime.SetActive(true);
        }

        if (i > 0) {
            GoodsInfo.Goods_BonusFlag.SetActive(true);
            GoodsInfo.txt_Goods_Bonus.text = "+" + (i * 10).ToString() + "%";
        }

        if (Data.solutionShop[i].bSale) {
            bSolutionBest = true;
            GoodsInfo.Goods_Sale.SetActive(true);
            GoodsInfo.txt_Goods_Price.gameObject.SetActive(false);
        }
        else {
            GoodsInfo.Goods_Sale.SetActive(false);
            GoodsInfo.txt_Goods_Price.gameObject.SetActive(true);
        }


        EventDelegate.Add(GoodsInfo.Goods_BuyButton.onClick, delegate {
            BuySolution(GoodsInfo.GoodsNum, info, GoodsInfo.Goods_BuyButton);
        });

    }
    public void CreateStaminaGoods(PopupInformation info, int i) {
        GameObject Original = (GameObject)Instantiate(info.GoodsPanel);
        ShopGoods GoodsInfo = Original.GetComponent<ShopGoods>();
        Original.transform.parent = info.ShopStaminaGrid.transform;
        Original.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        Original.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        info.ShopStaminaGrid.enabled = true;


        GoodsInfo.txt_Goods_Name.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_EA.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Price.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Currency.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Bonus.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Timer.bitmapFont = Global.Fonts[(Global.Language - 1)];

        GoodsInfo.txt_Goods_Currency.gameObject.SetActive(false);
        GoodsInfo.Goods_img_Currency.SetActive(true);
        GoodsInfo.Goods_BonusFlag.SetActive(false);
        GoodsInfo.txt_Goods_Price.alignment = NGUIText.Alignment.Right;

        GoodsInfo.GoodsNum = i;
        GoodsInfo.BuyType = Data.staminaShop[i].itemType;
        GoodsInfo.txt_Goods_Name.text = Global.Strings[Global.STRING_STAMINA][i + 1];
        GoodsInfo.Goods_Img.spriteName = Data.staminaShop[i].imgName_1;

        GoodsInfo.Goods_BuyButton.GetComponent<UISprite>().spriteName = Data.staminaShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.normalSprite = Data.staminaShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.hoverSprite = Data.staminaShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.pressedSprite = Data.staminaShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.disabledSprite = Data.staminaShop[i].buttonImgName;
        GoodsInfo.txt_Goods_EA.text = "x " + Data.staminaShop[i].EA_1;
        GoodsInfo.txt_Goods_Price.text = Data.staminaShop[i].normalPrice.ToString();
        GoodsInfo.RemoveAds.SetActive(false);

        if (i == Data.staminaShop.Count - 1) {
            GoodsInfo.Goods_Hottime.SetActive(true);
        }

        if (i > 0) {
            GoodsInfo.Goods_BonusFlag.SetActive(true);
            GoodsInfo.txt_Goods_Bonus.text = "+" + (i * 10).ToString() + "%";
        }

        if (Data.staminaShop[i].bSale) {
            bStaminaBest = true;
            GoodsInfo.Goods_Sale.SetActive(true);
            GoodsInfo.txt_Goods_Price.gameObject.SetActive(false);
        }
        else {
            GoodsInfo.Goods_Sale.SetActive(false);
            GoodsInfo.txt_Goods_Price.gameObject.SetActive(true);
        }

        EventDelegate.Add(GoodsInfo.Goods_BuyButton.onClick, delegate {
            BuyStamina(GoodsInfo.GoodsNum, info, GoodsInfo.Goods_BuyButton);
        });

    }

    public void CreateGemGoods(PopupInformation info, int i) {
        GameObject Original = (GameObject)Instantiate(info.GoodsPanel);
        ShopGoods GoodsInfo = Original.GetComponent<ShopGoods>();
        Original.transform.parent = info.ShopGemGrid.transform;
        Original.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        Original.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        info.ShopGemGrid.enabled = true;


        GoodsInfo.txt_Goods_Name.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_EA.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Price.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Currency.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Bonus.bitmapFont = Global.Fonts[(Global.Language - 1)];
        GoodsInfo.txt_Goods_Timer.bitmapFont = Global.Fonts[(Global.Language - 1)];

        GoodsInfo.Goods_img_Currency.SetActive(false);
        GoodsInfo.Goods_BonusFlag.SetActive(false);
        GoodsInfo.txt_Goods_Price.transform.localPosition = new Vector3(0.0f, -157.0f, -1);
        GoodsInfo.txt_Goods_Price.alignment = NGUIText.Alignment.Center;
        GoodsInfo.txt_Goods_Price.width = 150;



        GoodsInfo.GoodsNum = i;
        GoodsInfo.BuyType = Data.gemShop[i].itemType;
        GoodsInfo.txt_Goods_Name.text = Global.Strings[11][i + 1];
        GoodsInfo.Goods_Img.spriteName = Data.gemShop[i].imgName_1;

        GoodsInfo.Goods_BuyButton.GetComponent<UISprite>().spriteName = Data.gemShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.normalSprite = Data.gemShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.hoverSprite = Data.gemShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.pressedSprite = Data.gemShop[i].buttonImgName;
        GoodsInfo.Goods_BuyButton.disabledSprite = Data.gemShop[i].buttonImgName;
        GoodsInfo.txt_Goods_EA.text = "x " + Data.gemShop[i].EA_1;
        GoodsInfo.txt_Goods_Price.text = Global.pUnityIAP.GetPriceTag(Data.gemShop[i].pid);
        GoodsInfo.txt_Goods_Timer.gameObject.SetActive(true);

        if (i > 0) {
            GoodsInfo.Goods_BonusFlag.SetActive(true);
            GoodsInfo.txt_Goods_Bonus.text = "+" + (i * 10).ToString() + "%";
        }

        if (i == Data.gemShop.Count - 1) {
            GoodsInfo.Goods_Hottime.SetActive(true);
        }

        if (Data.gemShop[i].bSale) {
            bGemBest = true;
            GoodsInfo.Goods_Sale.SetActive(true);
            GoodsInfo.txt_Goods_Price.gameObject.SetActive(false);
        }
        else {
            GoodsInfo.Goods_Sale.SetActive(false);
            GoodsInfo.txt_Goods_Price.gameObject.SetActive(true);
        }
        EventDelegate.Add(GoodsInfo.Goods_BuyButton.onClick, delegate {
            BuyGem(GoodsInfo.GoodsNum, info, GoodsInfo.Goods_BuyButton);
        });


    }

    private void CheckSpecialItem(string pid) {
        SpecialItems.special.CheckItem();
    }

    public void BuySolution(int goodsNum, PopupInformation info, UIButton button) {
        if (Data.solutionShop[goodsNum].bSale) {
            if (Data.pData.GetCash() >= Data.solutionShop[goodsNum].salePrice) {
                if (Global.bQuestion == true) {
                    button.enabled = false;
                    Data.pData.UseCash(Data.solutionShop[goodsNum].salePrice);
                    Data.pData.AddItem(Global.ITEM_HINT, Data.solutionShop[goodsNum].EA_1);
                    Assets.Scripts.Player_IO.Save();
                    Global.bQuestion = false;
                    bSolution = true;

                    Scene scene = SceneManager.GetActiveScene();
                    if (scene.name == "GameScene") {
                        ExitButton(GameEngine.loadedObjects[GameEngine.loadedObjects.Count - 1].transform.FindChild("btn_Close").transform);
                    }
                    else {
                        ExitButton(Global.loadedObjects[Global.loadedObjects.Count - 1].transform.FindChild("btn_Close").transform);
                    }
                    GetPopup((int)SPECIAL_PACK.HINT, Data.solutionShop[goodsNum].EA_1, 0, true);
                    Global.FirebaseLog("Buy", "SaleSolution_" + goodsNum.ToString(), null);
                }
                else {
                    BuyQuestionPopup((int)SHOP_TYPE_KIND.SOLUTION, goodsNum, Data.solutionShop[goodsNum].salePrice, info);
                    Global.bQuestion = true;
                }
            }
            else { GemInfficientPopup(); }
        }
        else
            if (Data.pData.GetCash() >= Data.solutionShop[goodsNum].normalPrice) {
            if (Global.bQuestion == true) {
                button.enabled = false;
                Data.pData.UseCash(Data.solutionShop[goodsNum].normalPrice);
                Data.pData.AddItem(Global.ITEM_HINT, Data.solutionShop[goodsNum].EA_1);
                Assets.Scripts.Player_IO.Save();
                Global.bQuestion = false;
                bSolution = true;
                if (SceneManager.GetActiveScene().name == "GameScene") {
                    ExitButton(GameEngine.loadedObjects[GameEngine.loadedObjects.Count - 1].transform.FindChild("btn_Close").transform);
                }
                else {
                    ExitButton(Global.loadedObjects[Global.loadedObjects.Count - 1].transform.FindChild("btn_Close").transform);
                }
                GetPopup((int)SPECIAL_PACK.HINT, Data.solutionShop[goodsNum].EA_1, 0, true);
                Global.FirebaseLog("Buy", "Solution_" + goodsNum.ToString(), null);
            }
            else {
                BuyQuestionPopup((int)SHOP_TYPE_KIND.SOLUTION, goodsNum, Data.solutionShop[goodsNum].normalPrice, info);
                Global.bQuestion = true;

            }
        }
        else { GemInfficientPopup(); }

        info.GemEA.text = Data.pData.GetCash().ToString();
        info.HintEA.text = Data.pData.GetItemCount(Global.ITEM_HINT).ToString();

    }

    bool bGemBest, bSolutionBest, bStaminaBest, bSpecialBest, bSolution;

    // Each tab shows its own goods: 0 Special, 1 Solution, 2 Stamina, 3 Gem, 4 Donation
    void ShowShopTab(PopupInformation info, int tab) {
        for (int i = 0; i < info.ShopPanel.Length; i++) {
            info.ShopPanel[i].SetActive(i == tab);
        }
    }

    public void SpecialTab(PopupInformation info) {
        ShowShopTab(info, 0);
        info.ShopPanel[0].GetComponent<SpecialItems>().CheckItem();
    }

    public void LevelSolutionTab(PopupInformation info) {
        ShowShopTab(info, 1);
    }

    public void StaminaTab(PopupInformation info) {
        ShowShopTab(info, 2);
    }

    public void GemTab(PopupInformation info) {
        ShowShopTab(info, 3);
    }

    public void DonationTab(PopupInformation info) {
        ShowShopTab(info, 4);
    }

    // Closes the popup holding this button and takes it off the open popups
    public void ExitButton(Transform button) {
        List<GameObject> popups = SceneManager.GetActiveScene().name == "GameScene" ? GameEngine.loadedObjects : Global.loadedObjects;
        Transform popup = button;
        while (popup != null && !popups.Contains(popup.gameObject)) {
            popup = popup.parent;
        }
        if (popup == null) {
            return;
        }
        popups.Remove(popup.gameObject);
        Destroy(popup.gameObject);
    }

    public void NotLoadedShop() {
        OpenPopup("NoticePopup", Global.Strings[2][5]);
    }

    public void GemInfficientPopup() {
        OpenPopup("NoticePopup", Global.Strings[2][6]);
    }

    // Asks to confirm a purchase: Yes buys it again with Global.bQuestion set, and the buy closes
    // the question; No clears it
    public void BuyQuestionPopup(int kind, int goodsNum, int price, PopupInformation info) {
        PopupInformation question = OpenPopup("QuestionPopup", string.Format(Global.Strings[2][7], price));
        EventDelegate.Add(question.Popup_btn_Yes.onClick, delegate {
            if (kind == (int)SHOP_TYPE_KIND.SOLUTION) {
                BuySolution(goodsNum, info, question.Popup_btn_Yes);
            }
            else {
                BuyStamina(goodsNum, info, question.Popup_btn_Yes);
            }
        });
        EventDelegate.Add(question.Popup_btn_No.onClick, delegate {
            ExitButton(question.Popup_btn_No.transform);
            Global.bQuestion = false;
        });
        EventDelegate.Add(question.Popup_btn_Close.onClick, delegate {
            Global.bQuestion = false;
        });
    }

    // Shows what the player received
    public void GetPopup(int pack, int ea, int bonusEA, bool bSound) {
        OpenPopup("GetPopup", string.Format(Global.Strings[2][8], Global.Strings[2][10 + pack], ea + bonusEA));
        if (bSound && Global.isSFX) {
            Global.SFX.PlayOneShot(SoundManager.audioResource[41]);
        }
    }

    public void BuyStamina(int goodsNum, PopupInformation info, UIButton button) {
        ShopItem goods = Data.staminaShop[goodsNum];
        int price = goods.bSale ? goods.salePrice : goods.normalPrice;
        if (Data.pData.GetCash() < price) {
            GemInfficientPopup();
        }
        else if (Global.bQuestion == true) {
            button.enabled = false;
            Data.pData.UseCash(price);
            Data.pData.userData["Stamina"] += goods.EA_1;
            Assets.Scripts.Player_IO.Save();
            Global.bQuestion = false;
            List<GameObject> popups = SceneManager.GetActiveScene().name == "GameScene" ? GameEngine.loadedObjects : Global.loadedObjects;
            ExitButton(popups[popups.Count - 1].transform);
            GetPopup((int)SPECIAL_PACK.STAMINA, goods.EA_1, 0, true);
            Global.FirebaseLog("Buy", "Stamina_" + goodsNum.ToString(), null);
        }
        else {
            BuyQuestionPopup((int)SHOP_TYPE_KIND.STAMINA, goodsNum, price, info);
            Global.bQuestion = true;
        }

        info.GemEA.text = Data.pData.GetCash().ToString();
        info.StaminaEA.text = Data.pData.GetStamina().ToString();
    }

    // Gems are bought through the store; they are added once it answers paid
    public void BuyGem(int goodsNum, PopupInformation info, UIButton button) {
        ShopItem goods = Data.gemShop[goodsNum];
        Global.pUnityIAP.BuyProductID(goods.pid, delegate (bool paid) {
            if (!paid) {
                return;
            }
            Data.pData.userData["Gem"] += goods.EA_1;
            Assets.Scripts.Player_IO.Save();
            info.GemEA.text = Data.pData.GetCash().ToString();
            GetPopup((int)SPECIAL_PACK.GEM, goods.EA_1, 0, true);
            Global.FirebaseLog("Buy", "Gem_" + goodsNum.ToString(), null);
        });
    }
}
