// Stand-in for a device web view (a native page view laid over the game screen); keeps the page history; loads nothing.
using System;
using System.Collections.Generic;

namespace Web
{
	/// <summary>
	/// A page view over the game: LoadURL opens a page (recorded, not fetched), GoBack returns to
	/// the previous one, and OnPageLoaded reports each page shown, as a device view reports its
	/// page-finished callback. Margins and visibility are kept as set.
	/// </summary>
	public class WebView
	{
		private readonly List<string> history = new List<string>();

		public int marginLeft { get; private set; }
		public int marginTop { get; private set; }
		public int marginRight { get; private set; }
		public int marginBottom { get; private set; }

		public bool visible { get; private set; }
		public bool isDestroyed { get; private set; }

		/// <summary>Called with the url of each page shown (after LoadURL or GoBack).</summary>
		public event Action<string> OnPageLoaded;

		/// <summary>The page shown, or null before the first LoadURL.</summary>
		public string url { get { return history.Count > 0 ? history[history.Count - 1] : null; } }

		/// <summary>Pages shown so far, oldest first; the last one is the current page.</summary>
		public IList<string> History { get { return history.AsReadOnly(); } }

		public bool CanGoBack { get { return !isDestroyed && history.Count > 1; } }

		public void SetMargins(int left, int top, int right, int bottom)
		{
			marginLeft = left;
			marginTop = top;
			marginRight = right;
			marginBottom = bottom;
		}

		public void SetVisibility(bool isVisible)
		{
			visible = isVisible && !isDestroyed;
		}

		public void LoadURL(string pageUrl)
		{
			if (isDestroyed || string.IsNullOrEmpty(pageUrl))
				return;
			history.Add(pageUrl);
			PageLoaded();
		}

		public bool GoBack()
		{
			if (!CanGoBack)
				return false;
			history.RemoveAt(history.Count - 1);
			PageLoaded();
			return true;
		}

		/// <summary>Closes the view: it is hidden, forgets its pages and takes no more calls.</summary>
		public void Destroy()
		{
			visible = false;
			isDestroyed = true;
			history.Clear();
			OnPageLoaded = null;
		}

		private void PageLoaded()
		{
			Action<string> handler = OnPageLoaded;
			if (handler != null)
				handler(url);
		}
	}
}
