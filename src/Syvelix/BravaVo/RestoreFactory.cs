/*
 * Chooses how purchases are restored, based on the current content location. France and Great
 * Britain use a Kiwi-based controller fed with Fortumo or Boku SKUs respectively, and every other
 * location uses the carrier controller. Both factory methods return null when the built controller
 * fails IsValid, so callers must check for null.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	using System.Collections.Generic;
	using LitJson;
	using System;

	public class RestoreFactory {

		public static RestoreController CreateRestoreController(string carrierSku, List<string> dddNineDigits, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate) {
			// Codes are compared exactly, so a lowercase fr would take the carrier branch.
			bool isFrance = LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR");
			bool isUK = LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("GB");

			RestoreController restoreController = null;

			if(isFrance || isUK) {
				restoreController = new RestoreControllerKiwi(isFrance ? FortumoManager.Instance.Skus : BokuManager.Instance.Skus, flowTemplate);
			} else {
				restoreController = new RestoreControllerCarrier(carrierSku, dddNineDigits, true, flowTemplate);
			}

			return restoreController.IsValid() ? restoreController : null;
		}

		public static RestoreController CreateRestoreControllerPartner(int dddLength, int phoneLength, string countryCode, string carrierId, string carrierSku, List<string> dddNineDigits, string linkText, string linkUrl) {
			RestoreController restoreController = new RestoreControllerPartner(dddLength, phoneLength, countryCode, carrierId, carrierSku, dddNineDigits, linkText, linkUrl);
			
			return restoreController.IsValid() ? restoreController : null;
		}
	}
}
