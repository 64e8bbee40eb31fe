/*
 * Number parental gate. SetupPopup shuffles the digits 1 to 9, shows the first three as localized
 * words and listens to every key button. HandleInput walks that sequence: a wrong key shakes the
 * content, resets the keys and restarts from the first number, while three correct keys in a row
 * start PopupOut with success. PopupOut plays the exit animations, waits for them, runs the
 * success callback only on success, logs tries and result, then closes. LateUpdate also closes the
 * popup without success after 30 seconds with no key press, or on escape.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ParentalGateOrangePopup : AbstractPopup
{
	#region Public Members

	public UILabel			_title;
	public UILabel			_description;
	public UILabel			_randomNumbers;
	public Clickable		_closeButton;
	public List<ParentalButton>	_keys;
	public UnityEngine.Animation	_contentAnimation;
	public UnityEngine.Animation	_lupiAnimation;

	#endregion //Public Members
	
	#region Private Members

	/// <summary>
	/// Length of the sequence the player must enter; SetupPopup formats exactly three numbers to
	/// match.
	/// </summary>
	private const int 		_numbersToMatch = 3;
	private float 			_inactivityTime;
	private const float		_maxInactivityTime = 30f;
	private const int 		_minNumber = 1;
	private const int 		_maxNumber = 9;
	/// <summary>
	/// Index in _chosenNumbers of the next expected key; returns to 0 on any wrong key.
	/// </summary>
	private int 			_currentNumberIndex;
	/// <summary>
	/// Set when PopupOut starts; it blocks a second close, a late success and the error shake.
	/// </summary>
	private bool			_isClosingPopup;
	/// <summary>
	/// Counts wrong attempts plus the final success; reset after each analytics log.
	/// </summary>
	private int 			_unlockTries;

	private List<int>		_chosenNumbers;

	/// <summary>
	/// Handlers are added with +=, so every handler registered through SetupPopup runs on success.
	/// </summary>
	private System.Action 		OnSuccessCallback;

	#endregion //Private Members
	
	#region Public methods

	public void			SetupPopup(System.Action onSuccessCallback)
	{
		OnSuccessCallback += onSuccessCallback;
	
		_title.text 		= LocationProvider.Instance.GetString("NumbersParentalGateTitle1");
		_description.text 	= LocationProvider.Instance.GetString("NumbersParentalGateTitle2");
		// This text is a format template, filled just below with three localized numbers.
		_randomNumbers.text = LocationProvider.Instance.GetString("NumbersParentalGateStringSecret");
		_closeButton.AddMethodToCallOnClick(OnClose);

		foreach (var key in _keys)
			key.InputAction += HandleInput;
	
		// Nine distinct shuffled values; only the first three are shown and checked, so the three
		// never repeat.
		_chosenNumbers 		= UniqueRandomGenerator(_minNumber, _maxNumber);

		_randomNumbers.text = string.Format(_randomNumbers.text, 
			GetLocalizedNumber(_chosenNumbers[0]), 
			GetLocalizedNumber(_chosenNumbers[1]), 
			GetLocalizedNumber(_chosenNumbers[2]));

		PopupIn();
	}

	#endregion //Public methods

	#region MonoBehavious

	private void			LateUpdate()
	{
		InactivtyChecker();
		UpdateEscapeButton(OnClose);
	}

	#endregion //MonoBehavious
	
	#region Private methods
	
	private void 			InactivtyChecker()
	{
		_inactivityTime += Time.deltaTime;
		
		// Each key press resets _inactivityTime in HandleInput, so the popup closes after 30
		// seconds without input.
		if (_inactivityTime > _maxInactivityTime)
			StartCoroutine(PopupOut());
	}
	
	/// <summary>
	/// Shuffles by keying each value with a random int in a SortedList and reading the values in
	/// key order. For example, keys 50→1, 12→2 and 99→3 give [2, 1, 3]. A repeated random key makes
	/// SortedList.Add throw.
	/// </summary>
	private List<int>		UniqueRandomGenerator(int minNumber, int maxNumber)
	{
		System.Random rnd 	= new System.Random();
		SortedList<int,int> sortedList = new SortedList<int, int>();
		
		for (int i = minNumber; i <= maxNumber; ++i)
			sortedList.Add(rnd.Next(), i);
		
		return sortedList.Values.ToList<int>();
	}

	private string 			GetLocalizedNumber(int number)
	{
		// The localization key is the prefix plus the digit; for example, 4 gives
		// "NumbersParentalGateValue4".
		return LocationProvider.Instance.GetString("NumbersParentalGateValue" + number.ToString());
	}

	private void			HandleInput(int keyPressed)
	{
		_inactivityTime = 0;
		// Once all three are matched, further keys only reset the inactivity timer.
		if (_currentNumberIndex < _numbersToMatch)
		{
			// Example with chosen [7, 2, 5]: pressing 7, 2, 9 shakes on 9, resets the index to 0
			// and makes tries 1. The 9 itself is not rechecked as a first press.
			if (_chosenNumbers[_currentNumberIndex] != keyPressed)
			{
				PlayErrorFeedback();
				_currentNumberIndex = 0;
				_unlockTries++;
			}
			else
			{
				_currentNumberIndex++;

				// If a close is already running, for example from the timeout, a late correct
				// sequence does not trigger success.
				if (_currentNumberIndex >= _numbersToMatch && !_isClosingPopup)
				{
					// The success counts as a try, so getting it right first time logs 1.
					_unlockTries++;
					StartCoroutine(PopupOut(true));
				}
			}
		}
	}
	
	private void			OnClose()
	{
		StartCoroutine(PopupOut());
	}

	private void			PopupIn()
	{
		_lupiAnimation.Play("LupiMoveIn");
		_contentAnimation.Play("FadeIn");
	}
	
	/// <summary>
	/// Only the first call does any work. The inactivity check keeps starting this every frame
	/// after the timeout, and those later calls end at once.
	/// </summary>
	private IEnumerator 	PopupOut(bool success = false)
	{
		if (!_isClosingPopup)
		{
			_isClosingPopup = true;

			_lupiAnimation.Play("LupiMoveOut");
			_contentAnimation.Play("FadeOut");

			// Polls each frame until both exit animations stop, so the callback and Close run only
			// after the popup has visibly left.
			while (_lupiAnimation.isPlaying || _contentAnimation.isPlaying)
				yield return null;

			if (success)
			{
				if (OnSuccessCallback != null)
					OnSuccessCallback();
			}

			// Logged for both outcomes, with the result in "Success".
			LogCompleteParentalGate("number", success);

			Close();
		}
	}

	private void 			PlayErrorFeedback()
	{
		if (!_isClosingPopup)
		{
			_contentAnimation.Play("ShakeFast");
			ResedParentalButtons();
		}
	}
	
	private void 			ResedParentalButtons()
	{
		foreach (var key in _keys)
			key.Reset();
	}

	#endregion //Private methods
	
	#region IScreen implementation

	/// <summary>
	/// Both screen hooks only yield one frame and do no work.
	/// </summary>
	public override IEnumerator Init()
	{
		yield return null;
	}
	
	public override IEnumerator Exit()
	{
		yield return null;
	}

	#endregion //IScreen implementation

	#region Analytics
	
	private void LogCompleteParentalGate(string type, bool status)
	{
		var parameters = new Dictionary<string, string>{
			{"Type",	type},
			{"Number of Tries", _unlockTries.ToString()},
			{"Success",	status.ToString()}
		};

		// Tries are cleared before sending the event, so a reused popup starts counting from zero.
		_unlockTries = 0;

		AnalyticsManager.Instance.LogEvent("Complete Parental Gate", parameters, AnalyticsOptions.FACEBOOK);
	}

	#endregion
}
