// Stand-in for NGUI's UI components (UIRoot, UIWidget, UITexture, UILabel, UISprite, UIButton, UIGrid, UIPopupList, UIProgressBar, UISlider), NGUITools and Localization. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Fixed-size root: the UI is manualHeight virtual pixels tall, which maps onto 2 world units (an orthographic UI camera of size 1).
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	void Update ()
	{
		if (manualHeight <= 0) return;
		float s = 2f / manualHeight;
		if (transform.localScale != new Vector3(s, s, s)) transform.localScale = new Vector3(s, s, s);
	}
}

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	// Anchoring is not simulated; the anchor target is only kept (SetAnchor(null) clears it).
	public Transform anchorTarget;

	public void SetDimensions (int w, int h) { width = w; height = h; }
	public void SetAnchor (Transform t) { anchorTarget = t; }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// As in NGUI, a button's enabled state is its collider's.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	// Sent by name (GameObject.SendMessage("OnClick")) as NGUI's UICamera does on a click.
	public void OnClick ()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public delegate void OnReposition ();

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public bool repositionNow = false;
	public OnReposition onReposition;

	public List<Transform> GetChildList ()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	// Lays the children out in child order from the top left: along x then down for Horizontal, down then along x for Vertical.
	public void Reposition ()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int col = arrangement == Arrangement.Horizontal ? along : across;
			int row = arrangement == Arrangement.Horizontal ? across : along;
			Transform child = list[i];
			child.localPosition = new Vector3(cellWidth * col, -cellHeight * row, child.localPosition.z);
		}
		if (onReposition != null) onReposition();
	}

	void LateUpdate ()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	// Setting a different value runs onChange with current set to this list.
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (value == null) return;
			UIPopupList old = current;
			current = this;
			try { EventDelegate.Execute(onChange); } finally { current = old; }
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	// 0..1; a change runs onChange with current set to this bar.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UIProgressBar old = current;
			current = this;
			try { EventDelegate.Execute(onChange); } finally { current = old; }
		}
	}
}

public class UISlider : UIProgressBar
{
}

public static class NGUITools
{
	public static void SetActive (GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}

// The languages are those the header of the "Localization" text resource names (KEY, then one column
// a language), read on first use; their text is not kept, since nothing looks it up.
public static class Localization
{
	static List<string> mOrder = new List<string>();
	static string mLanguage;

	public static string[] knownLanguages
	{
		get
		{
			TextAsset asset = mOrder.Count == 0 ? Resources.Load("Localization", typeof(TextAsset)) as TextAsset : null;
			if (asset != null)
				foreach (string name in asset.text.Split('\n')[0].Trim().Split(',').Skip(1)) mOrder.Add(name.Trim());
			return mOrder.Count == 0 ? null : mOrder.ToArray();
		}
	}

	public static string language
	{
		get { return mLanguage ?? (knownLanguages != null ? mOrder[0] : "English"); }
		set { mLanguage = value; }
	}
}
