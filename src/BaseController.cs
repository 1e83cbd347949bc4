/*
 * Gives each game controller a shared loader for textures and asset bundles, plus a counted
 * loading indicator. Every load becomes a LoadTask stored in mLoadTaskTable under its url. A
 * listener object passed to LoadManager updates that task's status and forwards start, progress,
 * finish and error to virtual hooks that subclasses override. Texture requests wait in a list and
 * run one at a time, the next starting when the listener reports finish or error, while asset
 * bundle requests start at once. A request for a url already in the table does not load again but
 * waits in a coroutine until that task finishes, and on destroy, coroutines are stopped, stored
 * resources released and the indicator hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 游戏控制器基类.
/// </summary>
public abstract class BaseController : MonoBehaviour
{
	public const string TAG_ADD_MODEL = "ADD_MODEL";
	public const string TAG_REPLACE_MODEL = "REPLACE_MODEL";
	public const string TAG_BACKGROUND_IMAGE = "BACKGROUND_IMAGE";
	public const string TAG_PERSON_IMAGE = "PERSON_IMAGE";
	public const string TAG_TOP_IMAGE = "TOP_IMAGE";
	public const string TAG_LIMBS_IMAGE = "LIMBS_IMAGE";
	public const string TAG_HAIR_IMAGE = "HAIR_IMAGE";
	public const string TAG_TEXTURE_IMAGE = "TEXTURE_IMAGE";
	public const string TAG_GOODS_IMAGE = "GOODS_IMAGE";

	/// <summary>
	/// Number of showLoadingIndicator calls not yet matched by hideLoadingIndicator; the native
	/// indicator is hidden only when it falls back below one.
	/// </summary>
	private int mShowLoadingDialogCount = 0;

	/// <summary>
	/// 资源来源.
	/// </summary>
	public enum DataFrom
	{
		File,
		Http,
	}

	/// <summary>
	/// Maps each task's url to its LoadTask. Textures and bundles share this table, so a url holds
	/// at most one entry of either kind, and an entry stays after loading until a destroy method or
	/// a load error removes it.
	/// </summary>
	private Hashtable mLoadTaskTable = new Hashtable();

	public enum LoadStatus
	{
		/// <summary>
		/// Value of a new LoadTask; listeners move it to Loading when the load starts, then to
		/// LoadFinished or LoadFailed.
		/// </summary>
		Unload,
		Loading,
		LoadFinished,
		LoadFailed
	}

	/// <summary>
	/// One load request: the listener fills in www and the result, and data is the caller's object
	/// handed back unchanged to every hook.
	/// </summary>
	public class LoadTask : BaseData
	{
		public LoadStatus loadStatus;
		public DataFrom dataFrom;
		public string tag;
		public string url;
		public int version; // assetbundle 才需要
		public object data;
		public WWW www;
		public Texture2D texture2D;
		public AssetBundle assetBundle;
	}

	/// <summary>
	/// Uses the runtime type, so logs from a subclass carry the subclass's name.
	/// </summary>
	public string LogTag
	{
		get
		{
			return GetType().Name;
		}
	}

	/// <summary>
	/// 统一的开始.
	/// </summary>
	protected void Start()
	{
		LogUtil.Log(LogTag, "Start...");
	}

	/// <summary>
	/// 统一的销毁.
	/// </summary>
	protected void OnDestroy()
	{
		LogUtil.Log(LogTag, "OnDestroy...");
		// Ends the LoadManager loads and waiting coroutines that this component started before the
		// tasks they point at are released below.
		StopAllCoroutines();

		DestroyAllLoadedResource();

		// Only when shows are outstanding, so a controller with no pending show sends no hide
		// call.
		if (mShowLoadingDialogCount > 0)
		{
			hideAllLoadingIndicator();
		}
	}
	
	protected void OnApplicationPause(bool pauseStatus)
	{
		LogUtil.Log(LogTag, "OnApplicationPause: " + pauseStatus);
		// Only pausing (true) resets the indicator; resuming returns without touching it.
		if (pauseStatus == false)
		{
			return;	
		}

		hideAllLoadingIndicator();
	}

	/// <summary>
	/// Scans every key, so lookup cost grows with the table; Hashtable order is unspecified, so if
	/// two keys match one url, which task is returned is not fixed. Returns null when none match.
	/// </summary>
	public LoadTask GetLoadTask(string url)
	{
		foreach (string key in mLoadTaskTable.Keys)
		{
			// A stored key matches the url itself or the url with a scheme put in front of it
			// (file://, http://), as the loaders store it.
			if (key == url || key.EndsWith("://" + url))
			{
				return mLoadTaskTable[key] as LoadTask;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the texture only once its task is LoadFinished; a missing, loading or failed task
	/// all give null, so callers cannot tell those apart from this result.
	/// </summary>
	public Texture2D GetLoadedTexture2D(string url)
	{
		LoadTask task = GetLoadTask(url);
		if (task != null && task.loadStatus == LoadStatus.LoadFinished)
		{
			return task.texture2D;
		}
		return null;
	}

	/// <summary>
	/// Same rule for bundles: null unless the task for the url is LoadFinished.
	/// </summary>
	public AssetBundle GetLoadedAssetBundle(string url)
	{
		LoadTask task = GetLoadTask(url);
		if (task != null && task.loadStatus == LoadStatus.LoadFinished)
		{
			return task.assetBundle;
		}
		return null;
	}

	// 销毁对应texture2D
	private void destroyLoadedTexture2D(LoadTask task)
	{
		// Errors during release are swallowed so the destroy loops go on to the remaining tasks.
		try
		{
			if (task.texture2D != null)
			{
				Destroy(task.texture2D);
				task.texture2D = null;
				LogUtil.Log(LogTag, "destroyLoadedTexture2D from: " + task.url);
			}
		}
		catch
		{
			// do nothing here.
		}
	}

	// 销毁对应assetbundle
	private void destroyLoadedAssetBundle(LoadTask task)
	{
		// Failures are swallowed here as well, so one bad bundle does not stop the callers' loops.
		try
		{
			// check assetBundle first
			if (task.assetBundle != null)
			{
				task.assetBundle.Unload(true);
				task.assetBundle = null;
				Resources.UnloadAsset(task.assetBundle);
				LogUtil.Log(LogTag, "destroyLoadedAssetBundle from: " + task.url + "; assetBundle");
			}

			// check www second
			if (task.www != null && task.www.assetBundle != null)
			{
				task.www.assetBundle.Unload(true);
				task.www.Dispose();
				Resources.UnloadAsset(task.www.assetBundle);
				LogUtil.Log(LogTag, "destroyLoadedAssetBundle from: " + task.url + "; www");
			}
		}
		catch
		{
			// do nothing here.
		}
	}

	/// <summary>
	/// 销毁指定链接对应的资源.
	/// </summary>
	public void DestroyLoadedResource(string url)
	{
		// Finds the task with GetLoadTask's matching, so a url without its scheme still reaches
		// it; does nothing when no task matches.
		LoadTask task = GetLoadTask(url);
		if (task != null)
		{
			destroyLoadedTexture2D(task);
			
			destroyLoadedAssetBundle(task);
			
			// The task's own url is removed, not the argument, because the stored key can carry a
			// scheme that the url passed in lacks.
			mLoadTaskTable.Remove(task.url);
		}
	}

	/// <summary>
	/// 销毁所有的texture2D.
	/// </summary>
	public void DestroyAllLoadedTexture2D()
	{
		// Iterates over a copy because removing from a Hashtable while enumerating it throws; only
		// tasks holding a texture are released and removed.
		Hashtable table = mLoadTaskTable.Clone() as Hashtable;
		foreach (LoadTask task in table.Values)
		{
			if (task.texture2D != null)
			{
				destroyLoadedTexture2D(task);
				
				mLoadTaskTable.Remove(task.url);
			}
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// 销毁所有的assetBundle.
	/// </summary>
	public void DestroyAllLoadedAssetBundle()
	{
		// Same copy-then-remove pattern, limited to tasks whose assetBundle is set; tasks still
		// loading or holding only a texture are kept.
		Hashtable table = mLoadTaskTable.Clone() as Hashtable;
		foreach (LoadTask task in table.Values)
		{
			if (task.assetBundle != null)
			{
				destroyLoadedAssetBundle(task);
				
				mLoadTaskTable.Remove(task.url);
			}
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// 销毁所有的资源.
	/// </summary>
	public void DestroyAllLoadedResource()
	{
		// 销毁所有资源
		foreach (LoadTask task in mLoadTaskTable.Values)
		{
			destroyLoadedTexture2D(task);

			destroyLoadedAssetBundle(task);
		}
		
		// The table is cleared after the loop instead of removing entries inside it, which would
		// break the enumeration; tasks still loading are dropped too.
		mLoadTaskTable.Clear();
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// 显示加载指示器.
	/// </summary>
	protected void showLoadingIndicator()
	{
		// Each call increments the count and asks the platform to show, even if already shown;
		// when PlatformMessageHandler.instance is null only the count changes.
		mShowLoadingDialogCount++;
		
		LogUtil.Log(LogTag, "showLoadingIndicator: " + mShowLoadingDialogCount);
		
		if (PlatformMessageHandler.instance != null)
		{
			PlatformMessageHandler.instance.CallShowLoadingIndicator();
		}
	}
	
	/// <summary>
	/// 隐藏加载指示器.
	/// </summary>
	protected void hideLoadingIndicator()
	{
		// Never lets the count go below zero. Two shows then one hide leave 1 and the indicator
		// stays; a second hide reaches 0 and hides it. With the count already 0, a hide call is
		// still sent.
		if (mShowLoadingDialogCount > 0)
		{
			mShowLoadingDialogCount--;
		}
		
		LogUtil.Log(LogTag, "hideLoadingIndicator: " + mShowLoadingDialogCount);

		if (mShowLoadingDialogCount < 1 && PlatformMessageHandler.instance != null)
		{
			PlatformMessageHandler.instance.CallHideLoadingIndicator();
		}
	}
	
	/// <summary>
	/// 隐藏所有加载指示器.
	/// </summary>
	protected void hideAllLoadingIndicator()
	{
		// Drops every outstanding show at once; used on destroy and on pause.
		mShowLoadingDialogCount = 0;
		
		if (PlatformMessageHandler.instance != null)
		{
			PlatformMessageHandler.instance.CallHideLoadingIndicator();
		}
	}

	// 排队加载
	private List<LoadTask> mPrepareLoadTexture2DTaskList = new List<LoadTask>();
	/// <summary>
	/// True from the moment a texture task is started until its listener reports finish or error;
	/// while true, new texture requests only join the queue.
	/// </summary>
	private bool mTexture2DIsLoading = false;

	#region Texture2D 消息处理

	/// <summary>
	/// Texture2D加载开始.
	/// </summary>
	protected virtual void onTexture2DLoadStarted(string tag, string url, object data)
	{
		// do nothing
	}
	
	/// <summary>
	/// Texture2D的加载进度.
	/// </summary>
	protected virtual void onTexture2DLoadProgress(string tag, string url, float progress, object data)
	{
		// do nothing
	}
	
	/// <summary>
	/// Texture2D加载结束.
	/// </summary>
	protected virtual void onTexture2DLoadFinished(string tag, string url, Texture2D texture2D, object data)
	{
		// do nothing
	}

	/// <summary>
	/// Texture2D加载出错.
	/// </summary>
	protected virtual void onTexture2DLoadError(string tag, string url, WWW www, object data)
	{
		// do nothing
	}

	/// <summary>
	/// Bridges LoadManager callbacks for one texture task to the controller: it updates the task's
	/// status and fields, calls the virtual hooks, and on finish or error clears
	/// mTexture2DIsLoading and starts the next queued task.
	/// </summary>
	private class OnTexture2DLoadListener : LoadManager.IWWWLoadListener
	{
		private BaseController mController;
		private LoadTask mTask;
		
		public OnTexture2DLoadListener(BaseController controller, LoadTask task)
		{
			mController = controller;
			mTask = task;
		}
		
		public void onWWWLoadStart(string tag, string url)
		{
			LogUtil.Log(tag, "onWWWLoadStart: " + url);
			
			mTask.loadStatus = LoadStatus.Loading;
			
			mController.onTexture2DLoadStarted(tag, url, mTask.data);
		}
		
		public void onWWWLoadStarted(string tag, string url, WWW www)
		{
			LogUtil.Log(tag, "onWWWLoadStarted: " + url);
			
			// Keeps the WWW on the task so destroyLoadedAssetBundle can reach it later.
			mTask.www = www;
		}
		
		public void onWWWLoadProgress(string tag, string url, float progress)
		{
			mTask.loadStatus = LoadStatus.Loading;
			
			mController.onTexture2DLoadProgress(tag, url, progress, mTask.data);
		}
		
		public void onWWWLoadFinished(string tag, string url, WWW www)
		{
			LogUtil.Log(tag, "onWWWLoadFinished: " + url + "; " + www.texture);

			// Status and texture are set before the hook runs, so GetLoadedTexture2D already
			// returns the texture inside onTexture2DLoadFinished and waiting coroutines stop
			// polling at their next frame.
			mTask.loadStatus = LoadStatus.LoadFinished;
			mTask.texture2D = www.texture;
			
			// An exception from the subclass hook is logged so the queue still advances below;
			// otherwise mTexture2DIsLoading would stay true and no further texture would load.
			try
			{
				mController.onTexture2DLoadFinished(tag, url, mTask.texture2D, mTask.data);
			}
			catch (System.Exception e)
			{
				LogUtil.LogException(e);
			}
			System.GC.Collect();
			
			mController.mTexture2DIsLoading = false;
			mController.startNextTexture2DLoadTask();
		}
		
		public void onWWWLoadError(string tag, string url, WWW www)
		{
			LogUtil.Log(tag, "onWWWLoadError: " + url + "; " + www.error);
			
			mTask.loadStatus = LoadStatus.LoadFailed;
			
			// Removing the failed task also ends any waiting coroutine's loop for this url with no
			// task found, so it issues its own load request.
			mController.DestroyLoadedResource(url);
			
			mController.onTexture2DLoadError(tag, url, www, mTask.data);
			
			System.GC.Collect();
			
			mController.mTexture2DIsLoading = false;
			// Error and finish both advance the queue, so one failed url does not block those
			// behind it.
			mController.startNextTexture2DLoadTask();
		}
	}

	// 启动下一个Texture2D加载任务.
	private void startNextTexture2DLoadTask()
	{
		// With an empty queue nothing starts and mTexture2DIsLoading keeps its value, which is
		// false after a finish or error.
		if(mPrepareLoadTexture2DTaskList.Count <1) return;
		LoadTask task = mPrepareLoadTexture2DTaskList[0];

			LogUtil.Log(LogTag, "startNextTexture2DLoadTask: \n" + task);

			mPrepareLoadTexture2DTaskList.RemoveAt(0);
			
			// A url already in the table, loaded or still loading, is not loaded twice: a
			// coroutine waits for the existing task and the method recurses to the next queued
			// one. StartCoroutine runs the coroutine up to its first yield at once, so for an
			// already finished task the hook fires before this returns.
			if (GetLoadTask(task.url) != null)
			{
				LogUtil.LogWarning(LogTag, "the task is exist, goto next task.");
				StartCoroutine(waitingForTexture2DTaskLoaded(task));
				startNextTexture2DLoadTask();
				
				return;
			}
			
			// The task enters the table before its load starts, so later requests for the same url
			// see it and wait.
			mLoadTaskTable.Add(task.url, task);
			mTexture2DIsLoading = true;
			
			OnTexture2DLoadListener listener = new OnTexture2DLoadListener(this, task);
			StartCoroutine(LoadManager.DoWWWLoad(task.tag, task.url, null, listener));
	}

	private IEnumerator waitingForTexture2DTaskLoaded(LoadTask newTask)
	{
		LoadTask task;
		// Polls at the end of every frame; the loop ends when the task reaches LoadFinished or
		// leaves the table, as on error or destroy.
		while ((task = GetLoadTask(newTask.url)) != null &&
		       task.loadStatus != LoadStatus.LoadFinished)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// A finished task is reported under the waiting request's own tag and data, not those of
		// the task that loaded it.
		if (task != null && task.texture2D != null)
		{
			onTexture2DLoadFinished(newTask.tag, newTask.url, task.texture2D, newTask.data);
		}
		else
		{
			// A task that finished without a texture is dropped first, so the new request loads
			// instead of waiting on it again.
			if (task != null)
			{
				DestroyLoadedResource(task.url);
			}
			// The retry goes through LoadTexture2D, which queues the request again as a new task.
			LoadTexture2D(newTask.tag, newTask.url, newTask.data);
		}
	}

	/// <summary>
	/// Loads the texture2 d.
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="url">URL.</param>
	/// <param name="data">Data.</param>
	public void LoadTexture2D(string tag, string url, object data)
	{
		LogUtil.Log(LogTag, "LoadTexture2D: tag=" + tag + "; url=" + url + "; data=" + data);
		
		// A plain prefix test: http and https urls take the http route, anything else is treated
		// as a file path, and a null url throws here.
		if (url.StartsWith("http"))
		{
			loadTexture2DFromHttp(tag, url, data);
		}
		else
		{
			loadTexture2DFromFile(tag, url, data);
		}
	}

	/// <summary>
	/// Loads the texture2 d from file.
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="path">Path.</param>
	/// <param name="data">Data.</param>
	private void loadTexture2DFromFile(string tag, string path, object data)
	{
		// The normalized path is what becomes the task's url and table key.
		path = U3DUtils.EnsureFileIdentifier(path);

		LogUtil.Log(LogTag, "loadTexture2DFromFile: tag=" + tag + "; path=" + path + "; data=" + data);

		LoadTask task = new LoadTask();
		task.dataFrom = DataFrom.File;
		task.tag = tag;
		task.url = path;
		task.data = data;
		
		// 加入队列
		mPrepareLoadTexture2DTaskList.Add(task);
		
		// Only starts the queue when nothing is loading; otherwise the running load's listener
		// starts it on finish or error.
		if (!mTexture2DIsLoading)
		{
			startNextTexture2DLoadTask();
		}
	}

	/// <summary>
	/// Loads the texture2 d from http.
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="url">URL.</param>
	/// <param name="data">Data.</param>
	private void loadTexture2DFromHttp(string tag, string url, object data)
	{
		url = U3DUtils.EnsureHttpIdentifier(url);

		LogUtil.Log(LogTag, "loadTexture2DFromHttp: tag=" + tag + "; url=" + url + "; data=" + data);

		LoadTask task = new LoadTask();
		task.dataFrom = DataFrom.Http;
		task.tag = tag;
		task.url = url;
		task.data = data;
		
		// 加入队列
		mPrepareLoadTexture2DTaskList.Add(task);
		
		if (!mTexture2DIsLoading)
		{
			startNextTexture2DLoadTask();
		}
	}

	#endregion

	#region AssetBundle 消息处理

	/// <summary>
	/// AssetBundle加载开始.
	/// </summary>
	protected virtual void onAssetBundleLoadStarted(string tag, string url, object data)
	{
		// do nothing
	}
	
	/// <summary>
	/// AssetBundle的加载进度.
	/// </summary>
	protected virtual void onAssetBundleLoadProgress(string tag, string url, float progress, object data)
	{
		// do nothing
	}
	
	/// <summary>
	/// AssetBundle加载结束.
	/// </summary>
	protected virtual void onAssetBundleLoadFinished(string tag, string url, AssetBundle assetBundle, object data)
	{
		// do nothing
	}
	
	/// <summary>
	/// AssetBundle加载出错.
	/// </summary>
	protected virtual void onAssetBundleLoadError(string tag, string url, WWW www, object data)
	{
		// do nothing
	}

	/// <summary>
	/// Like the texture listener but with no queue to advance: bundle loads run side by side, so
	/// finish and error only update the task and call the hooks.
	/// </summary>
	private class OnAssetBundleLoadListener : LoadManager.IWWWLoadListener
	{
		private BaseController mController;
		private LoadTask mTask;
		
		public OnAssetBundleLoadListener(BaseController controller, LoadTask task)
		{
			mController = controller;
			mTask = task;
		}
		
		public void onWWWLoadStart(string tag, string url)
		{
			LogUtil.Log(tag, "onWWWLoadStart: " + url);
			
			mTask.loadStatus = LoadStatus.Loading;
			
			mController.onAssetBundleLoadStarted(tag, url, mTask.data);
		}
		
		public void onWWWLoadStarted(string tag, string url, WWW www)
		{
			LogUtil.Log(tag, "onWWWLoadStarted: " + url);
			
			mTask.www = www;
		}
		
		public void onWWWLoadProgress(string tag, string url, float progress)
		{
			mTask.loadStatus = LoadStatus.Loading;
			
			mController.onAssetBundleLoadProgress(tag, url, progress, mTask.data);
		}
		
		public void onWWWLoadFinished(string tag, string url, WWW www)
		{
			LogUtil.Log(tag, "onWWWLoadFinished: " + url + "; " + www.assetBundle);

			// The bundle is stored before the status becomes LoadFinished, so a waiting coroutine
			// that sees the status also finds the bundle.
			mTask.assetBundle = www.assetBundle;
			mTask.loadStatus = LoadStatus.LoadFinished;

            // As with textures, an exception from the subclass hook is logged instead of escaping
            // into LoadManager's load.
            try
            {
                mController.onAssetBundleLoadFinished(tag, url, www.assetBundle, mTask.data);
            }
            catch (System.Exception e)
            {
                LogUtil.LogException(e);
            }
			System.GC.Collect();
		}
		
		public void onWWWLoadError(string tag, string url, WWW www)
		{
			LogUtil.Log(tag, "onWWWLoadError: " + url + "; " + www.error);
			
			mTask.loadStatus = LoadStatus.LoadFailed;
			
			// Removing the failed task lets waiting coroutines for this url leave their loop and
			// request the bundle again.
			mController.DestroyLoadedResource(url);
			
			mController.onAssetBundleLoadError(tag, url, www, mTask.data);
			
			if (www.assetBundle != null)
			{
				www.assetBundle.Unload(true);
				Resources.UnloadAsset(www.assetBundle);
			}
			System.GC.Collect();
		}
	}
	
	/// <summary>
	/// Same waiting as for textures, but the retry calls LoadAssetBundleFromCacheOrDownload with
	/// the waiting request's version.
	/// </summary>
	private IEnumerator waitingForAssetbundleTaskLoaded(LoadTask newTask)
	{
		LoadTask task;
		while ((task = GetLoadTask(newTask.url)) != null && 
		       task.loadStatus != LoadStatus.LoadFinished)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (task != null && task.assetBundle != null)
		{
			onAssetBundleLoadFinished(newTask.tag, newTask.url, task.assetBundle, newTask.data);
		}
		else
		{
			// A task that finished without a bundle is dropped first, so the new request loads
			// instead of waiting on it again.
			if (task != null)
			{
				DestroyLoadedResource(task.url);
			}
			LoadAssetBundleFromCacheOrDownload(newTask.tag, newTask.url, newTask.version, newTask.data);
		}
	}

	/// <summary>
	/// Loads the assetbundle from cache or download.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="data">Data.</param>
	public void LoadAssetBundleFromCacheOrDownload(string tag, string url, int version, object data)
	{
		// Picks the scheme by the same prefix test LoadTexture2D uses; the private overload
		// applies it to the url.
		string identifier;
		if (url.StartsWith("http"))
		{
			identifier = Consts.Identifier_Http;
		}
		else
		{
			identifier = Consts.Identifier_File;
		}

		loadAssetBundleFromCacheOrDownload(tag, identifier, url, version, data);
	}

	/// <summary>
	/// Loads the assetbundle from cache or download.
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="identifier">Identifier.</param>
	/// <param name="url">URL.</param>
	/// <param name="version">Version.</param>
	/// <param name="data">Data.</param>
	private void loadAssetBundleFromCacheOrDownload(string tag, string identifier, string url, int version, object data)
	{
		url = U3DUtils.EnsureUrlIdentifier(url, identifier);
		
		LoadTask task = new LoadTask();
		// The source follows the identifier rather than the url, so it agrees with the scheme
		// chosen above.
		if (identifier.Contains(Consts.Identifier_Http))
		{
			task.dataFrom = DataFrom.Http;
		}
		else
		{
			task.dataFrom = DataFrom.File;
		}
		task.tag = tag;
		task.url = url;
		task.version = version;
		task.data = data;

		// 检查任务列表是否存在
		if (GetLoadTask(url) != null)
		{
			// An existing task for this url, loaded or loading, is waited on instead of starting a
			// second download.
			StartCoroutine(waitingForAssetbundleTaskLoaded(task));
			return;
		}
		
		// 加入任务列表
		mLoadTaskTable.Add(task.url, task);
	
		// load
		OnAssetBundleLoadListener listener = new OnAssetBundleLoadListener(this, task);
		// The version goes to LoadManager's cache-or-download load; texture loads pass none.
		StartCoroutine(LoadManager.DoWWWLoadFromCacheOrDownload(tag, url, version, listener));
	}

	#endregion
}
