// One of the shop's goods.
public class ShopItem
{
    public int itemType;
    public string imgName_1;
    public string buttonImgName;
    public bool bSale;
    public int EA_1;
    public int normalPrice;
    public int salePrice;
    /// <summary>
    /// pid is the key SpecialItems.CheckItem hands to Data.pData.SIIsPurchased, so a bought item at
    /// an index of Data.specialShop shows the SoldOut object at the same index.
    /// </summary>
    public string pid;

    /// <summary>
    /// Values are stored as given, with no range or null checks.
    /// </summary>
    public ShopItem(string currency, int itemType, string itemName, string imgName_1, string imgName_2, string imgName_3, string buttonImgName, bool bSale, int EA_1, int EA_2, int EA_3, int normalPrice, int salePrice, float salePercent, float bonusPercent, bool bGem, bool bHint, bool bStamina, bool bShow, string pid)
    {
        this.itemType = itemType;
        this.imgName_1 = imgName_1;
        this.buttonImgName = buttonImgName;
        this.bSale = bSale;
        this.EA_1 = EA_1;
        this.normalPrice = normalPrice;
        this.salePrice = salePrice;
        this.pid = pid;
    }
}
