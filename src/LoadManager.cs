/*
 * Runs Unity WWW downloads as coroutines that report each stage to an optional listener: start,
 * started with the WWW object, progress once per frame while loading, then either error or
 * finished. The second variant fetches through Unity's versioned cache instead of a plain GET or
 * form POST. In both, the WWW is disposed one frame after the final callback, so listeners must
 * take what they need from it during that callback.
 */
using System.Collections;
using UnityEngine;

public class LoadManager
{
	public interface IWWWLoadListener
	{
		void onWWWLoadStart(string tag, string url);
		void onWWWLoadStarted(string tag, string url, WWW www);
		void onWWWLoadProgress(string tag, string url, float progress);
		void onWWWLoadFinished(string tag, string url, WWW www);
		void onWWWLoadError(string tag, string url, WWW www);
	}

	/// <summary>
	/// Must be driven by StartCoroutine; a null form issues a GET, and a non-null form issues a
	/// POST.
	/// </summary>
	public static IEnumerator DoWWWLoad(string tag, string url, WWWForm form, IWWWLoadListener listener)
	{
		LogUtil.Log("DoWWWLoad", tag + "; " + url);

		if (listener != null)
		{
			listener.onWWWLoadStart(tag, url);
		}

		WWW www;
		if (form == null)
		{   
			www = new WWW(url);
        }
		else
		{
			www = new WWW(url, form);
        }

		if (listener != null)
		{
			listener.onWWWLoadStarted(tag, url, www);
		}

		while (!www.isDone)
		{
			if (listener != null)
			{
				listener.onWWWLoadProgress(tag, url, www.progress);
			}

			yield return new WaitForEndOfFrame();
		}

		// The loop has already waited for isDone, so this yield resumes without further loading.
		yield return www;
		
		// A non-empty error string counts as failure, and in that case onWWWLoadFinished is not
		// called.
		if (!string.IsNullOrEmpty(www.error))
		{
			LogUtil.LogError("DoWWWLoad", "www.error: " + www.error);
			if (listener != null)
			{
				listener.onWWWLoadError(tag, url, www);
			}
		}
		else
		{
			if (listener != null)
			{
				listener.onWWWLoadFinished(tag, url, www);
			}
		}

		yield return new WaitForEndOfFrame();

		LogUtil.Log("DoWWWLoad", url + " www.Dispose");

		www.Dispose();
		www = null;
	}

	public static IEnumerator DoWWWLoadFromCacheOrDownload(string tag, string url, int version, IWWWLoadListener listener)
	{
		LogUtil.Log("DoWWWLoad", tag + "; " + url + "; " + version);

		if (listener != null)
		{
			listener.onWWWLoadStart(tag, url);
		}

		// For the same url, a version that is already cached is loaded from the cache rather than
		// downloaded again.
		WWW www = WWW.LoadFromCacheOrDownload(url, version);

		if (listener != null)
		{
			listener.onWWWLoadStarted(tag, url, www);
		}

		while (!www.isDone)
		{
			if (listener != null)
			{
				listener.onWWWLoadProgress(tag, url, www.progress);
			}

			yield return new WaitForEndOfFrame();
		}

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			LogUtil.LogError("DoWWWLoad", "www.error: " + www.error);
			if (listener != null)
			{
				listener.onWWWLoadError(tag, url, www);
			}
		}
		else
		{
			if (listener != null)
			{
				listener.onWWWLoadFinished(tag, url, www);
			}
		}

		yield return new WaitForEndOfFrame();

		LogUtil.Log("DoWWWLoad", url + " www.Dispose");

		www.Dispose();
		www = null;
	}


}
