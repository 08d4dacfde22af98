// Stand-in for the in-app billing object behind Global.pUnityIAP: no store is reached, so no price
// is known and every purchase answers unpaid. Only a test's own call to AnswerPaid changes that.
using System;

public class UnityIAP
{
    bool paid;

    public void AnswerPaid(bool value) { paid = value; }

    public string GetPriceTag(string productId) { return string.Empty; }

    public void BuyProductID(string productId, Action<bool> result)
    {
        UnityEngine.Debug.Log("Purchase " + productId + (paid ? ": paid" : ": unpaid"));
        result(paid);
    }
}
