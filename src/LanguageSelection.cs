using UnityEngine;

/// <summary>
/// Language selection screen populates the UIPopupList with the names of the localization languages.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	/// <summary>
	/// The list is filled in Awake, so it holds the languages before any Start runs.
	/// </summary>
	void Awake () { mList = GetComponent<UIPopupList>(); Refresh(); }
	void Start () { EventDelegate.Add(mList.onChange, delegate() { Localization.language = UIPopupList.current.value; }); }

	/// <summary>
	/// Refresh the list of languages.
	/// </summary>

	public void Refresh ()
	{
		// Does nothing without a list or known languages. Clearing first keeps repeated calls from
		// duplicating entries.
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.items.Clear();
			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i) mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}
	}
}
