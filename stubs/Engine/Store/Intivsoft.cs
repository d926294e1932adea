// Stand-in for the in-house store plug-in under its older namespace (Intivsoft): forwards to the Torvevan billing stand-in, which answers unpaid.
using System;
using System.Collections.Generic;
using Intivsoft.Models;

namespace Intivsoft
{
	public enum InappStoreType
	{
		TStore,
		GooglePlay,
	}

	public static class InappStore
	{
		public static event Action<PurchaseBuyItem> OnMarketPurchase;
		public static event Action OnMarketPurchaseCancelled;
		public static event Action<string> OnMarketPurchaseFailed;
		public static event Action<List<PurchaseBuyItem>> OnGetPurchase;

		public static void Intialize() { Torvevan.InappStoreCore.Initialize(); }

		public static void SetVersion(int version) { Torvevan.InappStoreCore.SetVersion(version); }

		public static InappStoreType GetStoreType() { return (InappStoreType)Enum.Parse(typeof(InappStoreType), Torvevan.InappStore.GetStoreType().ToString()); }

		public static void AddItem(string itemId, string itemName, double price, double salePrice) { Torvevan.InappStoreCore.AddItem(itemId, itemName, price, salePrice); }

		public static void RefreshItems() { Torvevan.InappStoreCore.RefreshItems(); }

		public static List<InappItem> GetInappItems()
		{
			return Torvevan.InappStoreCore.Items.ConvertAll(i => new InappItem { itemId = i.itemId, itemName = i.itemName, sellPrice = i.sellPrice, status = Torvevan.InappStoreCore.Status });
		}

		/// Always fails with OnMarketPurchaseFailed: nothing can be paid here.
		public static void BuyItem(string itemId, string payload)
		{
			string error = Torvevan.InappStoreCore.BuyItem(itemId, payload);
			if (OnMarketPurchaseFailed != null) OnMarketPurchaseFailed(error);
		}

		/// Answers OnGetPurchase with the pending purchases: always none.
		public static void GetPurchase()
		{
			List<PurchaseBuyItem> list = new List<PurchaseBuyItem>();
			Torvevan.InappStoreCore.GetPurchase();
			if (OnGetPurchase != null) OnGetPurchase(list);
		}

		public static void RequestConsume(PurchaseBuyItem buyItem) { Torvevan.InappStoreCore.RequestConsume(buyItem == null ? null : buyItem.itemId); }
	}
}

namespace Intivsoft.Models
{
	public class PurchaseBuyItem
	{
		public InappStoreType storeType;
		public string itemId;
		public string payLoad;
		public Dictionary<string, string> extra = new Dictionary<string, string>();
	}

	public class InappItem
	{
		public string itemId;
		public string itemName;
		public string sellPrice;
		public string status;
	}
}
