using UnityEngine;

// The special tab's packages: each shows whether the player has bought it.
public class SpecialItems : MonoBehaviour
{
    public static SpecialItems special;
    public GameObject[] SoldOut = new GameObject[7];

    void Awake()
    {
        special = this;
    }

    public void CheckItem()
    {
        for (int i = 0; i < Data.specialShop.Count && i < SoldOut.Length; i++)
        {
            SoldOut[i].SetActive(Data.pData.SIIsPurchased(Data.specialShop[i].pid));
        }
    }
}
