/*
 * Holds one shop goods panel's goods number, buy type and the labels, image, buy button and flag
 * objects that other code sets; the class itself does nothing.
 */
using UnityEngine;

// One goods panel of the shop, made from PopupInformation.GoodsPanel.
public class ShopGoods : MonoBehaviour
{
    public int GoodsNum;
    public int BuyType;
    public UILabel txt_Goods_Name;
    public UILabel txt_Goods_EA;
    public UILabel txt_Goods_Price;
    public UILabel txt_Goods_Currency;
    public UILabel txt_Goods_Bonus;
    public UILabel txt_Goods_Timer;
    public UISprite Goods_Img;
    public UIButton Goods_BuyButton;
    public GameObject Goods_img_Currency;
    public GameObject Goods_BonusFlag;
    public GameObject Goods_Hottime;
    public GameObject Goods_Sale;
    public GameObject RemoveAds;
}
