/*
 * FortumoManager is a singleton MonoBehaviour that holds two SKU constants, PlayerPrefs key names
 * and success and fail delegates. Its Instance property finds the scene object lazily.
 * IsFortumoSKU returns false for every input.
 */
using System;
using UnityEngine;

public class FortumoManager : MonoBehaviour
{
	public const string SKU1 = "com.syvelix.bravavo.fortumo.1";
	public const string SKU2 = "com.syvelix.bravavo.fortumo.2";
	private const string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.syvelix.bravavo";
	private const string DisplayStringKey = "FotumoDisplayString";

	/// <summary>
	/// These key names are public so that other classes can read the same PlayerPrefs entries.
	/// </summary>
	public const string FortumoPendingSubscriptionKey = "FortumoPendingSubscriptionKey";
	public const string FortumoPendingKiwiRegisterKey = "FortumoPendingKiwiRegisterKey";

	private static FortumoManager _instance;

	public bool _testMode = false;

	private string[] _skus = { SKU1, SKU2 };
	private string _currentSku = string.Empty;
	private bool _pollForMessages = false;

	public System.Action SubscriptionSuccess;
	public System.Action SubscriptionFail;

	public string[] Skus
	{
		get { return _skus; }
	}

	public static FortumoManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// The scene is searched only while no instance is cached; if none is found, it
				// warns and returns null.
				_instance = (FortumoManager) FindObjectOfType(typeof(FortumoManager));
				
				if(_instance == null)
				{
					Debug.LogWarning("FortumoManager: Something is realy wrong here!");
				}
			}
			return _instance;	
		}
	}
	public static bool IsFortumoSKU(string sku)
	{
		return false;
	}
}
