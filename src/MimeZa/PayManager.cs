/*
 * Tracks one pending purchase and one pending restore at a time. Pay and ResetPay store the
 * caller's callback and then ask SDKManager to start the platform flow. PayResult and PayRestore
 * are called later with the outcome and invoke those stored callbacks. A new request replaces the
 * stored callback, and callbacks are kept after they have been used.
 */
using System;
using UnityEngine;

namespace MimeZa
{
    public class PayManager : Singleton<PayManager>
    {
        Action<bool, int> payCallBack;
        Action<bool, string[]> restoreCallBack;

        string productId;

        public void Pay(string productID, string goods, string price, Action<bool, int> callback, string order = "")
        {
            payCallBack = callback;
            // Remembered so that PayResult can match a success to this request.
            productId = productID;
            SDKManager.Instance.Pay(productID, goods, price, order);
        }

        public void ResetPay(Action<bool, string[]> callback, string order = "")
        {
            restoreCallBack = callback;
            SDKManager.Instance.ResetPay(order);
        }

        public void PayResult(string pId, bool result, string failResult = "0")
        {
            if(result)
            {
                // A success is reported only for the product of the latest Pay, with state 1. A
                // success for any other id is dropped.
                if(pId == productId)
                {
                    if (payCallBack != null)
                    {
                        payCallBack(result, 1);
                    }
                }
            }
            else
            {
                if (payCallBack != null)
                {
                    int state = 0;
                    // TryParse leaves 0 when the text is not a number: "3" gives 3, and "" or "x"
                    // gives 0.
                    int.TryParse(failResult, out state);
                    payCallBack(result, state);
                }
            }
        }

        public void PayRestore(string pids, bool result)
        {
            if(result)
            {
                if (restoreCallBack != null)
                {
                    // "a,b" gives ["a","b"], and an empty string gives one empty id.
                    string[] productIds = pids.Split(',');

                    restoreCallBack(true, productIds);
                }
            }
            else
            {
                if (restoreCallBack != null)
                {
                    restoreCallBack(false, null);
                }
            }
        }
    }

}
