/*
 * Runs the in-app purchase shop screen. Awake subscribes to the purchase manager's static events
 * and starts a coroutine. After a short delay that coroutine loads five products from the local
 * database, hands each one to its button and builds an IAPManager from their product IDs. A
 * purchase tap goes to the store, or in the editor to a random simulation, and both paths end in
 * the same success and failure handlers. On success the product is matched by ID, its solutions
 * are credited, the server is told and the buttons are refreshed. Show records the prior UI state
 * so that closing returns there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using DigIt;

//------------------------------------------------------------------------------
public class ShopView : ViewScript {

    //==========================================================================
    // PUBLIC

    public static ShopView instance;

    //==========================================================================
    // PRIVATE

    GameState oldState;

    //--------------------------------------------------------------------------
    public IAPButton iapButton1;
    public IAPButton iapButton2;
    public IAPButton iapButton3;
    public IAPButton iapButton4;
    public IAPButton noAdsButton;
    /// <summary>
    /// InitCoroutine fills these fields. The purchase handlers compare incoming IDs against them,
    /// so they are null until that coroutine has run.
    /// </summary>
    [HideInInspector]
    public LocalDB.Product pack1;
    [HideInInspector]
    public LocalDB.Product pack2;
    [HideInInspector]
    public LocalDB.Product pack3;
    [HideInInspector]
    public LocalDB.Product pack4;
    [HideInInspector]
    public LocalDB.Product pack_no_ads;

    #region TransitionFunctions
    //--------------------------------------------------------------------------
    public override void Awake() {

        // This is assigned on every Awake, so instance refers to the most recently awakened shop.
        instance=this;

        base.Awake();

        // Product setup is deferred to a coroutine instead of running inline in Awake.
        StartCoroutine(InitCoroutine());

        // These are static events, so subscribing needs no manager instance; InitCoroutine creates
        // the manager later.
        IAPManager.OnConnectionSucceeded+=HandleOnConnectionSucceeded;
        IAPManager.OnPurchaseIAPSucceeded+=HandleOnPurchaseIAPSucceeded;
        IAPManager.OnPurchaseIAPFailed+=HandleOnPurchaseIAPFailed;

    }

    //--------------------------------------------------------------------------
    public override void Show()
    {
        // The state is captured before base.Show so that CloseButtonTapped returns to whatever
        // state was active before the shop opened.
        oldState=UIManager.state;

        base.Show();
    }
    #endregion

    #region UI_PART
    //--------------------------------------------------------------------------
    // BUTTONS

    //---------------------------------------
    public void SkipLevelTapped() {
        // Skipping goes straight to the game view, not back to the state saved in Show.
        DigIt.GameManager.instance.LevelUp();
        UIManager.StateDidChange(GameState.gameView);
    }

    //---------------------------------------
    public void CloseButtonTapped() {
        UIManager.StateDidChange(oldState);
    }

    //---------------------------------------
    public void RewardedVideoTapped() {
        AdsManager.instance.PlayRewardedVideo();
    }

    //---------------------------------------
    public void ShowRewardedVideo() {
    }

    //---------------------------------------
    public void RefreshView() {
        iapButton1.SetupWithPrice();
        iapButton2.SetupWithPrice();
        iapButton3.SetupWithPrice();
        iapButton4.SetupWithPrice();
        // Once no-ads is owned, the button shows the localized purchased text (with an English
        // fallback), an empty price and no interaction.
        if(DigIt.GameManager.instance.playerData.no_ads) {
            noAdsButton.pricelabel.text=string.Empty;
            noAdsButton.amountlabel.text=LocalizationManager.GetLocalizedValue("no_ads.purchased","Ads have been removed.");
            noAdsButton.GetComponent<UnityEngine.UI.Button>().interactable=false;
        }else {
            noAdsButton.SetupWithPrice();
        }
    }

    //---------------------------------------
    // CoRoutine
    IEnumerator InitCoroutine() {

        // Waits 0.1 s of scaled game time, so the lookups below run on a later frame than Awake.
        yield return new WaitForSeconds(0.1f);

        List<IAPInfo> iapProducts=new List<IAPInfo>();

        // Each pack is looked up by a fixed key. Its product ID joins the list for the manager,
        // and the full record goes to the button.
        pack1=DigIt.GameManager.instance.localDB.GetProduct("pack1");
        iapProducts.Add(new IAPInfo(pack1.product_id));
        iapButton1.Setup(pack1);

        pack2=DigIt.GameManager.instance.localDB.GetProduct("pack2");
        iapProducts.Add(new IAPInfo(pack2.product_id));
        iapButton2.Setup(pack2);

        pack3=DigIt.GameManager.instance.localDB.GetProduct("pack3");
        iapProducts.Add(new IAPInfo(pack3.product_id));
        iapButton3.Setup(pack3);

        pack4=DigIt.GameManager.instance.localDB.GetProduct("pack4");
        iapProducts.Add(new IAPInfo(pack4.product_id));
        iapButton4.Setup(pack4);

        pack_no_ads=DigIt.GameManager.instance.localDB.GetProduct("no_ads");
        // Unlike the four packs, the no-ads entry passes false as a second constructor argument.
        iapProducts.Add(new IAPInfo(pack_no_ads.product_id, false));
        noAdsButton.Setup(pack_no_ads);

        // The manager is constructed only after all five IDs are listed. PurchaseProduct reruns
        // this coroutine when the store is unavailable, which builds a new manager.
        IAPManager iapManager=new IAPManager(iapProducts);
    }

    //---------------------------------------
    // CoRoutine
    IEnumerator SimulatePurchase(string product_id) {
        // In the editor this waits 1.1 s. It then succeeds when Random.value, which lies in [0,1],
        // is below 0.66 (about two taps in three) and fails otherwise. Both outcomes pass an empty
        // string for the token or error.
        yield return new WaitForSeconds(1.1f);
        if(Random.value<0.66f) {
            HandleOnPurchaseIAPSucceeded(product_id, string.Empty);
        }else {
            HandleOnPurchaseIAPFailed(product_id, string.Empty);
        }
    }

    //---------------------------------------
    public void PurchaseProduct(string product_id) {

        // In the editor the store is never contacted.
        if(Application.isEditor) {
            StartCoroutine(SimulatePurchase(product_id));
            return;
        }

        // When the store is unavailable, the tap only reruns setup and buys nothing, so the player
        // must tap again.
        if(IAPManager.notAvailable) {
            StartCoroutine(InitCoroutine());
            return;
        }

        IAPManager.instance.InitiatePurchase(product_id);
    }

    //---------------------------------------
    // EVENT HANDLER

    void HandleOnPurchaseIAPSucceeded(string product_id, string purchaseToken) {
        Debug.Log(name+"->HandleOnPurchaseIAPSucceeded "+ product_id);

        LocalDB.Product product=null;

        // The message goes to this object and all its children with the product ID, so any
        // listener can tell which product finished. DontRequireReceiver means no error is raised
        // if nothing listens.
        BroadcastMessage("StopSpinner", product_id, SendMessageOptions.DontRequireReceiver);

        // These checks are independent ifs, not else-ifs, so if two packs shared an ID the later
        // match would win. For example, an ID equal to pack3's leaves product as pack3.
        if(product_id==pack1.product_id) {
            product=pack1;
        }

        if(product_id==pack2.product_id) {
            product=pack2;
        }

        if(product_id==pack3.product_id) {
            product=pack3;
        }

        if(product_id==pack4.product_id) {
            product=pack4;
        }

        if(product_id==pack_no_ads.product_id) {
            product=pack_no_ads;
            // The no-ads flag is recorded here, before the solutions are credited below.
            DigIt.GameManager.instance.playerData.DidPurchaseNoAds();
        }

        // An unknown ID is logged and processing stops: nothing is credited, posted or refreshed,
        // although the spinner has already been stopped.
        if(product==null) {
            Debug.LogWarning("Could not identify purchased product id: "+ product_id);
            return;
        }


        // Update local data and view

        DigIt.GameManager.instance.playerData.AddSolutions(product.solutions);
        // The pack's solutions are credited first, and then the new total is pushed to the UI.
        UIManager.instance.UpdateSolutions(DigIt.GameManager.instance.playerData.solutions);

        // Notify server ... no feedback expected
        WWWFormWithChecksum form=new WWWFormWithChecksum();
        // The form is posted without waiting for a reply. The price tag comes from the manager's
        // product info for this ID.
        form.AddField("user_id", DigIt.GameManager.instance.localDB.user_id);
        form.AddField("device_type", DigIt.GameManager.instance.localDB.device_type);
        form.AddField("pack_name", product.pack_name);
        form.AddField("price_tag", IAPManager.instance.GetProductInfo(product.product_id).priceTag);
        form.AddField("solutions", product.solutions);

        RSPostServer.Post(GameGlobals.server_url+"purchase_product.php", form);
        // Refreshing last lets a just-bought no-ads pack show as purchased and disabled.
        RefreshView();
    }

    //---------------------------------------
    void HandleOnPurchaseIAPFailed(string product_id, string error) {
        Debug.Log(name+"->HandleOnPurchaseIAPFailed "+ error+" prod_id:"+product_id);
        // A failure only stops the spinner; no data changes.
        BroadcastMessage("StopSpinner", product_id, SendMessageOptions.DontRequireReceiver);
    }

    //---------------------------------------
    void HandleOnConnectionSucceeded() {
        // Buttons are refreshed with prices once the store connection succeeds.
        RefreshView();
    }


    //---------------------------------------
    public void RestoreButtonTapped() {
        // Restoring does nothing in the editor.
        if(Application.isEditor) return;
        IAPManager.instance.RestorePurchases();
    }
    #endregion
}
