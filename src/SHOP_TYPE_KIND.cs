// Kinds of shop goods, in the order of the shop's tabs.
public enum SHOP_TYPE_KIND
{
    SPECIAL = 0,
    SOLUTION = 1,
    STAMINA = 2,
    GEM = 3,
}
