/*
 * Streams additive scenes in and out around the player. A coroutine checks each frame which
 * StreamVolume boxes contain the player, loads the scenes those volumes list one at a time, and
 * destroys loaded scenes that no containing volume lists any more. For each loaded scene it
 * records the range of lightmap slots that scene added, so unloading can cut those slots out and
 * renumber the scenes after it. As the player enters and leaves volumes, the ScriptedObjects
 * inside them are switched on or off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StreamManager : MonoBehaviour {
	private const int MAX_SCENES = 64;

	public enum eSceneState {
		Out,
		Loading,
		In,
		Error,
	};
	
	/// <summary>
	/// Per-scene record, indexed the same way as m_sceneNames; m_startidx to m_endidx is the
	/// half-open range of lightmap slots the scene added when it loaded.
	/// </summary>
	public struct subScene {
		public eSceneState m_state;
		public GameObject m_parent;
		public StreamVolume m_volume;
		public int m_startidx;
		public int m_endidx;

		public Renderer[] m_renderers;		
	};
		
	subScene[] m_scenes = new subScene[MAX_SCENES];
	public List<string> m_sceneNames;	
	public ThreadPriority m_streamPriority;
	
	void Awake()
	{
		for (int i = 0; i < MAX_SCENES; i++)
		{
			m_scenes[i].m_state = eSceneState.Out;
			m_scenes[i].m_parent = null;
		}		
	}
	
	/// <summary>
	/// Removes lightmap slots start to end-1 and shifts later scenes down by the removed count.
	/// Example: with 10 lightmaps, start 4 and end 7, diff is 3, so slots 0-3 are kept and slots
	/// 7-9 move to 4-6. A loaded scene with startidx 7 gets 4, and its renderer index 8 becomes 5.
	/// </summary>
	private void KillLightMaps(int start, int end)
	{
		int diff = end - start;
		
		for (int i = 0; i < MAX_SCENES; i++)
		{
			// The caller sets the removed scene to Out first, so its own indices are not shifted
			// here.
			if ((m_scenes[i].m_state == eSceneState.In) && (m_scenes[i].m_startidx >= start))
			{
				for (int r = 0; r < m_scenes[i].m_renderers.Length; r++)
				{
					// Lightmap indices of 254 and above are left unchanged.
					if ((m_scenes[i].m_renderers[r].lightmapIndex < 254) && (m_scenes[i].m_renderers[r].lightmapIndex >= diff))
					{
						m_scenes[i].m_renderers[r].lightmapIndex -= diff;
					}
				}	
				m_scenes[i].m_startidx -= diff;
				m_scenes[i].m_endidx -= diff;
			}
		}
			
		LightmapData[] newLightMaps = new LightmapData[LightmapSettings.lightmaps.Length-diff];
	
		int j = 0; 
		for (; j < start; j++)
		{
			newLightMaps[j] = LightmapSettings.lightmaps[j];
		}
		
		int k = j;
		j += diff;
		
		while (j < LightmapSettings.lightmaps.Length)
		{
			newLightMaps[k] = LightmapSettings.lightmaps[j];
			j++;
			k++;
		}	
		
		LightmapSettings.lightmaps = newLightMaps;

		Resources.UnloadUnusedAssets();
	}


	void Start()
	{
		StartCoroutine("CoUpdate");
	}
	
	IEnumerator CoUpdate()
	{
		while(true)
		{
			if(App.Player != null)
			{
				Vector3 PlayerWorldPos = App.Player.transform.position;
				bool inVolume = false;

				for(int i = 0; i < StreamVolume.m_StreamVolumes.Count; i++)
				{
					StreamVolume volume = StreamVolume.m_StreamVolumes[i];
					if(volume.IsInside(PlayerWorldPos))
					{
						inVolume = true;
						for(int c = 0; c < volume.m_sceneIndices.Count; c++)
						{
							int idx = volume.m_sceneIndices[c];
							// Is this scene not loaded in memory?
							if(m_scenes[idx].m_state == eSceneState.Out)
							{
								m_scenes[idx].m_state = eSceneState.Loading;
								// The scene's lightmaps are taken to be the ones appended between
								// this count and the count read after the load.
								m_scenes[idx].m_startidx = LightmapSettings.lightmaps.Length;		// store the number of existing lightmaps
								Application.backgroundLoadingPriority = m_streamPriority;
								AsyncOperation async = Application.LoadLevelAdditiveAsync(m_sceneNames[idx]);
								// The coroutine pauses here until the load finishes, so scenes
								// load one after another and nothing else in this loop runs
								// meanwhile.
								yield return async;
								m_scenes[idx].m_endidx = LightmapSettings.lightmaps.Length;
								// Finds the scene's root object by the scene's own name. If that
								// object is missing, the scene is marked Error and is never loaded
								// or unloaded again.
								GameObject parent = GameObject.Find(m_sceneNames[idx]); // can't set parent on sync call (scene does not exist then)
								if(parent != null)
								{
									m_scenes[idx].m_parent = parent;
									m_scenes[idx].m_state = eSceneState.In;
									m_scenes[idx].m_volume = volume;
									m_scenes[idx].m_renderers = parent.GetComponentsInChildren<Renderer>();						
								}
								else
								{
									m_scenes[idx].m_state = eSceneState.Error;
								}
								
								
							}
							else if(m_scenes[idx].m_state == eSceneState.In)
							{
								// When several containing volumes list the same scene, the last
								// one in list order is the one recorded.
								m_scenes[idx].m_volume = volume;
							}
							// Nothing to do if the scene is still in memory
						}
						
						if(volume.active == false)
						{						
							volume.active = true;
							SetScriptedObjectActive(volume);
						}
					}
				}
				
				// Unloading happens only while the player is inside at least one volume; outside
				// all volumes nothing is released.
				if(inVolume)
				{ // Scenes have to stay longer in memory! (For the lightmaps, they are all in memory!)
					
					for(int i = 0; i < StreamVolume.m_StreamVolumes.Count; i++)
					{
						StreamVolume volume = StreamVolume.m_StreamVolumes[i];
						if(!volume.IsInside(PlayerWorldPos) && volume.active == true)
						{
							volume.active = false;
							SetScriptedObjectInactive();
						}
					}
					
					for(int i = 0; i < m_sceneNames.Count; i++)
					{
						if(m_scenes[i].m_state == eSceneState.In)
						{
							StreamVolume volume = m_scenes[i].m_volume;
							// The first loop re-points m_volume at any containing volume that
							// lists this scene, so this test fails only when no such volume
							// remains.
							if(!volume.IsInside(PlayerWorldPos))
							{
								UnityEngine.Object.Destroy(m_scenes[i].m_parent);
								m_scenes[i].m_state = eSceneState.Out;
								KillLightMaps(m_scenes[i].m_startidx, m_scenes[i].m_endidx); 
							}
						}
					}
				}
			}
			yield return null;
		}
	}

	// May be called from the outside, to force a complete update
	public void Reset()
	{
		// Re-applies each volume's current active flag to the ScriptedObjects. An inactive volume
		// triggers a full pass that turns off only objects lying outside every active volume.
		for(int i = 0; i < StreamVolume.m_StreamVolumes.Count; i++)
		{
			StreamVolume volume = StreamVolume.m_StreamVolumes[i];
			if(volume.active)
				SetScriptedObjectActive(volume);
			else
				SetScriptedObjectInactive();
		}
	}
	
	void SetScriptedObjectActive(StreamVolume volume)
	{
		for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
		{
			ScriptedObject obj = ScriptedObject.ScriptedObjects[i];
			if(volume.IsInside(obj.transform.position))
			{			
				obj.StreamVolumeActive(active);
			}
		}		
	}
	
	/// <summary>
	/// Turns off each ScriptedObject whose position lies inside no active volume, so objects in
	/// overlapping active volumes stay on.
	/// </summary>
	void SetScriptedObjectInactive()
	{
		for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
		{
			// Check if this object is still in an active scene
			bool foundVolume = false;
			ScriptedObject obj = ScriptedObject.ScriptedObjects[i];
			for(int v = 0; v < StreamVolume.m_StreamVolumes.Count; v++)
			{
				StreamVolume volume = StreamVolume.m_StreamVolumes[v];
				if(volume.active && volume.IsInside(obj.transform.position))
				{
					foundVolume = true;
					break;
				}
			}
			
			if(!foundVolume)
			{
				obj.StreamVolumeActive(false);
			}
		}		
	}
}
