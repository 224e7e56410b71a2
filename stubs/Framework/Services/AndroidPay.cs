// Stand-in for the Android billing and platform SDK (AndroidPay, PayEvent): a purchase answers unpaid unless a test
// sets m_testPaid, and writes each answer to the log; SDKExit quits the app (Engine.Quit).
using System;
using UnityEngine;

public class PayEvent
{
    public bool isOK;
    public string buyid;        // the shop id bought
    public string stortype;     // the store (the shop table column holding its product ids)
}

public class AndroidPay
{
    public static AndroidPay Instance = new AndroidPay();

    public bool m_testPaid;     // only a test sets it

    static AndroidPay()
    {
        Engine.Resetting += () => Instance = new AndroidPay();
    }

    public void Pay(string shopId, Action<PayEvent> callBack)
    {
        Debug.Log("[billing] " + shopId + (m_testPaid ? " paid" : " unpaid"));
        callBack(new PayEvent { isOK = m_testPaid, buyid = shopId, stortype = "pay_id" });
    }

    public void SDKExit()
    {
        Engine.Quit();
    }
}
