/*
 * Labels a shop button from a product record, shows its store price, and on tap starts a purchase
 * or the rewarded-video flow. Setup must run first, since every other method reads the stored
 * product. A purchase disables the button and swaps the price for the spinner until StopSpinner.
 */
using UnityEngine;


using UnityEngine.UI;

public class IAPButton : MonoBehaviour
{
    public Text amountlabel;
	public Text pricelabel; 


    public LocalDB.Product product;

    public GameObject spinner;

    public void Setup(LocalDB.Product product){
        Debug.Log("IAP Button Setup with:" + product.pack_name);
        this.product = product;
        if (product.pack_name == "no_ads"){
            amountlabel.text = LocalizationManager.GetLocalizedValue("no_ads", "Remove Ads");
        }else{
            // A count of exactly one gets the singular key; any other count, zero included, fills
            // the placeholder, so 5 gives "5 Solutions".
            if (product.solutions == 1){
                amountlabel.text = LocalizationManager.GetLocalizedValue("solutions.1", "1 Solution");
            }else{
                string localizedText = LocalizationManager.GetLocalizedValue("solutions.many", "{0} Solutions");
                amountlabel.text = string.Format(localizedText, product.solutions);
            }
        }
        spinner.SetActive(false);
        pricelabel.gameObject.SetActive(true);
    }

    public void SetupWithPrice(){
        // Setup never changes interactability; the button is enabled here once a price is known.
        pricelabel.text = IAPManager.instance.GetProductInfo(product.product_id).priceTag;
        GetComponent<Button>().interactable = true;
    }

    public void IAPButtonTapped(){
        if(this.product.pack_name == "no_ads"){
            ShopView.instance.PurchaseProduct(this.product.product_id);
            this.StartSpinner();
        }else{
            if(this.product.rewarded_video == 1){
                ShopView.instance.RewardedVideoTapped();
            }else{
                ShopView.instance.PurchaseProduct(this.product.product_id);
                this.StartSpinner();
            }
        }
    }

    public void StartSpinner(){
        GetComponent<Button>().interactable = false;
        spinner.SetActive(true);
        pricelabel.gameObject.SetActive(false);
    }

    public void StopSpinner(string product_id){
        // A null or empty id matches every button, so one call re-enables all of them; another
        // product's id still hides this spinner but leaves the button disabled.
        if(product_id == product.product_id || product_id == string.Empty || product_id == null){
            GetComponent<Button>().interactable = true;
        }
        spinner.SetActive(false);
        pricelabel.gameObject.SetActive(true);
    }
}
