/*
 * Scrolls a line of localised text across a child quad and beeps as characters pass. Start builds
 * a material from the shader, picks the text and calls RenderMessage. RenderMessage draws the text
 * into a RenderTexture, feeds its size and ratio to the material, and precomputes a scroll
 * position for each non-space character. Update moves the offset by Speed and wraps it at the end
 * of a pass, where random mode renders a new message. It beeps when the offset crosses a character
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class LEDScreen : MonoBehaviour
{
	public List<string> m_lstStringIDs = new List<string>();
	public string String_ID;
	public Color TextColor = Color.white;
	public Color BackgroundColor = Color.black;
	public float AlphaCutOff = 0.5f;
	public float RatioWidth = 384;
	public float Speed;
	public float Delay;
	public Font font;
	public int fontsize;
	public Vector2 offset;
	public Vector2 extra;
	public Shader shader;

	private RenderTexture rt;
	private Material mat;
	private GameObject quad;
	private float ratio;
	private float cur_offset;
	private bool isRandomMessage = false;
	private int curRandomMessage = 0;
	private string curtext;
	private List<int> messageIds = new List<int>();
	private List<float> messageCharacterOffsets = new List<float>();
	private int nextBeepChar = 0;

	void RenderMessage()
	{
		if(rt != null)
		{
			rt.Release();
			Destroy(rt);
		}
		
		rt = App.text2texture.RenderString(Text2Texture.eIconSet.LedScreen, offset, extra, font, fontsize, TextColor, BackgroundColor, curtext, TextAnchor.UpperLeft, 0, (int)RatioWidth, true, false, false);
		mat.mainTexture = rt;
		// Visible width over texture width: RatioWidth 384 over a 768 wide texture gives 0.5,
		// which is also where each pass starts.
		ratio = RatioWidth / mat.mainTexture.width;
		mat.SetVector ("_TextureSize", new Vector4 (mat.mainTexture.width, mat.mainTexture.height, 0, 0));
		mat.SetFloat("_Cutoff", AlphaCutOff);
		mat.SetFloat("_Ratio", ratio);

		// Set up the character offsets
		messageCharacterOffsets.Clear();
		float accumWidth = 0;
		for(int i = 0; i < curtext.Length; ++i) {
			CharacterInfo charInf = new CharacterInfo();
			font.GetCharacterInfo(curtext[i], out charInf, fontsize);
			if(curtext[i] != ' ') {
				// We don't care about spaces
				messageCharacterOffsets.Add(accumWidth);
			}
			if(Speed >= 0.0f) {
				accumWidth += charInf.width;
			}
			else {
				accumWidth -= charInf.width;
			}
		}
		// Normalize 0 - 1
		for (int i = 0; i < messageCharacterOffsets.Count; ++i) {
			// For "AB C" with widths 10 each, offsets 0, 10, 30 divide by the last to give 0,
			// 0.33, 1. A ratio of 0.5 then shifts them to -0.5, -0.17, 0.5.
			messageCharacterOffsets[i] = messageCharacterOffsets[i] / messageCharacterOffsets[messageCharacterOffsets.Count-1];
			if(Speed >= 0.0f) {
				messageCharacterOffsets[i] -= ratio;
			}
			else {
				messageCharacterOffsets[i] += ratio;
			}	
		}
		// Reset the beep event
		nextBeepChar = 0;
	}

	void UpdateMessage()
	{
		// If we have a list of message IDs pick a new one at random
		if(isRandomMessage) {
			int old = curRandomMessage;
			// Only reached with two or more IDs, so a different index turns up. Because
			// curRandomMessage starts at 0, the first random pick is never the first ID.
			while(curRandomMessage == old) {
				curRandomMessage = Random.Range(0, m_lstStringIDs.Count);
			}
			curtext = LanguageManager.GetText(m_lstStringIDs[curRandomMessage]);
			RenderMessage();
		}
	}
	void Start()
	{
		mat = new Material(shader); 
		mat.mainTextureScale = new Vector2(1,1);
		mat.mainTextureOffset = new Vector2(0,0);

		quad = transform.FindChild ("Quad").gameObject;
		quad.renderer.material = mat;

		if(m_lstStringIDs.Count > 1) {
			// We have a list of message IDs, so this is random between then
			isRandomMessage = true;
			UpdateMessage();
		}
		else {
			// There is only one message, use it
			curtext = LanguageManager.GetText(m_lstStringIDs[0]);
			if(!InputManager.IsGamepadConnected()) {
				string touchtext = LanguageManager.GetText(m_lstStringIDs[0] + "_touch");
				curtext = touchtext.Equals("BAD KEY") ? curtext : touchtext;
			}
		}
		RenderMessage();

		if(Speed >= 0.0f) {
			cur_offset = -ratio;
		}
		else {
			cur_offset = ratio;	
		}
		nextBeepChar = 0;
		AkSoundEngine.SetGameObjectOutputBusVolume(this.gameObject, 0.23f);
	}
	
	void Update()
	{
		float old_offset = cur_offset;
		cur_offset += Speed * ratio * Time.deltaTime;
		if(Speed >= 0.0f) {
			// Delay appears on both sides, so a forward pass wraps once cur_offset exceeds 1.
			if(cur_offset + Delay > 1 + Delay) {
				UpdateMessage ();
				cur_offset = -ratio;
			}
		}
		else {
			if(cur_offset < -1 + Delay) {
				UpdateMessage();
				cur_offset = ratio;
			}
		}

		mat.SetVector ("_ScrollOffset", new Vector4 (cur_offset, 0, 0, 0));

		// Beeps when a character position lies between last frame's offset and this one; the break
		// allows one beep per frame.
		for(int i = 0; i < messageCharacterOffsets.Count; ++i) {
			if(Speed >= 0.0f) {
				if(cur_offset >= messageCharacterOffsets[i] && old_offset <= messageCharacterOffsets[i]) {
					AkSoundEngine.PostEvent ("Play_Tutorial_Sign_Beep", gameObject);
					break;
				}
			}
			else {
				if(old_offset >= messageCharacterOffsets[i] && cur_offset <= messageCharacterOffsets[i]) {
					AkSoundEngine.PostEvent ("Play_Tutorial_Sign_Beep", gameObject);
					break;
				}
			}
		}
	}

	void OnDestroy()
	{
		if(rt != null)
		{
			rt.Release();
			Destroy(rt);
		}
	}

}
