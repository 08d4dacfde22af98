/*
 * Drives the shop popup through its UI callbacks and checks the labels it shows, the gems, hints
 * and stamina it changes, and what it writes to PlayerPrefs. Each test logs in, requests shop data
 * and waits for the loaded flag before opening the popup, since opening it earlier only shows a
 * loading notice. Buttons are pressed by running their onClick delegates directly, and follow-up
 * popups are read from the end of Global.loadedObjects. Purchases are checked in memory, in the
 * saved PlayerData JSON and in the popup's counter labels.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

public class ShopTests : Scene
{
    /// <summary>
    /// Blocks until Global.isUpdateShop turns true, so the shop lists exist before any popup reads
    /// them.
    /// </summary>
    void LoadShop()
    {
        Login();
        Network.GET_SHOP_DATA();
        Wait(() => Global.isUpdateShop);
    }

    PopupInformation OpenShop()
    {
        LoadShop();
        Popups.Shop(1);
        return Top();
    }

    /// <summary>
    /// The most recently opened popup sits last in Global.loadedObjects, so after a buy click this
    /// returns the question or notice rather than the shop.
    /// </summary>
    static PopupInformation Top()
    {
        return Global.loadedObjects.Last().GetComponent<PopupInformation>();
    }

    static ShopGoods Goods(UIGrid grid, int i)
    {
        return grid.transform.GetChild(i).GetComponent<ShopGoods>();
    }

    /// <summary>
    /// Parses what was persisted under the "PlayerData" key, proving a purchase was saved and not
    /// only changed in memory.
    /// </summary>
    static PlayerData Saved()
    {
        return JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData"));
    }

    [Fact]
    public void Shop_NotLoaded_ShowsLoadingNotice()
    {
        // LoadShop is skipped on purpose, so the shop data is not ready yet.
        Popups.Shop(1);
        Assert.Equal("The shop is still loading.\nPlease try again in a moment.", Notice());
        // Only the notice is listed, meaning no shop popup was added.
        Assert.Single(Global.loadedObjects);
    }

    [Fact]
    public void Shop_Offline_ShowsDisconnectNotice()
    {
        LoadShop();
        // Set after loading, so the disconnect check is the one that blocks the shop.
        Application.internetReachability = NetworkReachability.NotReachable;
        Popups.Shop(1);
        Assert.Equal(Global.Strings[2][1], Notice());
        Assert.Single(Global.loadedObjects);
    }

    [Fact]
    public void Shop_Loaded_ShowsGoodsAndSolutionTab()
    {
        Data.pData.userData["Gem"] = 120;
        Data.pData.userData["Stamina"] = 7;
        Data.pData.AddItem(Global.ITEM_HINT, 3);
        PopupInformation info = OpenShop();
        Assert.Equal("SHOP", info.Shop_txt_Title.text);
        Assert.Equal(new[] { "Special", "Solution", "Stamina", "Gem", "Donation" }, info.ShopStrings.Select(l => l.text));
        // Each tuple pairs a grid with its shop list and the Global.Strings row holding its
        // product names; name entries start at index 1, so item i uses [i + 1].
        var grids = new[] { (info.ShopSolutionGrid, Data.solutionShop, 9), (info.ShopGemGrid, Data.gemShop, 11), (info.ShopStaminaGrid, Data.staminaShop, 10) };
        foreach (var (grid, shop, names) in grids)
        {
            Assert.Equal(5, grid.transform.childCount);
            for (int i = 0; i < 5; i++)
            {
                ShopGoods goods = Goods(grid, i);
                Assert.Equal(Global.Strings[names][i + 1], goods.txt_Goods_Name.text);
                Assert.Equal("x " + shop[i].EA_1, goods.txt_Goods_EA.text);
                // Every product except the first carries a bonus badge.
                Assert.Equal(i > 0, goods.Goods_BonusFlag.activeSelf);
            }
        }
        Assert.Equal("250", Goods(info.ShopSolutionGrid, 1).txt_Goods_Price.text);
        Assert.Equal("100", Goods(info.ShopStaminaGrid, 1).txt_Goods_Price.text);
        Assert.Equal("+20%", Goods(info.ShopGemGrid, 2).txt_Goods_Bonus.text);
        // Panel 1, the Solution tab, is the one shown on open.
        Assert.Equal(new[] { false, true, false, false, false }, info.ShopPanel.Select(p => p.activeSelf));
        // Counters are read in gem, hint, stamina order and match the values set before opening.
        Assert.Equal(new[] { "120", "3", "7" }, new[] { info.GemEA.text, info.HintEA.text, info.StaminaEA.text });
    }

    [Fact]
    public void ShopTabs_ShowOnlyTheirPanel()
    {
        PopupInformation info = OpenShop();
        // Buying special item 1 before switching tabs should mark only that slot as sold out.
        Data.pData.SIPurchaseSpcItem(Data.specialShop[1].pid);
        for (int tab = 0; tab < 5; tab++)
        {
            EventDelegate.Execute(info.ShopTab[tab].onClick);
            Assert.Equal(Enumerable.Range(0, 5).Select(i => i == tab), info.ShopPanel.Select(p => p.activeSelf));
        }
        SpecialItems special = info.ShopPanel[0].GetComponent<SpecialItems>();
        Assert.Equal(new[] { false, true, false }, special.SoldOut.Take(3).Select(s => s.activeSelf));
    }

    [Fact]
    public void Exit_ClosesTheShop()
    {
        PopupInformation info = OpenShop();
        EventDelegate.Execute(info.Shop_btn_Exit.onClick);
        Assert.Empty(Global.loadedObjects);
        Assert.False(info.gameObject.activeSelf);
    }

    [Fact]
    public void BuySolution_AsksThenSpendsGemsForHints()
    {
        PopupInformation info = OpenShop();
        Data.pData.userData["Gem"] = 1000;
        EventDelegate.Execute(Goods(info.ShopSolutionGrid, 1).Goods_BuyButton.onClick);
        // The first click only asks; gems stay at 1000 until Yes is pressed.
        Assert.True(Global.bQuestion);
        Assert.Equal("Buy it for 250 gems?", Notice());
        Assert.Equal(1000, Data.pData.GetCash());
        EventDelegate.Execute(Top().Popup_btn_Yes.onClick);
        Assert.False(Global.bQuestion);
        // Item 1 costs 250, so 1000 - 250 leaves 750, and it gives 6 hints on top of none.
        Assert.Equal(750, Data.pData.GetCash());
        Assert.Equal(6, Data.pData.GetItemCount(Global.ITEM_HINT));
        Assert.Equal(6, Saved().items[0]);
        Assert.Equal(750, Saved().userData["Gem"]);
        // The shop stays first and the received notice is the second entry.
        Assert.Equal(new[] { info.gameObject }, Global.loadedObjects.Take(1));
        Assert.Equal(2, Global.loadedObjects.Count);
        Assert.Equal(new[] { "750", "6" }, new[] { info.GemEA.text, info.HintEA.text });
        Assert.Equal("You received Solution x6.", Notice());
    }

    [Fact]
    public void BuyStamina_AsksThenSpendsGemsForStamina()
    {
        PopupInformation info = OpenShop();
        Data.pData.userData["Gem"] = 1000;
        EventDelegate.Execute(Goods(info.ShopStaminaGrid, 2).Goods_BuyButton.onClick);
        Assert.Equal("Buy it for 200 gems?", Notice());
        EventDelegate.Execute(Top().Popup_btn_Yes.onClick);
        Assert.False(Global.bQuestion);
        // Stamina item 2 costs 200: 1000 - 200 = 800, and it grants 24 stamina.
        Assert.Equal(800, Data.pData.GetCash());
        Assert.Equal(24, Data.pData.GetStamina());
        Assert.Equal(24, Saved().userData["Stamina"]);
        Assert.Equal(new[] { info.gameObject }, Global.loadedObjects.Take(1));
        Assert.Equal(2, Global.loadedObjects.Count);
        Assert.Equal(new[] { "800", "24" }, new[] { info.GemEA.text, info.StaminaEA.text });
        Assert.Equal("You received Stamina x24.", Notice());
    }

    [Fact]
    public void Buy_TooFewGems_ShowsNotEnoughGems()
    {
        PopupInformation info = OpenShop();
        // 49 gems is below the price of the first solution and first stamina goods, so neither
        // opens a question and no gems are taken.
        Data.pData.userData["Gem"] = 49;
        EventDelegate.Execute(Goods(info.ShopSolutionGrid, 0).Goods_BuyButton.onClick);
        Assert.Equal("Not enough gems.", Notice());
        EventDelegate.Execute(Goods(info.ShopStaminaGrid, 0).Goods_BuyButton.onClick);
        Assert.Equal("Not enough gems.", Notice());
        Assert.False(Global.bQuestion);
        Assert.Equal(49, Data.pData.GetCash());
    }

    [Fact]
    public void BuyQuestion_No_KeepsGemsAndClearsQuestion()
    {
        PopupInformation info = OpenShop();
        Data.pData.userData["Gem"] = 1000;
        EventDelegate.Execute(Goods(info.ShopSolutionGrid, 0).Goods_BuyButton.onClick);
        // Declining closes the question, leaving only the shop open, and nothing is spent or
        // added.
        EventDelegate.Execute(Top().Popup_btn_No.onClick);
        Assert.False(Global.bQuestion);
        Assert.Equal(new[] { info.gameObject }, Global.loadedObjects);
        Assert.Equal(1000, Data.pData.GetCash());
        Assert.Equal(0, Data.pData.GetItemCount(Global.ITEM_HINT));

        // Closing the question clears it too
        EventDelegate.Execute(Goods(info.ShopSolutionGrid, 0).Goods_BuyButton.onClick);
        EventDelegate.Execute(Top().Popup_btn_Close.onClick);
        Assert.False(Global.bQuestion);
    }

    [Fact]
    public void BuyGem_AddsGemsOnlyWhenPaid()
    {
        PopupInformation info = OpenShop();
        // Without an approved payment nothing is credited and no popup opens.
        EventDelegate.Execute(Goods(info.ShopGemGrid, 1).Goods_BuyButton.onClick);
        Assert.Equal(0, Data.pData.GetCash());
        Assert.Single(Global.loadedObjects);
        Global.pUnityIAP.AnswerPaid(true);
        try
        {
            EventDelegate.Execute(Goods(info.ShopGemGrid, 1).Goods_BuyButton.onClick);
        }
        finally
        {
            // Resets the shared paid answer even if the click throws, so later tests do not see
            // payments approved.
            Global.pUnityIAP.AnswerPaid(false);
        }
        // Gem goods 1 credits 660 gems, starting from none.
        Assert.Equal(660, Data.pData.GetCash());
        Assert.Equal(660, Saved().userData["Gem"]);
        Assert.Equal("660", info.GemEA.text);
        Assert.Equal("You received Gem x660.", Notice());
    }

    [Fact]
    public void FreeGemVideo_AsksForRewardVideo()
    {
        PopupInformation info = OpenShop();
        int asked = Global.pTP_ADMOB.requested.Count;
        // The free gem slot is the first entry of ShopGemGoods; its btn_Buy child asks for a
        // reward video.
        EventDelegate.Execute(info.ShopGemGoods[0].transform.FindChild("btn_Buy").GetComponent<UIButton>().onClick);
        Assert.Equal(asked + 1, Global.pTP_ADMOB.requested.Count);
        // The request just recorded carries 0.
        Assert.Equal(0, Global.pTP_ADMOB.requested.Last());
    }
}
