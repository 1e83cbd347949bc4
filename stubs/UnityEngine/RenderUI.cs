// Stand-in for Unity's uGUI (UnityEngine.UI: Image, Text, InputField) and UnityEngine.Events (UnityAction<T0>, UnityEvent<T0>): state only, events call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in mListeners.ToArray()) a(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
	}

	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class InputField : MonoBehaviour
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string mText = string.Empty;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		// Setting the text from code fires onValueChanged when it changes, as in Unity.
		public string text
		{
			get { return mText; }
			set
			{
				string v = value ?? string.Empty;
				if (v == mText) return;
				mText = v;
				onValueChanged.Invoke(mText);
			}
		}

		// The user typing TEXT and leaving the field: the text is set (onValueChanged fires if it
		// changed), then onEndEdit fires with the final text.
		public void Type(string value)
		{
			text = value;
			onEndEdit.Invoke(mText);
		}
	}
}
