/*
 * White subscription button that appends the button text to the price, so new price "4.99" with
 * text "per month" reads "4.99 per month". With no old price it uses the single label; otherwise
 * it fills the new and old labels and builds the slice from the length of the old price.
 */
using UnityEngine;

public class SubscriptionButtonWhite : SubscriptionButton {
    public UILabel _price;
    public UILabel _newPrice;
    public UILabel _oldPrice;
    public UILabel _slice;

    public override void SetButton (string text, string newPrice, string oldPrice) {
        if (string.IsNullOrEmpty (oldPrice)) {
            _price.text = newPrice + " " + text;
            _newPrice.gameObject.SetActive (false);
            _oldPrice.gameObject.SetActive (false);
            _slice.gameObject.SetActive (false);
        } else {
            _price.gameObject.SetActive (false);
            _newPrice.text = newPrice + " " + text;
            _oldPrice.text = oldPrice;
            _slice.text = BuildSlice (oldPrice.Length);
        }
    }
}
