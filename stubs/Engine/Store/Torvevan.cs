// Stand-in for the in-house store plug-in (Torvevan.InappStore and models): a billing stand-in that answers unpaid, never reports a paid purchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Torvevan.Models;

namespace Torvevan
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

		public static void Intialize() { InappStoreCore.Initialize(); }

		public static void SetVersion(int version) { InappStoreCore.SetVersion(version); }

		public static InappStoreType GetStoreType() { return InappStoreType.GooglePlay; }

		public static void AddItem(string itemId, string itemName, double price, double salePrice) { InappStoreCore.AddItem(itemId, itemName, price, salePrice); }

		public static void RefreshItems() { InappStoreCore.RefreshItems(); }

		public static List<InappItem> GetInappItems()
		{
			return InappStoreCore.Items.ConvertAll(i => new InappItem { itemId = i.itemId, itemName = i.itemName, sellPrice = i.sellPrice, status = InappStoreCore.Status });
		}

		/// Always fails with OnMarketPurchaseFailed: nothing can be paid here.
		public static void BuyItem(string itemId, string payload)
		{
			string error = InappStoreCore.BuyItem(itemId, payload);
			if (OnMarketPurchaseFailed != null) OnMarketPurchaseFailed(error);
		}

		/// Answers OnGetPurchase with the pending purchases: always none.
		public static void GetPurchase()
		{
			List<PurchaseBuyItem> list = new List<PurchaseBuyItem>();
			InappStoreCore.GetPurchase();
			if (OnGetPurchase != null) OnGetPurchase(list);
		}

		public static void RequestConsume(PurchaseBuyItem buyItem) { InappStoreCore.RequestConsume(buyItem == null ? null : buyItem.itemId); }
	}

	// The part both plug-in namespaces share; each facade raises its own events.
	internal static class InappStoreCore
	{
		internal class Item
		{
			public string itemId;
			public string itemName;
			public string sellPrice;
		}

		internal const string NoPayment = "No payment can be made here: this build has no store (billing stand-in).";
		internal const string Status = "unavailable";

		static readonly List<Item> items = new List<Item>();
		static int version;

		internal static void Initialize()
		{
			Debug.Log("[InappStore] Intialize (billing stand-in: purchases answer unpaid)");
		}

		internal static void SetVersion(int value)
		{
			version = value;
		}

		internal static void AddItem(string itemId, string itemName, double price, double salePrice)
		{
			items.RemoveAll(i => i.itemId == itemId);
			items.Add(new Item { itemId = itemId, itemName = itemName, sellPrice = price.ToString(CultureInfo.InvariantCulture) });
		}

		internal static void RefreshItems()
		{
			Debug.Log("[InappStore] RefreshItems: " + items.Count + " item(s) (" + string.Join(", ", items.ConvertAll(i => i.itemId + " " + i.itemName).ToArray())
				+ "), none for sale here");
		}

		internal static List<Item> Items { get { return new List<Item>(items); } }

		internal static string BuyItem(string itemId, string payload)
		{
			Debug.Log("[InappStore] BuyItem " + itemId + " failed: " + NoPayment);
			return NoPayment;
		}

		internal static void GetPurchase()
		{
			Debug.Log("[InappStore] GetPurchase: no purchase");
		}

		internal static void RequestConsume(string itemId)
		{
			Debug.Log("[InappStore] RequestConsume " + itemId + ": nothing was bought");
		}
	}
}

namespace Torvevan.Models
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
