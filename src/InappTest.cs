/*
 * Test screen for in-app coin purchases. Start registers six coin items whose ids depend on the
 * store type, hooks the purchase events and initializes the store. OnGUI then draws one buy button
 * per item, a refresh button, and a text field that shows the last purchase as JSON-like text.
 */
using Intivsoft.Models;
using Intivsoft;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class InappTest : MonoBehaviour {

	/// <summary>
	/// Written by OnMarketPurchase and read by OnGUI every frame; it stays empty until a purchase
	/// succeeds.
	/// </summary>
	public string OnMarketPurchaseResult = string.Empty;
	// Use this for initialization
	void Start () 
	{
		if (InappStore.GetStoreType() == InappStoreType.TStore) {
			InappStore.AddItem("1000020597", "30 코인", 0.0, 0.0);
			InappStore.AddItem("1000020598", "50 코인", 0.0, 0.0);
			InappStore.AddItem("1000020599", "100 코인", 0.0, 0.0);
			InappStore.AddItem("1000020600", "320 코인", 0.0, 0.0);
			InappStore.AddItem("1000020601", "550 코인", 0.0, 0.0);
			InappStore.AddItem("1000020602", "1200 코인", 0.0, 0.0);
		} else {
			InappStore.AddItem("el_30", "30 코인", 0.0, 0.0);
			InappStore.AddItem("el_50", "50 코인", 0.0, 0.0);
			InappStore.AddItem("el_100", "100 코인", 0.0, 0.0);
			InappStore.AddItem("el_320", "320 코인", 0.0, 0.0);
			InappStore.AddItem("el_550", "550 코인", 0.0, 0.0);
			InappStore.AddItem("el_1200", "1200 코인", 0.0, 0.0);
		}

		// The version, items and event handlers are all set before Intialize runs, and
		// RefreshItems then asks the store for the current item data.
		InappStore.SetVersion(1);
		InappStore.OnMarketPurchase += OnMarketPurchase;	
		InappStore.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		InappStore.OnMarketPurchaseFailed += OnMarketPurchaseFailed;
		
		InappStore.Intialize();
		InappStore.RefreshItems();
	}
	
	private void OnMarketPurchase(PurchaseBuyItem buyItem)
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("Store : {0}, ItemId : {1}, Payload : {2}\nExtra\n", buyItem.storeType.ToString(), buyItem.itemId, buyItem.payLoad);
		
		// first records whether the opening brace is written yet: extra {a:1, b:2} gives
		// {"a":"1","b":"2"}, and an empty extra still gives {} through the check after the loop.
		bool first = true;
		foreach(KeyValuePair<string, string> pair in buyItem.extra) {
			if(first) {
				sb.Append("{");
				first = false;	
			}else {
				sb.Append(",");
			}
			
			// Only values are escaped, through JSONObject.EncodeJsString; keys are written as they
			// are.
			sb.AppendFormat("\"{0}\":\"{1}\"", pair.Key, JSONObject.EncodeJsString(pair.Value));
		}
		if(first) {
			sb.Append("{");
		}
		sb.Append("}");
		
		OnMarketPurchaseResult = sb.ToString();
	}
	
	private void OnMarketPurchaseCancelled() {
	}
	
	private void OnMarketPurchaseFailed(string errorMessage) {
	}
	
	void OnGUI() 
	{		
		// Rows start at 1, so the first button sits at y = 40, and each item pushes the later
		// controls down one row.
		int count = 1;
		foreach(InappItem item in InappStore.GetInappItems()) {
			// Each button shows name, price and status, and buying sends the fixed payload "test".
			if(CustomButton(count++, item.itemName + ":" + item.sellPrice + ":" + item.status)) {
				//Buy Item
				InappStore.BuyItem(item.itemId, "test");
			}
		}
		
		if(CustomButton(count++, "Refresh Item")) {
			InappStore.RefreshItems();
		}
		
		CustomTextbox(count,OnMarketPurchaseResult);
	}
	
	bool CustomButton(int order, string title, float innerLeft = 0.0f)
	{
		float w = Screen.width - 200;
		float h = 30.0f;
		float x = 100 + innerLeft;
		// Each row takes 40 pixels, so order 3 gives y = (30 + 10) * 3 = 120, and the 100-pixel
		// margin on each side makes the width Screen.width - 200.
		float y = (h +  10) * order;		
		
		GUIStyle style = new GUIStyle("button");
		style.fontSize = 20;
		return GUI.Button(new Rect(x,y,w,h), title, style);
	}
	
	string CustomTextbox(int order, string text, float innerLeft = 0.0f)
	{
		float w = Screen.width - 200;
		float h = 200.0f;
		float x = 100 + innerLeft;
		// 20 * 2 * order matches the buttons' 40 pixels per row, so the text field lands right
		// below the last button.
		float y = 20    * 2* order;		
		
		GUIStyle style = new GUIStyle("TextArea");			
		style.fontSize = 20;
		return GUI.TextField(new Rect(x,y,w,h), text);
	}
}
