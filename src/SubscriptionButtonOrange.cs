/*
 * Orange subscription button that sets the title, and sets the price label only when that label is
 * assigned and a new price is given; the old price is ignored.
 */
using UnityEngine;

public class SubscriptionButtonOrange : SubscriptionButton {
    public UILabel _title;
    public UILabel _text;  

    public override void SetButton (string text, string newPrice, string oldPrice) {
        _title.text = text;
        if (_text != null && !string.IsNullOrEmpty (newPrice)) {
            _text.text = newPrice;
        }
    }
}
