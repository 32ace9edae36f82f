/*
 * Plain holder for one store product's id, pack name, price text, title, description and
 * consumable flag.
 */
using UnityEngine;

public class IAPInfo {
    public string product_id;
    public string pack_name;
    public string priceTag;
    public bool consumable;

    public string title;
    public string description;

    /// <summary>
    /// The pack name starts equal to the product id, and price, title and description stay null
    /// until set.
    /// </summary>
    public IAPInfo(string product_id,bool consumable = true)
    {
        this.product_id = product_id;
        this.pack_name = product_id;
        this.consumable = consumable;
    }
}
