/*
 * Shows the badge for a group of videos. Each Set method turns on exactly one of four marker
 * objects and hides the other three, and HideBadges turns all of them off. The caption label is
 * shown only in the all-new case.
 */
using UnityEngine;

public class GroupBadgeController : MonoBehaviour
{
    public GameObject _badgeNew;
    public GameObject _badgeReady;
    public GameObject _badgeReadyAndNew;
    public GameObject _badgeAllNew;
    public UILabel _badgeLabel;

    public void HideBadges()
    {
        _badgeNew.SetActive(false);
        _badgeReady.SetActive(false);
        _badgeReadyAndNew.SetActive(false);
        _badgeAllNew.SetActive(false);
        // The label is hidden along with the markers, so a caption left by SetGroupAllNew does not
        // stay visible.
        _badgeLabel.gameObject.SetActive(false);
    }

    public void SetGroupNewVideos()
    {
        _badgeNew.SetActive(true);
        _badgeReady.SetActive(false);
        _badgeReadyAndNew.SetActive(false);
        _badgeAllNew.SetActive(false);
        _badgeLabel.gameObject.SetActive(false);
    }

    public void SetGroupReadyVideos()
    {
        _badgeNew.SetActive(false);
        _badgeReady.SetActive(true);
        _badgeReadyAndNew.SetActive(false);
        _badgeAllNew.SetActive(false);
        _badgeLabel.gameObject.SetActive(false);
    }

    public void SetGroupReadyAndNewVideos()
    {
        _badgeNew.SetActive(false);
        _badgeReady.SetActive(false);
        _badgeReadyAndNew.SetActive(true);
        _badgeAllNew.SetActive(false);
        _badgeLabel.gameObject.SetActive(false);
    }

    public void SetGroupAllNew()
    {
        _badgeNew.SetActive(false);
        _badgeReady.SetActive(false);
        _badgeReadyAndNew.SetActive(false);
        _badgeAllNew.SetActive(true);
        _badgeLabel.gameObject.SetActive(true);
        // The all-new state reuses the single-video "new" key, so it shows the same caption text
        // as BadgeController.
        _badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");
    }
}
