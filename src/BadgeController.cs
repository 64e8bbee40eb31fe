/*
 * Toggles one video badge between hidden, "new" and "ready": each setter turns on exactly one of
 * the two markers along with the caption label.
 */
using UnityEngine;

public class BadgeController : MonoBehaviour
{
    public GameObject _badgeNew;
    public GameObject _badgeReady;
    public UILabel _badgeLabel;

    public void HideBadges()
    {
        _badgeNew.SetActive(false);
        _badgeReady.SetActive(false);
        _badgeLabel.gameObject.SetActive(false);
    }

    public void SetNewVideoLabel()
    {
        _badgeNew.SetActive(true);
        _badgeReady.SetActive(false);
        _badgeLabel.gameObject.SetActive(true);
        // The caption is looked up by key from LocationProvider each time the badge is set, not
        // cached.
        _badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");
    }

    public void SetVideoReadyLabel()
    {
        _badgeNew.SetActive(false);
        _badgeReady.SetActive(true);
        _badgeLabel.gameObject.SetActive(true);
        _badgeLabel.text = LocationProvider.Instance.GetString("BadgeVideoReadyKey");
    }
}
