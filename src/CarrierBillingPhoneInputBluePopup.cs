/*
 * Phone-number entry popup for carrier billing. SetupPopup wires the buttons, fills the localized
 * labels and any prefilled digits, and may submit at once. Submit locks the inputs and checks the
 * number with the base class's IsValidMsisdn. A valid number shows a spinner and goes to the
 * submit callback with the area code; an invalid one unlocks the inputs and shows an error. The
 * caller then calls StartCountdown, which swaps the spinner for a per-second countdown, or
 * OnError, which stops it and restores input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CarrierBillingPhoneInputBluePopup : CarrierBillingPhoneInputPopup
{
    // Actions
    private Action OnCloseCallback;
    private Action<string, string> OnSubmit;

    // State
    private List<string> _dddNineDigits;

    // User Interface
    public Clickable _submitButton;
    public Clickable _closeButton;
    public UIPanel _panel;
    public UIInput _dddInput;
    public UIInput _phoneInput;
    public UILabel _title;
    public UILabel _message;
    public UILabel _errorMessage;
    public UILabel _submitButtonLabel;
    public UILabel _bottomText;
    public UILabel _phone;
    public GameObject _waitingSprite;
    public UILabel _countdown;

    public void SetupPopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately,
                           Action<string, string> submitCallback, Action closeCallback)
    {
        // Storing popup handlers
        OnSubmit = submitCallback;
        OnCloseCallback = closeCallback;
        // Kept for Submit, which passes this list to the validator.
        _dddNineDigits = dddNineDigits;

        // Setting labels
        _submitButton.AddMethodToCallOnClick(Submit);
        // The close button calls the caller's callback directly, so closing the popup is left to
        // the caller.
        _closeButton.AddMethodToCallOnClick(closeCallback);
        _phone.text = LocationProvider.Instance.GetString("Phone");
        _title.text = LocationProvider.Instance.GetString("TypePhoneNumber");
        _message.text = LocationProvider.Instance.GetString("CarrierSubscriptionBodyNote");
        _bottomText.text = LocationProvider.Instance.GetString("BravaVoCarrierSubscriptionFootNote");
        _submitButtonLabel.text = LocationProvider.Instance.GetString("Submit");

        // Setting GameObjects
        _message.gameObject.SetActive(true);
        _errorMessage.gameObject.SetActive(false);
        _closeButton.gameObject.SetActive(true);
        _waitingSprite.gameObject.SetActive(false);
        _countdown.gameObject.SetActive(false);

        // Setting values, if available
        if(!string.IsNullOrEmpty(ddd) && _dddInput != null)
            _dddInput.value = ddd;

        _phoneInput.value = phone;

        // Submits the prefilled values as soon as setup ends.
        if (submitImmediately)
            Submit();
    }

    public override System.Collections.IEnumerator Init()
    {
        yield return null;
    }

    public override System.Collections.IEnumerator Exit()
    {
        yield return null;
    }

    public void LateUpdate()
    {
        // Escape runs the caller's close callback, and only while the close button's component is
        // enabled.
        if (_closeButton.enabled)
            UpdateEscapeButton(OnCloseCallback);
    }

    protected override void Submit()
    {
        string ddd = string.Empty;
        string phone = _phoneInput.value;

        if (_dddInput != null)
        {
            ddd = _dddInput.value;
            // The inputs and the submit collider are locked before validation, so a second tap
            // can't submit twice; OnInvalidPhone or OnError unlocks them.
            _dddInput.enabled = false;
        }

        _phoneInput.enabled = false;
        _submitButton.GetComponent<Collider>().enabled = false;

        Debug.Log("msisdn: " + phone);
        bool validated = IsValidMsisdn(ddd, phone, _dddNineDigits, _phoneInput);

        // If everything is ok
        if (validated)
        {
            // Re-read after validation, which received the field and may have changed its value;
            // the re-read value is what gets submitted.
            phone = _phoneInput.value;
            _message.gameObject.SetActive(false);
            _errorMessage.gameObject.SetActive(false);
            // With the close button hidden, the popup waits for the caller to call StartCountdown
            // or OnError.
            _closeButton.gameObject.SetActive(false);
            _waitingSprite.gameObject.SetActive(true);

            Debug.Log("phone_digits: " + ddd + ", " + phone);
            OnSubmit(ddd, phone);
        }
        else
        {
            // If not, disable waiting spinner
            OnInvalidPhone();
        }
    }

    /// <summary>
    /// Starts the countdown before closing this modal.
    /// </summary>
    public override void StartCountdown()
    {
        _waitingSprite.gameObject.SetActive(false);
        _countdown.gameObject.SetActive(true);

        // Shows 45 at once, because the coroutine's first update comes only after a second.
        _countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), "45");
        StartCoroutine(Countdown(45));
    }

    /// <summary>
    /// Countdown coroutine.
    /// </summary>
    private IEnumerator Countdown(int maxSeconds)
    {
        int seconds = maxSeconds;

        while (seconds >= 0)
        {
            float currentTime = 0.0f;

            // Adds up frame time until at least a second passes; the next pass resets the timer
            // and drops any overshoot, so ticks never run fast.
            while (currentTime < 1.0f)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }

            _countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), seconds.ToString());
            // The loop ends after showing 0; it only updates the label and closes nothing.
            seconds--;
        }
    }

    public override string GetDDD()
    {
        return _dddInput != null ? _dddInput.value : string.Empty;
    }

    public override string GetPhone()
    {
        return _phoneInput.value;
    }

    protected override void OnInvalidPhone()
    {
        // Enabling input, submit button and error message
        if (_dddInput != null)
            _dddInput.enabled = true;

        _phoneInput.enabled = true;
        _submitButton.GetComponent<Collider>().enabled = true;
        // The invalid path never hid the close button or showed the spinner, so unlike OnError
        // this leaves them as they are.
        _errorMessage.text = LocationProvider.Instance.GetString("TelephoneMinLength");
        _message.gameObject.SetActive(false);
        _errorMessage.gameObject.SetActive(true);
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine running on this popup, not only the countdown.
    /// </summary>
    public override void OnError(string errorMessage)
    {
        // Stopping coroutines, like the counter
        StopAllCoroutines();

        // Enabling inputs again
        if (_dddInput != null)
            _dddInput.enabled = true;

        _phoneInput.enabled = true;
        _submitButton.GetComponent<Collider>().enabled = true;
        _errorMessage.text = errorMessage;
        _message.gameObject.SetActive(false);
        _errorMessage.gameObject.SetActive(true);
        _closeButton.gameObject.SetActive(true);
        _waitingSprite.gameObject.SetActive(false);
        _countdown.gameObject.SetActive(false);
    }
}
