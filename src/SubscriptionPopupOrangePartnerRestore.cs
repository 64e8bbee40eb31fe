/*
 * Orange popup variant that, instead of a content image, lays out one restore item per partner
 * carrier in a horizontal scroll view. Texts are set as in the plain orange popup. Each item is
 * cloned from a prefab, given its carrier's data and this popup's Close as its click action, and
 * placed left to right. The background collider is widened when the row runs past it.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class SubscriptionPopupOrangePartnerRestore : SubscriptionPopup {

	public OrangeTemplateComponents _layoutComponents;

	public RestoreItemController _restoreItemPrefab;
    public UIScrollView _scrollView;
    public UIPanel _scrollPanel;
    public BoxCollider _scrollPanelBackgroundCollider;
    public GameObject _arrowRight;
    public GameObject _arrowLeft;

    private RestoreItemController[] _items;
    
    override protected void SetupTexts() {
        if (_layoutComponents.Title != null) {
			_layoutComponents.Title.text = _showSubscriptionPopupAction.Title;
        }
        if (_layoutComponents.Subtitle != null) {
			_layoutComponents.Subtitle.text = _showSubscriptionPopupAction.Subtitle;
        }
        if (_layoutComponents.RestoreText != null) {
			_layoutComponents.RestoreText.text = _showSubscriptionPopupAction.RestoreButtonText;
        }
    }

    override protected void SetupImages() {
        SetupItems();
    }

    protected void SetupItems() {
        // Expects the action to be a ShowOrangeGooglePlayPartnerRestorePopupAction; the length of
        // its Items array sets the item count.
        ShowOrangeGooglePlayPartnerRestorePopupAction showPopupAction = _showSubscriptionPopupAction as ShowOrangeGooglePlayPartnerRestorePopupAction;
        
        _items = new RestoreItemController[showPopupAction.Items.Length];
        // The row starts at the left edge of the view. With more than three items the arrows stay
        // visible and the row starts 50 units further left.
        float bounds = -_scrollPanel.GetViewSize().x / 2.0f;
        float padding = 75f;
        if (_items.Length <=3) {
            _arrowRight.SetActive(false);
            _arrowLeft.SetActive(false);
        } 
        else {
            bounds -= 50f;
        }

        for (int i = 0; i < _items.Length; i++) {
            RestoreItem item = showPopupAction.Items[i];            
            GameObject itemInstance = Instantiate(_restoreItemPrefab.gameObject) as GameObject;
            _items[i] = itemInstance.GetComponent<RestoreItemController>();	
            _items[i].Init(item.Name, showPopupAction.CountryCode.ToString(), item.CarrierId.ToString(), showPopupAction.DddLength,showPopupAction.PhoneNumberLength, item.Sku, null, item.LinkText, item.LinkUrl, item.ImageUrl, Close);
            _items[i].transform.SetParentAndCopyTransform(_scrollView.transform);

            // Each slot is the item width plus 75 of padding. With view width 900, item width 200
            // and four items, bounds is -500, so item 0 sits at -325, item 1 at -50 and item 3 at
            // 500.
            float NextX = padding + bounds + _items[i].GetSize().x/2 + i * (padding + _items[i].GetSize().x);
            _items[i].transform.localPosition = new Vector3(NextX, _items[i].transform.localPosition.y, 0);

            if (i == _items.Length-1){
                float colliderWidth = _scrollPanelBackgroundCollider.size.x;
                // Estimated far edge of the row. In the four-item example it is 975, so a 900-wide
                // collider becomes 975 wide with its center moved to 112.5.
                float BoundsEndX = padding + bounds + _items[i].GetSize().x/2 + (i+1) * (padding + _items[i].GetSize().x) + _items[i].GetSize().x;
                if (BoundsEndX > colliderWidth){
                    _scrollPanelBackgroundCollider.center = new Vector3((BoundsEndX- colliderWidth)/2.0f + padding, 0,0);
                    _scrollPanelBackgroundCollider.size = new Vector3(BoundsEndX, _scrollPanelBackgroundCollider.size.y , _scrollPanelBackgroundCollider.size.z);
                }
            }
        }
    }
}
