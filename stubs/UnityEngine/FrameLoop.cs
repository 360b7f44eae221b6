// Stand-in control of the engine (not Unity's API): the host and the tests run frames, register scenes and make prefabs here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class FrameLoop
	{
		const float m_fDefaultDeltaTime = 1f / 30f;

		sealed class LevelLoad
		{
			internal string m_strName;
			internal bool m_bAdditive;
			internal AsyncOperation m_cOperation;
			internal int m_nRequestFrame;
		}

		static List<GameObject> m_lstGameObjects = new List<GameObject>();
		static List<MonoBehaviour> m_lstBehaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> m_lstPendingAwake = new List<MonoBehaviour>();
		static List<Coroutine> m_lstCoroutines = new List<Coroutine>();
		static List<Object> m_lstDestroyQueue = new List<Object>();
		static List<LevelLoad> m_lstLoads = new List<LevelLoad>();
		static Dictionary<string, Action> m_dicScenes = new Dictionary<string, Action>();
		static List<string> m_lstSceneNames = new List<string>();
		static int m_nDeferDepth;
		static int m_nFrameCount;
		static float m_fFixedTimeAccumulated;

		// Unscaled seconds a frame lasts.
		public static float DeltaTime { get; set; } = m_fDefaultDeltaTime;

		public static int FrameCount { get { return m_nFrameCount; } }

		// Live scene GameObjects (no prefabs, nothing destroyed), active or not.
		public static IEnumerable<GameObject> AllGameObjects
		{
			get
			{
				for (int i = 0; i < m_lstGameObjects.Count; i++)
				{
					GameObject cGO = m_lstGameObjects[i];
					if (!cGO.m_bDestroyed && !cGO.IsAsset)
					{
						yield return cGO;
					}
				}
			}
		}

		// Application.LoadLevel* with this name run the builder; its index is the order of registration.
		public static void RegisterScene(string name, Action builder)
		{
			if (!m_dicScenes.ContainsKey(name))
			{
				m_lstSceneNames.Add(name);
			}
			m_dicScenes[name] = builder;
		}

		// An asset GameObject: no messages, not found, survives loads; Object.Instantiate makes live copies of it.
		public static GameObject NewPrefab(string name)
		{
			GameObject cPrefab = new GameObject(name);
			cPrefab.m_bPrefab = true;
			return cPrefab;
		}

		// One frame: Start, FixedUpdate, bodies and triggers, Update, coroutines, animators and OnAnimatorMove, LateUpdate,
		// end-of-frame coroutines, destroys, level loads.
		public static void Step()
		{
			m_nFrameCount++;
			// Each Step advances time by the fixed DeltaTime, 1/30 s unless set, rather than by
			// measured real time as Unity's player loop does.
			Time.Advance(DeltaTime);
			Input.NextFrame();
			RunStarts();
			float fFixedDeltaTime = Time.fixedDeltaTime;
			m_fFixedTimeAccumulated = Math.Min(m_fFixedTimeAccumulated + Time.deltaTime, Time.maximumDeltaTime);
			while (fFixedDeltaTime > 0f && m_fFixedTimeAccumulated >= fFixedDeltaTime * 0.9999f)
			{
				m_fFixedTimeAccumulated -= fFixedDeltaTime;
				Time.m_bInFixedUpdate = true;
				SendToAll("FixedUpdate");
				Time.m_bInFixedUpdate = false;
				try
				{
					Physics.StepBodies();
					Physics.ProcessTriggers();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			SendToAll("Update");
			RunCoroutines(false);
			StepAnimators();
			SendToAll("LateUpdate");
			// Between LateUpdate and the end-of-frame coroutines nothing is rendered, and no
			// OnGUI, OnPreRender or OnPostRender goes out, though Unity runs those phases there.
			RunCoroutines(true);
			ProcessDestroys();
			ProcessLoads();
			m_lstGameObjects.RemoveAll(cGO => cGO.m_bDestroyed);
			m_lstBehaviours.RemoveAll(cBehaviour => cBehaviour.m_bDestroyed);
		}

		// Destroys everything (kept objects and prefabs too) and clears every static of the stand-in.
		public static void Reset()
		{
			foreach (GameObject cGO in m_lstGameObjects.ToArray())
			{
				if ((object)cGO.m_transform.m_parent == null)
				{
					DestroyNow(cGO);
				}
			}
			m_lstGameObjects.Clear();
			m_lstBehaviours.Clear();
			m_lstPendingAwake.Clear();
			m_lstCoroutines.Clear();
			m_lstDestroyQueue.Clear();
			m_lstLoads.Clear();
			m_dicScenes.Clear();
			m_lstSceneNames.Clear();
			m_nDeferDepth = 0;
			m_nFrameCount = 0;
			m_fFixedTimeAccumulated = 0f;
			DeltaTime = m_fDefaultDeltaTime;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Physics.Reset();
			Screen.Reset();
			Debug.isDebugBuild = false;
		}

		internal static void Register(GameObject cGO)
		{
			m_lstGameObjects.Add(cGO);
		}

		static bool IsLive(MonoBehaviour cBehaviour)
		{
			return !cBehaviour.m_bDestroyed && cBehaviour.m_bEnabled && cBehaviour.m_gameObject.activeInHierarchy && !cBehaviour.m_gameObject.IsAsset
				&& !IsBeingDestroyed(cBehaviour);
		}

		// Destroyed this frame (itself, its GameObject or a parent): it gets no more messages before it goes.
		static bool IsBeingDestroyed(MonoBehaviour cBehaviour)
		{
			if (m_lstDestroyQueue.Contains(cBehaviour))
			{
				return true;
			}
			for (Transform cTransform = cBehaviour.m_gameObject.m_transform; (object)cTransform != null; cTransform = cTransform.m_parent)
			{
				if (m_lstDestroyQueue.Contains(cTransform.m_gameObject))
				{
					return true;
				}
			}
			return false;
		}

		static void SendToAll(string strMessage)
		{
			foreach (MonoBehaviour cBehaviour in m_lstBehaviours.ToArray())
			{
				if (cBehaviour.m_bStarted && IsLive(cBehaviour))
				{
					ScriptMessages.Call(cBehaviour, strMessage);
				}
			}
		}

		static void RunStarts()
		{
			bool bStarted = true;
			while (bStarted)
			{
				bStarted = false;
				foreach (MonoBehaviour cBehaviour in m_lstBehaviours.ToArray())
				{
					if (!cBehaviour.m_bStarted && cBehaviour.m_bAwoken && IsLive(cBehaviour))
					{
						cBehaviour.m_bStarted = true;
						bStarted = true;
						ScriptMessages.Call(cBehaviour, "Start");
						// a UnityScript behaviour's Main (its top-level code) runs too, as a coroutine where it yields
						ScriptMessages.Call(cBehaviour, "Main");
					}
				}
			}
		}

		static void StepAnimators()
		{
			foreach (GameObject cGO in m_lstGameObjects.ToArray())
			{
				if (cGO.m_bDestroyed || cGO.IsAsset || !cGO.activeInHierarchy)
				{
					continue;
				}
				Animator cAnimator = cGO.GetComponent<Animator>();
				if ((object)cAnimator == null || !cAnimator.enabled)
				{
					continue;
				}
				try
				{
					cAnimator.StepFrame(Time.deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				for (int i = 0; i < cGO.m_lstComponents.Count; i++)
				{
					MonoBehaviour cBehaviour = cGO.m_lstComponents[i] as MonoBehaviour;
					if ((object)cBehaviour != null && cBehaviour.m_bStarted && IsLive(cBehaviour))
					{
						ScriptMessages.Call(cBehaviour, "OnAnimatorMove");
					}
				}
			}
		}

		// Awake and OnEnable of components added while a scene is built or a copy is made wait until it is complete.
		internal static void BeginDefer()
		{
			m_nDeferDepth++;
		}

		internal static void EndDefer()
		{
			if (--m_nDeferDepth > 0)
			{
				return;
			}
			while (m_lstPendingAwake.Count > 0)
			{
				MonoBehaviour[] acPending = m_lstPendingAwake.ToArray();
				m_lstPendingAwake.Clear();
				foreach (MonoBehaviour cBehaviour in acPending)
				{
					Awaken(cBehaviour);
				}
			}
		}

		internal static void Added(MonoBehaviour cBehaviour)
		{
			m_lstBehaviours.Add(cBehaviour);
			if (!cBehaviour.m_gameObject.IsAsset && cBehaviour.m_gameObject.activeInHierarchy)
			{
				Awaken(cBehaviour);
			}
		}

		static void Awaken(MonoBehaviour cBehaviour)
		{
			if (m_nDeferDepth > 0)
			{
				m_lstPendingAwake.Add(cBehaviour);
				return;
			}
			if (cBehaviour.m_bAwoken || cBehaviour.m_bDestroyed || cBehaviour.m_gameObject.IsAsset || !cBehaviour.m_gameObject.activeInHierarchy)
			{
				return;
			}
			cBehaviour.m_bAwoken = true;
			ScriptMessages.Call(cBehaviour, "Awake");
			SendOnEnable(cBehaviour);
		}

		static void SendOnEnable(MonoBehaviour cBehaviour)
		{
			if (!cBehaviour.m_bOnEnableSent && IsLive(cBehaviour))
			{
				cBehaviour.m_bOnEnableSent = true;
				ScriptMessages.Call(cBehaviour, "OnEnable");
			}
		}

		static void SendOnDisable(MonoBehaviour cBehaviour)
		{
			if (cBehaviour.m_bOnEnableSent)
			{
				cBehaviour.m_bOnEnableSent = false;
				ScriptMessages.Call(cBehaviour, "OnDisable");
			}
		}

		// The GameObject went active or inactive in the hierarchy (SetActive or a new parent): its subtree follows.
		internal static void ActiveChanged(GameObject cGO, bool bNowActive)
		{
			if (cGO.IsAsset)
			{
				return;
			}
			List<MonoBehaviour> lstBehaviours = new List<MonoBehaviour>();
			CollectSubtree(cGO, lstBehaviours);
			foreach (MonoBehaviour cBehaviour in lstBehaviours)
			{
				if (bNowActive)
				{
					if (!cBehaviour.m_bAwoken)
					{
						Awaken(cBehaviour);
					}
					else
					{
						SendOnEnable(cBehaviour);
					}
				}
				else
				{
					SendOnDisable(cBehaviour);
					StopCoroutines(cBehaviour, null);
				}
			}
		}

		static void CollectSubtree(GameObject cGO, List<MonoBehaviour> lstBehaviours)
		{
			foreach (Component cComponent in cGO.m_lstComponents)
			{
				MonoBehaviour cBehaviour = cComponent as MonoBehaviour;
				if ((object)cBehaviour != null && !cBehaviour.m_bDestroyed)
				{
					lstBehaviours.Add(cBehaviour);
				}
			}
			foreach (Transform cChild in cGO.m_transform.m_lstChildren)
			{
				if (cChild.m_gameObject.m_bActiveSelf)
				{
					CollectSubtree(cChild.m_gameObject, lstBehaviours);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour cBehaviour)
		{
			if (!cBehaviour.m_bAwoken)
			{
				return;
			}
			if (cBehaviour.m_bEnabled)
			{
				SendOnEnable(cBehaviour);
			}
			else
			{
				SendOnDisable(cBehaviour);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour cBehaviour, System.Collections.IEnumerator routine, string strMethodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("StartCoroutine: routine is null");
			}
			if (cBehaviour.m_bDestroyed || cBehaviour.m_gameObject.IsAsset || !cBehaviour.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + cBehaviour.name + "' is inactive!");
				return null;
			}
			Coroutine cCoroutine = new Coroutine(cBehaviour, routine, strMethodName);
			m_lstCoroutines.Add(cCoroutine);
			cCoroutine.Resume();
			return cCoroutine;
		}

		// All the behaviour's coroutines, or those started by that method name.
		internal static void StopCoroutines(MonoBehaviour cBehaviour, string strMethodName)
		{
			foreach (Coroutine cCoroutine in m_lstCoroutines)
			{
				if ((object)cCoroutine.m_cOwner == (object)cBehaviour && (strMethodName == null || cCoroutine.m_strMethodName == strMethodName))
				{
					cCoroutine.m_bDone = true;
				}
			}
		}

		static void RunCoroutines(bool bEndOfFrame)
		{
			foreach (Coroutine cCoroutine in m_lstCoroutines.ToArray())
			{
				MonoBehaviour cOwner = cCoroutine.m_cOwner;
				if (cOwner.m_bDestroyed || !cOwner.m_gameObject.activeInHierarchy)
				{
					cCoroutine.m_bDone = true;
				}
				if (cCoroutine.IsReady(bEndOfFrame))
				{
					cCoroutine.Resume();
				}
			}
			m_lstCoroutines.RemoveAll(cCoroutine => cCoroutine.m_bDone);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!m_lstDestroyQueue.Contains(obj))
			{
				m_lstDestroyQueue.Add(obj);
			}
		}

		static void ProcessDestroys()
		{
			while (m_lstDestroyQueue.Count > 0)
			{
				Object[] acQueue = m_lstDestroyQueue.ToArray();
				m_lstDestroyQueue.Clear();
				foreach (Object obj in acQueue)
				{
					DestroyNow(obj);
				}
			}
		}

		// OnDisable and OnDestroy go out, then the object (a GameObject with its components and children) counts as null.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_bDestroyed)
			{
				return;
			}
			GameObject cGO = obj as GameObject;
			Component cComponent = obj as Component;
			if ((object)cGO != null)
			{
				DestroyTree(cGO);
				Transform cParent = cGO.m_transform.m_parent;
				if ((object)cParent != null)
				{
					cParent.m_lstChildren.Remove(cGO.m_transform);
				}
			}
			else if ((object)cComponent != null)
			{
				if (cComponent is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + cComponent.name + "'.");
					return;
				}
				DestroyComponent(cComponent);
				cComponent.m_gameObject.m_lstComponents.Remove(cComponent);
			}
			else
			{
				obj.m_bDestroyed = true;
			}
		}

		static void DestroyTree(GameObject cGO)
		{
			foreach (Component cComponent in cGO.m_lstComponents.ToArray())
			{
				DestroyComponent(cComponent);
			}
			cGO.m_bDestroyed = true;
			foreach (Transform cChild in cGO.m_transform.m_lstChildren.ToArray())
			{
				DestroyTree(cChild.m_gameObject);
			}
		}

		static void DestroyComponent(Component cComponent)
		{
			if (cComponent.m_bDestroyed)
			{
				return;
			}
			MonoBehaviour cBehaviour = cComponent as MonoBehaviour;
			if ((object)cBehaviour != null)
			{
				SendOnDisable(cBehaviour);
				StopCoroutines(cBehaviour, null);
				if (cBehaviour.m_bAwoken)
				{
					ScriptMessages.Call(cBehaviour, "OnDestroy");
				}
				StopCoroutines(cBehaviour, null);
			}
			cComponent.m_bDestroyed = true;
		}

		internal static bool IsLoadingLevel
		{
			get { return m_lstLoads.Count > 0; }
		}

		// A plain load happens at the end of this frame, an asynchronous one at the end of the next.
		internal static AsyncOperation QueueLoad(string strName, bool bAdditive, bool bAsync)
		{
			LevelLoad cLoad = new LevelLoad();
			cLoad.m_strName = strName;
			cLoad.m_bAdditive = bAdditive;
			// Unity's asynchronous load finishes after however many frames the background loading
			// takes. Here its completion frame is fixed: the end of the next frame, one frame
			// later than a plain load.
			cLoad.m_nRequestFrame = bAsync ? m_nFrameCount : -1;
			cLoad.m_cOperation = new AsyncOperation();
			m_lstLoads.Add(cLoad);
			return cLoad.m_cOperation;
		}

		static void ProcessLoads()
		{
			while (m_lstLoads.Count > 0 && m_lstLoads[0].m_nRequestFrame < m_nFrameCount)
			{
				LevelLoad cLoad = m_lstLoads[0];
				m_lstLoads.RemoveAt(0);
				Load(cLoad);
			}
		}

		// A plain load destroys all that isn't kept, runs the scene's builder and sends OnLevelWasLoaded(index).
		static void Load(LevelLoad cLoad)
		{
			int nLevel = m_lstSceneNames.IndexOf(cLoad.m_strName);
			if (!cLoad.m_bAdditive)
			{
				foreach (GameObject cGO in m_lstGameObjects.ToArray())
				{
					if (!cGO.m_bDestroyed && !cGO.IsAsset && (object)cGO.m_transform.m_parent == null && !cGO.m_bDontDestroyOnLoad)
					{
						DestroyNow(cGO);
					}
				}
				Application.SetLoadedLevel(cLoad.m_strName);
			}
			Action builder;
			if (m_dicScenes.TryGetValue(cLoad.m_strName, out builder))
			{
				BeginDefer();
				try
				{
					builder();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					EndDefer();
				}
			}
			cLoad.m_cOperation.isDone = true;
			if (!cLoad.m_bAdditive)
			{
				foreach (MonoBehaviour cBehaviour in m_lstBehaviours.ToArray())
				{
					if (!cBehaviour.m_bDestroyed && cBehaviour.m_gameObject.activeInHierarchy && !cBehaviour.m_gameObject.IsAsset)
					{
						ScriptMessages.Call(cBehaviour, "OnLevelWasLoaded", nLevel);
					}
				}
			}
		}
	}
}
