/*
 * Shows a store product's price and quantity and starts its purchase. The quantity is re-read from
 * remote settings on enable and after each remote update, then shared through Store.QtyLookup.
 */
using DWTD4;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_StoreButton : MonoBehaviour
{
    public string    productId;
    public Text      priceTxt;
    public UnityEvent onPurchaseSuccess;
    [Header("Quantity")]
    public Text      qtyText;
    public int       defaultQty;
    int              qty;

    void Awake()
    {
        RemoteSettings.Updated += UpdateQty;
    }

    public void OnEnable()
    {
        if (priceTxt) { priceTxt.text = Purchaser.Inst.GetPrice(productId); }
        UpdateQty();
    }
    void UpdateQty()
    {
        // A product "gems" reads the key "gems_qty" and falls back to defaultQty.
        qty = RemoteSettings.GetInt($"{productId}_qty", defaultQty);
        if (qtyText) { qtyText.text = "x" + qty; }
        EdUtils.AddOrUpdate(Store.QtyLookup, productId, qty);
    }
    public void BtnPurchase()
    {
        Purchaser.Inst.PurchaseProduct(productId, () => onPurchaseSuccess?.Invoke());
    }
}
