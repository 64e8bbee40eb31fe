/*
 * Confirmation popup for a subscription. SetupPopup sets the title and message, makes the quit
 * button close the popup, and gives the confirm button the caller's action followed by Close. The
 * confirm label comes from the "Subscribe" string and is upper-cased for the orange template. Exit
 * removes the same handlers again.
 */
using UnityEngine;
using System.Collections;
using System;
using Syvelix.BravaVo;

public class SubscriptionConfirmationPopup : AbstractPopup {

	public Clickable _quitButton;
	public Clickable _confirmButton;
	
	public UILabel _title;
	public UILabel _message;
    public UILabel _confirmButtonLabel;
    
    public SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;
    
    private System.Action _quitAction;
    private System.Action _confirmAction;

    /**
     * AbstractPopup
     */
     override public IEnumerator Init() {
        yield return null;
    }
    
    /// <summary>
    /// The confirm action is kept in a field because Exit needs that same delegate to remove it.
    /// </summary>
    public void SetupPopup(string title , string message, System.Action confirmAction) {
        _title.text = title;
        _message.text = message;
        _confirmAction = confirmAction;
        
        _quitButton.AddMethodToCallOnClick(new Action(Close));
        
        if (_confirmAction != null)
            _confirmButton.AddMethodToCallOnClick(_confirmAction);
            
        _confirmButtonLabel.text = LocationProvider.Instance.GetString("Subscribe");
        if (_flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
            _confirmButtonLabel.text = _confirmButtonLabel.text.ToUpper();
        _confirmButton.AddMethodToCallOnClick(new Action(Close));
    }
    
    override public IEnumerator Exit() {
        // A new Action(Close) equals the one added in SetupPopup, because delegate equality
        // compares target and method.
        _quitButton.RemoveMethodToCallOnClick(new Action(Close));
        if (_confirmAction != null)
            _confirmButton.RemoveMethodToCallOnClick(_confirmAction);
        _confirmButton.RemoveMethodToCallOnClick(new Action(Close));

        yield return null;
    }
}
