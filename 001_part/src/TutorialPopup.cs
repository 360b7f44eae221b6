/*
 * Shows a one-time tutorial popup for touch play. On its first call with no gamepad connected,
 * TriggerTutorialPopup renders each string ID's text into its own RenderTexture and hands the
 * array to InputManager. wasTriggered is saved and restored with the object state, so a reload
 * does not show the popup again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPopup : ScriptedObject
{
	public Color TextColor = Color.white;
	public Color BackgroundColor = Color.black;
	public float AlphaCutOff = 0.5f;
	public float RatioWidth = 384;
	public List<string> String_IDs;
	public Font font;
	public Vector2 offset;
	public Vector2 extra;
	public Shader shader;
	public bool wasTriggered = false;

	private RenderTexture[] LineTexture;
	private Material mat;
	private int fontsize = 32;

	public virtual void Start()
	{
		mat = new Material(shader); 
		mat.mainTextureScale = new Vector2(1,1);
		mat.mainTextureOffset = new Vector2(0,0);
		// Rendering indexes this array by list position, so Start must run first.
		LineTexture = new RenderTexture[String_IDs.Count];
		
		base.Start();
	}
	public virtual void OnDestroy()
	{
		if(LineTexture != null)
		{
			for(int i=0; i<LineTexture.Length; ++i)
			{
				if(LineTexture[i] != null)
				{
					LineTexture[i].Release();
					Destroy(LineTexture[i]);
				}
			}
		}
		
		base.OnDestroy();
	}
	public void RenderTutorialMessage()
	{
		// Releases the textures from any earlier render before replacing them.
		if(LineTexture != null)
		{
			for(int i=0; i<LineTexture.Length; ++i)
			{
				if(LineTexture[i] != null)
				{
					LineTexture[i].Release();
					Destroy(LineTexture[i]);
				}
			}
		}
		
		for(int i=0; i<String_IDs.Count; ++i)
		{
			string normtext = LanguageManager.GetText(String_IDs[i]);
			string touchtext = LanguageManager.GetText(String_IDs[i] + "_touch");
			// The "_touch" text of each key is preferred unless its lookup returns "BAD KEY".
			normtext = touchtext.Equals("BAD KEY") ? normtext : touchtext;
			
			LineTexture[i] = App.text2texture.RenderString(Text2Texture.eIconSet.Normal, offset, extra, font, fontsize, TextColor, BackgroundColor, normtext, TextAnchor.UpperLeft, 0, null, true, false, true);
		}
	}

	public void TriggerTutorialPopup()
	{
		// Once wasTriggered is set, later calls do nothing until RestoreState brings back a false
		// value.
		if(!wasTriggered && !InputManager.IsGamepadConnected())
		{
			wasTriggered = true;
			RenderTutorialMessage();
			InputManager.TriggerTutorialPopup(LineTexture);
		}
	}

	public override bool StoreState()
	{
		ObjectState = new TutorialPopupObjectState();
		TutorialPopupObjectState state = ObjectState as TutorialPopupObjectState;
		
		state.m_wasTriggered = wasTriggered;
		
		base.StoreState();
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		// Always restores wasTriggered, with no WillResetOnLevelLoad check.
		TutorialPopupObjectState state = ObjectState as TutorialPopupObjectState;
		
		wasTriggered = state.m_wasTriggered;
		
		base.RestoreState(false);
	}

	public override bool UpdateState()
	{
		return StoreState();
	}

	public class TutorialPopupObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;

		public bool m_wasTriggered;

		public TutorialPopupObjectState()
		{
		}
		
		private TutorialPopupObjectState(TutorialPopupObjectState state) : base(state)
		{
			m_wasTriggered = state.m_wasTriggered;
		}

		public override ScriptedObjectState Clone()
		{
			return new TutorialPopupObjectState(this);
		}

		public override void IO()
		{
			int nCurrentVersion = TutorialPopupObjectState.nVersion;
			// The version passes through the stream first, then the flag, then the base fields.
			IOStream.IO(ref nCurrentVersion);
			
			IOStream.IO(ref m_wasTriggered);
			
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.TutorialPopupObjectState;
		}
	}
}
