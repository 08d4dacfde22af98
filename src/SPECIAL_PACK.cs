// What a purchase gives, as the received popup names it.
public enum SPECIAL_PACK
{
    HINT = 0,
    STAMINA = 1,
    GEM = 2,
}
