// Stands in for the Soomla in-app billing store. It is a billing stand-in that answers unpaid: every
// balance is 0 and a purchase never completes. Only a test's own call (StoreInventory.SetBalanceForTest)
// may set a balance.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualGood[] GetGoods();
	}

	public class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class PurchasableVirtualItem
	{
		public string Name, Description, ItemId;
		public PurchaseType PurchaseType;

		public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
			PurchaseType = purchaseType;
		}
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<bool> OnRestoreTransactionsFinished = delegate { };
		public static Action<int> OnUnexpectedStoreError = delegate { };
	}

	public static class SoomlaStore
	{
		internal static readonly Dictionary<string, VirtualGood> goods = new Dictionary<string, VirtualGood>();

		public static bool Initialized { get; private set; }

		static SoomlaStore()
		{
			EngineHost.Resetting += delegate
			{
				goods.Clear();
				Initialized = false;
				StoreEvents.OnSoomlaStoreInitialized = delegate { };
				StoreEvents.OnMarketPurchase = delegate { };
				StoreEvents.OnRestoreTransactionsFinished = delegate { };
				StoreEvents.OnUnexpectedStoreError = delegate { };
			};
		}

		public static bool Initialize(IStoreAssets storeAssets)
		{
			foreach (VirtualGood good in storeAssets.GetGoods()) goods[good.ItemId] = good;
			Initialized = true;
			StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		/// <summary>
		/// Empty here; in Soomla these calls start and stop the background billing service.
		/// </summary>
		public static void StartIabServiceInBg() { }
		public static void StopIabServiceInBg() { }

		// Nothing was ever bought here, so nothing comes back.
		public static void RestoreTransactions() { StoreEvents.OnRestoreTransactionsFinished(true); }
	}

	public static class StoreInventory
	{
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		static StoreInventory() { EngineHost.Resetting += balances.Clear; }

		/// <summary>
		/// An unknown item id gives 0 here, while Soomla throws VirtualItemNotFoundException.
		/// </summary>
		public static int GetItemBalance(string itemId)
		{
			int b;
			return balances.TryGetValue(itemId, out b) ? b : 0;
		}

		// The market is not reachable: the purchase is never completed and no balance changes.
		public static void BuyItem(string itemId, string payload)
		{
			// An unknown item id is only logged here; Soomla throws VirtualItemNotFoundException
			// for it.
			Debug.Log("Soomla: purchase of " + itemId + (SoomlaStore.goods.ContainsKey(itemId) ? "" : " (unknown item)") + " not completed: no billing here");
		}

		public static void SetBalanceForTest(string itemId, int balance) { balances[itemId] = balance; }
	}
}
