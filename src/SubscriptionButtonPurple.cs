/*
 * Purple subscription button that shows either a single price or a pair of new and old prices.
 * With no old price it writes the single price label and hides the pair and the slice. Otherwise
 * it fills the pair and hides the single label, leaving the slice's text unchanged.
 */
using UnityEngine;

public class SubscriptionButtonPurple : SubscriptionButton {
    public UILabel _title;
    public UILabel _price;
    public UILabel _newPrice;
    public UILabel _oldPrice;
    public UILabel _slice;
    
    public override void SetButton (string text, string newPrice, string oldPrice) {
        if (string.IsNullOrEmpty (oldPrice)) {
            _title.text = text;
            _price.text = newPrice;
            _newPrice.gameObject.SetActive(false);
            _oldPrice.gameObject.SetActive(false);
            _slice.gameObject.SetActive(false);
        } else {
            _title.text = text;
            _newPrice.text = newPrice;
            _oldPrice.text = oldPrice;
            _price.gameObject.SetActive(false);
        }
    }
}
