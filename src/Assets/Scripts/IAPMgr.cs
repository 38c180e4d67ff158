/*
 * Wraps Unity IAP to sell consumable in-game currency packs. The constructor registers every
 * product ID from RedPlanetShopConfig. Initialize signs in through SocialManager before starting
 * UnityPurchasing, and Update enforces a timeout while the store answers through OnInitialized or
 * OnInitializeFailed. One state field gates each step, so Buy does nothing until initialization
 * has succeeded. Only one purchase runs at a time: Buy caches the product ID and callback and sets
 * a busy flag, which ProcessPurchase or OnPurchaseFailed clear after reporting back. A successful
 * purchase credits the currency at once, then a coroutine logs the revenue converted to USD.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;
using System.Xml.Serialization;
using System.Linq;

/// <summary>
/// The class is itself the store listener, so Unity IAP calls back into this same singleton
/// instance.
/// </summary>
public class IAPMgr : Assets.Script.Plugin.Utilities.Singleton<IAPMgr>, IStoreListener
{
    IStoreController m_Controller;
    IAppleExtensions m_AppleExtensions;
    ConfigurationBuilder m_Builder;
    /// <summary>
    /// eInitializing makes Initialize refuse re-entrant calls. It also lets the store callbacks
    /// ignore a result that arrives after a timeout has already set eFailure.
    /// </summary>
    EInitState m_eInitResult = EInitState.eNone;
    OnInitializeResult m_cacheInitializeCallBack;
    /// <summary>
    /// These are the seconds Update waits after the store starts. With a start of 3.0 and Time.time
    /// at 13.5, the difference of 10.5 exceeds 10 and fails initialization.
    /// </summary>
    float m_fTimeWaitForInitialize = 10.0f;
    /// <summary>
    /// Zero means the timer is not running, so time spent on authentication does not count toward
    /// the timeout.
    /// </summary>
    float m_fStartInitializeTime;
	bool m_bIsBusy;
    string m_cacheBuyingProductId;
    OnBuyResultDelegate m_cacheBuyingCallBack;
    public IAPMgr()
    {
        var store = StandardPurchasingModule.Instance(AndroidStore.GooglePlay);
		store.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        m_Builder = ConfigurationBuilder.Instance(store);

        // Load RedPlanet shop configure
        foreach (var item in Assets.Script.Plugin.Utilities.Singleton<RedPlanetShopConfig>.Instance.AllData)
        {
            var data = item.Value;
            // Every shop entry is registered as Consumable, so the same pack can be bought
            // repeatedly.
            m_Builder.AddProduct(data.Red_Planet_Product_ID, ProductType.Consumable);            
        }
    }

    
    public void Initialize(OnInitializeResult callBack)
    {
        // A second call while one is pending is refused at once with false; the first caller's
        // cached callback is kept.
        if (m_eInitResult == EInitState.eInitializing)
        {
            callBack(false);
            return;
        }
        m_eInitResult = EInitState.eInitializing;
        m_cacheInitializeCallBack = callBack;
        // This is reset to zero so Update's timeout stays idle until authentication succeeds.
        m_fStartInitializeTime = 0;
        // With no network, the call fails immediately with a warning and never tries to
        // authenticate.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string strMsg = Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_IAP_Exception_01");
			Assets.Script.UI.UIGeneralManager.MessageBox(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), strMsg.ToString(), Assets.Script.UI.EMBButton.OK);
            m_eInitResult = EInitState.eFailure;
            if (m_cacheInitializeCallBack != null)
            {
                m_cacheInitializeCallBack(false);
                m_cacheInitializeCallBack = null;
            }
            return;
        }
        // 1.Authenticate;
        Assets.ServiceSocial.SocialManager.Instance.Authenticate(AuthenticateCallBack);
    }
    /// <summary>
    /// This is the second stage of Initialize. Only a successful sign-in starts the store; a failed
    /// one reports false without showing a message.
    /// </summary>
    void AuthenticateCallBack(bool bSuccess)
    {
        if (!bSuccess)
        {
            // Need login first
            m_eInitResult = EInitState.eFailure;
            if (m_cacheInitializeCallBack != null)
            {
                m_cacheInitializeCallBack(false);  
                m_cacheInitializeCallBack = null;              
            }
            return;
        }
        // 2: Initialize
        m_fStartInitializeTime = Time.time;
        // Recording the start time just before this call arms the timeout in Update. The store
        // answers through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, m_Builder);        
    }
    /// <summary>
    /// The timeout fires only while this method is being called and the clock has been started.
    /// </summary>
    public void Update()
    {
        if (m_eInitResult == EInitState.eInitializing && m_fStartInitializeTime > 0)
        {
            if (Time.time - m_fStartInitializeTime > m_fTimeWaitForInitialize)
            {
                // Time out
                string strMsg = Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_IAP_Exception_01");
				Assets.Script.UI.UIGeneralManager.MessageBox(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), strMsg.ToString(), Assets.Script.UI.EMBButton.OK);
                m_eInitResult = EInitState.eFailure;
                if(m_cacheInitializeCallBack!=null)
                {
                    m_cacheInitializeCallBack(false);
                    m_cacheInitializeCallBack = null;
                }
            }
        }        
    }
    /// <summary>
    /// If a timeout has already moved the state to eFailure, a late success is dropped and
    /// m_Controller stays unset.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Cache handle
        if (m_eInitResult != EInitState.eInitializing)
            return;
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_eInitResult = EInitState.eSuccess;        
        if (m_cacheInitializeCallBack!=null)
        {
            m_cacheInitializeCallBack(true);
            m_cacheInitializeCallBack = null;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // A failure that arrives after the timeout has already reported false is ignored, so the
        // caller is not told twice.
        if (m_eInitResult != EInitState.eInitializing)
            return;
        string strMsg = string.Format(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_IAP_Exception_03"),error.ToString());
		Assets.Script.UI.UIGeneralManager.MessageBox(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), strMsg.ToString(), Assets.Script.UI.EMBButton.OK);
        m_eInitResult = EInitState.eFailure;
        if (m_cacheInitializeCallBack != null)
        {
            m_cacheInitializeCallBack(false);
        }

    }
    public void Buy(string strProductId, OnBuyResultDelegate callBack)
    {
		// Before initialization succeeds, the call returns without invoking the callback.
		if (m_eInitResult != EInitState.eSuccess)
			return;
		// While another purchase is pending, the caller receives the localized message as the
		// error string, with null event args.
		if (m_bIsBusy)
        {
            string strMsg = Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_IAP_Exception_02");
			Assets.Script.UI.UIGeneralManager.MessageBox(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), strMsg.ToString(), Assets.Script.UI.EMBButton.OK);
            if(callBack!=null)
            {
                callBack(strProductId, strMsg, null);
            }
            return;
        }
        // With a null callback, no purchase is started.
        if (callBack == null)
            return;
        m_cacheBuyingProductId = strProductId;
        m_cacheBuyingCallBack = callBack;
        // The busy flag is set before InitiatePurchase, so a second Buy during the store dialog is
        // rejected.
        m_bIsBusy = true;
        m_Controller.InitiatePurchase(m_cacheBuyingProductId);
    }
    /// <summary>
    /// Credits the currency for the purchased product and starts revenue logging. It then reports
    /// success with a null error plus the event args and returns Complete so the store finalizes
    /// the consumable.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string strProductID = string.Empty;
        if (e != null && e.purchasedProduct != null)
        {
            strProductID = e.purchasedProduct.definition.id;

            // increase RedPlanets number
            var item = Assets.Script.Plugin.Utilities.Singleton<RedPlanetShopConfig>.Instance.GetItem(strProductID);
            // The pack size is added to the current count; for example, 150 owned plus a 100 pack
            // gives 250.
            Assets.Script.Manager.General.ScenarioManager.Instance.CurrentRedPlanetsNum += item.Red_Planet_Number;

            // Logging runs as a coroutine on ApplicationMgr, so the exchange-rate request does not
            // delay the purchase result.
            Assets.Script.Manager.General.ApplicationMgr.Instance.StartCoroutine(Coroutine_SendToAmplitude(strProductID, e, item.Red_Planet_Number));
        }
        
        Debug.Log("ProcessPurchase: " + strProductID);

        if (m_cacheBuyingCallBack != null)
        {
            // The callback receives the ID cached by Buy rather than the ID from the event args.
            m_cacheBuyingCallBack(m_cacheBuyingProductId, null, e);
            m_cacheBuyingCallBack = null;
        }
        m_bIsBusy = false;
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("OnPurchaseFailed: " + item.definition.id + " :  " + r.ToString());
        string strMsg = string.Format(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_IAP_Exception_03"), r.ToString());
        if (m_cacheBuyingCallBack != null)
        {
            m_cacheBuyingCallBack(m_cacheBuyingProductId, strMsg, null);
            m_cacheBuyingCallBack = null;
        }
        m_bIsBusy = false;
        // The message box is skipped for cancellation, an unavailable store and a declined
        // payment, but the caller still gets the error string.
        if (r != PurchaseFailureReason.UserCancelled && r != PurchaseFailureReason.PurchasingUnavailable && r != PurchaseFailureReason.PaymentDeclined)
        {
			Assets.Script.UI.UIGeneralManager.MessageBox(Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), strMsg, Assets.Script.UI.EMBButton.OK);
        }

        // Track data
        var itemShopObj = Assets.Script.Plugin.Utilities.Singleton<RedPlanetShopConfig>.Instance.GetItem(item.definition.id);
        // The record uses the same keys as the success record, with the failure reason as the
        // result.
        var dataDic = new Dictionary<string, object>();
        dataDic.Add("produtcId", item.definition.id);
        dataDic.Add("incRedPlanets", itemShopObj.Red_Planet_Number.ToString());
        dataDic.Add("result", r.ToString());
        DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.IAPRecord, dataDic);
    }

    /// <summary>
    /// Returns the store's localized price data, or null for an ID the store does not know. It
    /// needs m_Controller, which is set only by a successful initialization.
    /// </summary>
    public ProductMetadata GetProductMetadata(string strProductID)
    {
        Product product = m_Controller.products.WithID(strProductID);
        if (product == null)
            return null;
        return product.metadata;
    }
    System.Collections.IEnumerator Coroutine_SendToAmplitude(string strProductId, PurchaseEventArgs e, int nRedPlanetNumber)
    {
        if (e == null || e.purchasedProduct == null)
            yield break;
        // First to convert local price to USD
        ProductMetadata metaData = Assets.Script.Plugin.Utilities.Singleton<IAPMgr>.Instance.GetProductMetadata(strProductId);
        if (metaData == null)
            yield break;
        // The currency code is upper-cased so that the comparison with "USD" and the lookup in the
        // rates table match regardless of case.
        string strCurrencyCode = metaData.isoCurrencyCode.ToUpper();
        double price = 0;
        if (strCurrencyCode == "USD")
        {
            // A price already in dollars is used as is.
            price = Convert.ToDouble(metaData.localizedPrice);            
        }
        else
        {        
            object obj = null;

            // try to get from server
            WWW www = new WWW("http://api.fixer.io/latest?base=USD");
            yield return www;            
            string content = null;
            if(string.IsNullOrEmpty(www.error))
            {
                content = www.text;
                obj = Assets.Script.Plugin.Utilities.Json.Deserialize(content);
            }
            
            // if no response, then use local data
            if (obj == null)
            {
                // The bundled currencyRate.txt is used when the request errors or its body does
                // not parse.
                content = Assets.Script.Plugin.Utilities.Singleton<ConfigLoader>.Instance.LoadConfig("currencyRate.txt");
                obj = Assets.Script.Plugin.Utilities.Json.Deserialize(content);
            }
            var dic = obj as Dictionary<string, object>;
            if (dic == null || dic.ContainsKey("rates") == false)
                yield break;
            var dicRates = dic["rates"] as Dictionary<string, object>;
            if (dicRates.ContainsKey(strCurrencyCode) == false)
                yield break;
            string strRate = dicRates[strCurrencyCode].ToString();
            double rate = Convert.ToDouble(strRate);
             //1.first convert to USD
            price = Convert.ToDouble(metaData.localizedPrice) / rate;
        }
       
       
        
        // only for Android            
        string strSignature = null;
        // The receipt is JSON whose Payload field is itself a JSON string, and the signature is
        // read from that inner object.
        string strReceipt = e.purchasedProduct.receipt;
        var dicReceipt = Assets.Script.Plugin.Utilities.Json.Deserialize(strReceipt) as Dictionary<string, object>;
        if (dicReceipt != null && dicReceipt.ContainsKey("Payload"))
        {
            string strPayLoad = dicReceipt["Payload"] as string;
            var dicPayload = Assets.Script.Plugin.Utilities.Json.Deserialize(strPayLoad) as Dictionary<string, object>;
            if (dicPayload != null && dicPayload.ContainsKey("signature"))
            {
                strSignature = dicPayload["signature"] as string;
                Debug.Log("IAP signature: " + strSignature);
            }
        }

        // Without a signature, revenue is logged from the product ID and price alone; otherwise
        // the receipt and signature are passed along.
        if (string.IsNullOrEmpty(strSignature))
            DataTrack.DataTrackManager.Instance.SetLogRevenue(strProductId, 1, price);
        else
        {
            DataTrack.DataTrackManager.Instance.SetLogRevenue(strProductId, 1, price, e.purchasedProduct.receipt, strSignature);
        }

        // The success record mirrors the failure record in OnPurchaseFailed and adds the receipt,
        // transaction ID and USD price.
        var dataDic = new Dictionary<string, object>();
        dataDic.Add("produtcId", strProductId);
        dataDic.Add("receipt", e.purchasedProduct.receipt);
        dataDic.Add("transactionID", e.purchasedProduct.transactionID);
        dataDic.Add("price", price.ToString());
        dataDic.Add("incRedPlanets", nRedPlanetNumber.ToString());
        dataDic.Add("result", "succeed");
        DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.IAPRecord, dataDic);

        yield break;
    }

    private enum EInitState
    {
        eNone,
        eInitializing,
        eSuccess,
        eFailure,
    }
    /// <summary>
    /// On success errorCode is null and e holds the purchase; on failure or when busy, e is null
    /// and errorCode holds the message.
    /// </summary>
    public delegate void OnBuyResultDelegate(string strProductId, string errorCode, PurchaseEventArgs e);
    public delegate void OnInitializeResult(bool bSuccess);
}
