using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using DWTD4;

public class Purchaser : MonoBehaviour, IStoreListener
{    
    public static Purchaser Inst { get; private set; }

    public static bool S_PurchasesRestored {
        // Stored as 1 or 0 in PlayerPrefs, and saved immediately on each set.
        get => PlayerPrefs.GetInt(nameof(S_PurchasesRestored), 0) == 1;
        private set {
            PlayerPrefs.SetInt(nameof(S_PurchasesRestored), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Holds the callback for the single pending purchase. ProcessPurchase runs it and clears it. A
    /// transaction arriving with no callback set is treated as restored and sends no analytics.
    /// </summary>
    private static Action onSuccess;

    /// subscription item --------
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new"; 
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original"; 


    void Awake()
    {
        // The most recently awakened instance becomes Inst.
        Inst = this;
    }


    /// <summary>
    /// The controller is static and survives a new instance, so a later instance does not
    /// initialize again.
    /// </summary>
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
	}


    public void InitializePurchasing() 
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }
                
        // Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.

        // Non-consumable -----------------

        builder.AddProduct("dw4fpp", ProductType.NonConsumable); 
        builder.AddProduct("dw4noads", ProductType.NonConsumable);

        // Consumable - coins ----------------

        builder.AddProduct("dw4coins1", ProductType.Consumable);
        builder.AddProduct("dw4coins2", ProductType.Consumable);
        builder.AddProduct("dw4coins3", ProductType.Consumable);
        builder.AddProduct("dw4coins4", ProductType.Consumable);
        builder.AddProduct("dw4coins5", ProductType.Consumable);
        builder.AddProduct("dw4coins6", ProductType.Consumable); 

        // Consumable - hint packs  ------------------

        builder.AddProduct("hintpack_x3", ProductType.Consumable);
        builder.AddProduct("hintpack_x10", ProductType.Consumable); 
        builder.AddProduct("hintpack_x15", ProductType.Consumable);
        builder.AddProduct("hints_unlimited", ProductType.NonConsumable);

        // Sketchbook
        builder.AddProduct("dw4sketchbookunlock", ProductType.Consumable);

        // Pencil packs
        foreach (var pen in Game.PencilLookup.Values)
        {
            // Only pencils that are not unlocked from the start are sold, each under its nameId
            // string as the product id.
            if (pen.initiallyUnlocked == false) { 
                builder.AddProduct(pen.nameId.ToString(), ProductType.NonConsumable);
            }
        }

        // Initialization is asynchronous. Until OnInitialized stores both references,
        // IsInitialized is false, so purchases show the failure popup and prices read as
        // unavailable.
        UnityPurchasing.Initialize (this, builder);
	}

    bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void PurchaseProduct(string id, Action onSuccess = null) {
        // This method always passes a non-null callback, so the result counts as a new purchase.
        // With a caller callback the sound plays at request time; otherwise it plays only on
        // success.
        if (onSuccess == null){
            onSuccess = delegate(){
                AudioController.Play("UI_Purchase");
            };
        } else {
            AudioController.Play("UI_Purchase");
        }
        BuyProductID(id, onSuccess);
    }


    void BuyProductID(string _productId, Action _onSuccess = null)
    {
        if (IsInitialized())
        {            
			Product product = m_StoreController.products.WithID (_productId);

			if (product != null && product.availableToPurchase)
            {                
				Debug.Log (string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Set only once a purchase is actually initiated. Starting a second purchase
                // before the first completes replaces the first callback.
                onSuccess = _onSuccess;
                m_StoreController.InitiatePurchase (product);
            } else {	
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } else {
            // ... report the fact ...
            Debug.Log ("BuyProductID FAIL. Not initialized.");
            //Register the popup
            PanelManager.Instance.popupController.PopupOrQueue(new PopupMessageBase.PopupInfo(
                LocIDs.Failed, null, LocIDs.Purchase_Failed, new LocIDs[] { LocIDs.Confirm_Ok }
            ));

        }
    }
        

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        Debug.Log("Purchases previously restored: "+S_PurchasesRestored.ToString());
        // Restoring runs at most once per install. The persisted flag is set only after a
        // successful Apple restore, so a failed restore can be retried.
        if (S_PurchasesRestored)
            return;

        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log ("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer) {
            // ... begin restoring purchases
            Debug.Log ("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                
                if (result) {
                    // This does not mean anything was restored, 
                    // merely that the restoration process succeeded.
                    Debug.Log("Flagging purchases as restored");

                    // Persisting this disables the restore button and blocks any further restore
                    // attempts.
                    S_PurchasesRestored = true;
                    UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.RestorePurchases, false);
                }
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result.ToString() + ". If no further messages, no purchases available to restore.");
                //Register popup
                PanelManager.Instance.popupController.PopupOrQueue(new PopupMessageBase.PopupInfo(
                     result ? LocIDs.Restore_Success : LocIDs.Restore_Error,
                     null,
                     result ? LocIDs.Restore_Sucess_desc : LocIDs.Restore_Error_Desc,
                     new LocIDs[] { LocIDs.Confirm_Ok }
                ));
    
                });
        } else {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
}


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        //have our product buttons refresh themselves with the new localized prices that Unity has found for us.
        DWTD4.Store.Inst.UpdateButtons();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase: " + args.purchasedProduct.definition.id);
        // A product has been purchased by this user.
        DWTD4.Store.Inst.AwardProduct(args.purchasedProduct.definition.id);
        AudioController.Play("UI_Purchase_Generic");
        // Restored transactions reach here with onSuccess null, so they are awarded without
        // running a callback or sending analytics.
        if (onSuccess != null) {
            onSuccess();
            AnalyticsManager.ValidateRecipt(args.purchasedProduct);
            // Analytic for mean transactions per user metric.
            Analytics.CustomEvent("purchase", new Dictionary<string, object>
            {
               { "product", args.purchasedProduct.definition.id }, 
               { "purchases_made", ++AnalyticsManager.PurchasesMade }, 
               { "play_time", PlayTimeTracker.GlobalPlayTime.TotalMinutes }
            });
        } else Debug.Log("Not sending analytics for restored purchase " + args.purchasedProduct.definition.id);

        // Cleared after every processed transaction, so later restored ones take the no-analytics
        // path. Returning Complete tells Unity Purchasing the transaction is finished and should
        // not be delivered again.
        onSuccess = null;
        return PurchaseProcessingResult.Complete;
    }
        

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        //Log it.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",product.definition.storeSpecificId, failureReason));
        //Register the popup
        PanelManager.Instance.popupController.PopupOrQueue(new PopupMessageBase.PopupInfo(
            LocIDs.Purchase_Failed, null, LocIDs.Purchase_Failed, new LocIDs[] { LocIDs.Confirm_Ok }
        ));
    }

    //Method that is now used to translate iap ids to their localized prices, and requests to get those prices from store.
    public string GetPrice(string productId){
        // Before initialization, or for an unknown id, this returns localized "unavailable" text
        // instead of a price.
        if (m_StoreController == null) return LocManager.instance.Get(LocIDs.Unavailable);
        var prod = m_StoreController.products.WithID(productId);
        if (prod == null) return LocManager.instance.Get(LocIDs.Unavailable);
        return prod.metadata.localizedPriceString;
    }
}
