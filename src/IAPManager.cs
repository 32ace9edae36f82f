/*
 * Wraps Unity Purchasing: the constructor registers each product for Google Play and starts
 * initialization, and the store's callbacks then keep the controller and raise static events that
 * callers subscribe to. Purchases and restores go through the controller once it exists; before
 * that, both report failure through the failure events. The instance and the availability flag are
 * static, so building a new manager replaces the old instance and marks purchasing unavailable
 * until the new one connects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

//
// Manages IAP (in app purchases)
//

public class IAPManager : IStoreListener {
    public static IAPManager instance;
    private IStoreController controller; // The Unity Purchasing system.
    private IExtensionProvider extensions; // The store-specific Purchasing subsystems.
    public static bool notAvailable = true; // IAP is not available until IAP succesfulyy connects to the store

    /// <summary>
    /// The events are static delegates, so subscribers stay attached across manager instances; each
    /// is checked for null before it is raised.
    /// </summary>
    public static PurchaseCompletedEvent OnPurchaseIAPSucceeded;
    public static PurchaseFailedEvent OnPurchaseIAPFailed;

    public static PurchaseCompletedEvent OnRestoreIAPSucceeded;
    public static PurchaseFailedEvent OnRestoreIAPFailed;

    public static ConnectedEvent OnConnectionSucceeded;

    public delegate void ConnectedEvent();
    /// <summary>
    /// For completed purchases, purchaseToken receives the product's store receipt.
    /// </summary>
    public delegate void PurchaseCompletedEvent(string product_id, String purchaseToken);
    public delegate void PurchaseFailedEvent(string error, string product_id);

    // IAPManager constructor
    public IAPManager(List<IAPInfo> iapList)
    {
        Debug.Log("IAPManager iapList:" + iapList);

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        instance = this;

        // Stays true until OnInitialized runs; a failed initialization leaves it true.
        notAvailable = true;

        // Each product is registered under its pack name as the store-independent id, mapped to
        // its product id on Google Play, with the consumable flag choosing the product type.
        foreach (IAPInfo info in iapList)
        {
            string googleStore = string.Empty;
            googleStore = GooglePlay.Name;
           
            Debug.Log("AddProduct " + info.pack_name + " " + (info.consumable ? "Consumable" : "NonConsumable") + " " + info.product_id + " " + googleStore);
            builder.AddProduct(info.pack_name, info.consumable ? ProductType.Consumable : ProductType.NonConsumable,
                               new IDs
                               {
                                   {info.product_id, new string[]{googleStore}},
                               });

        }

        // Initialization is asynchronous; its result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    
    // returns information for product_id from the store
    // returns null if no information is available
    public IAPInfo GetProductInfo(string product_id)
    {
        if(controller == null)
        {
            return null;
        }
       
        // Matching is on the store-independent id, which is the pack name given to AddProduct in
        // the constructor.
        foreach(Product p in controller.products.all)
        {
            if (p.definition.id == product_id)
            {
                // The returned info takes the definition id as both its product id and its pack
                // name.
                IAPInfo info = new IAPInfo(p.definition.id, p.definition.type == ProductType.Consumable);
                info.priceTag = p.metadata.localizedPriceString;
                info.title = p.metadata.localizedTitle;
                info.description = p.metadata.localizedDescription;
                return info;
            }
        }

        return null;
    }

    //
    // Unity IAP codes
    //
    // Invoked when Unity IAP has completed initialization
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAPManager.OnInitialized");
        Debug.Log(controller.products.all.Length + " products");
        // Storing both references is what makes IsInitialized true and lets purchases and restores
        // proceed.
        this.controller = controller;
        this.extensions = extensions; 

        foreach (Product product in controller.products.all)
        {
            Debug.Log("App Store Info: " + product.definition.id + " title:" + product.metadata.localizedTitle + " description:" + product.metadata.localizedDescription + " price:" + product.metadata.localizedPriceString);

            IAPInfo info = new IAPInfo(product.definition.id, product.definition.type == ProductType.Consumable);
            info.priceTag = product.metadata.localizedPriceString;
            info.title = product.metadata.localizedTitle;
            info.description = product.metadata.localizedDescription;
        }


        // The flag is cleared and subscribers are told only after the controller has been stored,
        // so they can purchase right away.
        notAvailable = false;
        if (OnConnectionSucceeded != null)
        {
            OnConnectionSucceeded.Invoke();
        }
        

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Nothing is stored on failure, so the controller stays null and purchases and restores
        // keep taking their failure paths.
        Debug.Log("OnInitializeFailed " + error);
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
    }


    

    public void InitiatePurchase(string product_id)
    {
        Debug.Log("InitiatePurchase " + product_id);
        // Without a controller the failure callback is called directly with a null product, so
        // subscribers receive an empty product id.
        if (controller == null)
        {
            Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
            OnPurchaseFailed(null,PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

     
        // The outcome arrives later through ProcessPurchase on success or OnPurchaseFailed on
        // failure.
        controller.InitiatePurchase(product_id);
        

    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed:" + reason.ToString());
        if (OnPurchaseIAPFailed != null)
        {
            // The first argument is the product id, or empty when no product is known, and the
            // second is the reason text.
            OnPurchaseIAPFailed(product != null ? product.definition.id : string.Empty, "Purchase failed:" + reason.ToString());
        }
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase result:" + e.purchasedProduct.definition.id);
        // Returning Complete tells Unity Purchasing the transaction is finished, so subscribers
        // must grant the product inside this success callback.
        if (OnPurchaseIAPSucceeded != null)
        {
            OnPurchaseIAPSucceeded(e.purchasedProduct.definition.id, e.purchasedProduct.receipt);
        }
        
        return PurchaseProcessingResult.Complete;
        
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return controller != null && extensions != null;
    }

    
    public void RestorePurchases()
    {
        // Unlike InitiatePurchase, restoring also needs the extension provider to be set.
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            if (OnRestoreIAPFailed != null)
            {
                OnRestoreIAPFailed(string.Empty, "Not initialized");
            }
            return;
        }

        // Non-consumable
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Begin the asynchronous process of restoring purchases.
            IAppleExtensions apple = extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // Any other platform reports failure with the platform name in the message.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            if (OnRestoreIAPFailed != null)
            {
                OnRestoreIAPFailed(string.Empty, "Not supported on " + Application.platform);
            }
        }
    }


    
}
