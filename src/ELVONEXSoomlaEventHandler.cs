using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store.ELVONEXStore
{
	/// <summary>
	/// Listens to the store. A completed purchase or restore of the premium item makes the game state
	/// check the premium balance at once, so the account status follows what the store reports.
	/// </summary>
	public class ELVONEXSoomlaEventHandler
	{
		public ELVONEXSoomlaEventHandler()
		{
			StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
			StoreEvents.OnMarketPurchase += onMarketPurchase;
			StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
			StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;
		}

		void onSoomlaStoreInitialized()
		{
			Debug.Log("SoomlaStore initialized");
		}

		void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
		{
			Debug.Log("Market purchase: " + pvi.ItemId);
			if (pvi.ItemId == ELVONEXSoomlaStoreAssets.PREMIUM_STATUS_ITEM_ID)
			{
				CheckPremiumNow();
			}
		}

		void onRestoreTransactionsFinished(bool success)
		{
			Debug.Log("Restore transactions finished: " + success);
			if (success)
			{
				CheckPremiumNow();
			}
		}

		void onUnexpectedStoreError(int errorCode)
		{
			Debug.LogError("Store error: " + errorCode);
		}

		void CheckPremiumNow()
		{
			if (ELVONEXGameStateController.Get())
			{
				ELVONEXGameStateController.Get().TimeToNextCheckPremium = 0.0f;
			}
		}
	}
}
