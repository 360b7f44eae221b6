/*
 * Fills an NGUI UILabel with the text for a localisation key and adjusts its font and style for
 * some languages. Awake sets up the label and shows the key's text. SetKey switches the key and
 * refreshes the label, while SetLabel writes raw text without any lookup.
 */
using UnityEngine;

public class JALVINOMenuLocalisation : MonoBehaviour 
{
	public string m_strLocalisationKey;
	private UILabel m_cLabel;
	
	public bool m_bChangeTextStyle	= true;
	public bool m_bLocalise			= true;
	
	void Awake()
	{
		m_cLabel = GetComponent<UILabel>();

		//Added to remove Characters by default before everything is localised
		if( m_bLocalise )
		{
			m_cLabel.text = string.Empty;
		}
		
		// Russian and Polish make the label black, multi-line and without effect when
		// m_bChangeTextStyle is set. Russian and Japanese also switch to fonts held by App.
		if( LanguageManager.CurrentLanguage == Language.Russian )
		{
			if( m_bChangeTextStyle )
			{
				m_cLabel.color = new Color(0,0,0);
				m_cLabel.effectStyle = UILabel.Effect.None;
				m_cLabel.multiLine = true;
			}
			
			m_cLabel.trueTypeFont = App.getInstance().m_cRussianFont;
		}
		else
		if( LanguageManager.CurrentLanguage == Language.Japanese )
		{
			m_cLabel.trueTypeFont = App.getInstance().m_cJapaneseFont;
			m_cLabel.multiLine = true;
		}
		else
		if( LanguageManager.CurrentLanguage == Language.Polish )
		{
			if( m_bChangeTextStyle )
			{
				m_cLabel.color = new Color(0,0,0);
				m_cLabel.effectStyle = UILabel.Effect.None;
				m_cLabel.multiLine = true;
			}
		}
		else
		if( LanguageManager.CurrentLanguage == Language.BrazilianPortuguese )
		{
			m_cLabel.multiLine = true;
		}
		
		SetString();
	}
	
	public void SetLabel( string strText )
	{
		m_cLabel.text = strText;
	}
	
	public void SetKey(string strKey)
	{
		m_strLocalisationKey = strKey;
		SetString();
	}
	
	void SetString()
	{
		// With m_bLocalise off, the label keeps whatever text it had, and SetKey only stores the
		// key.
		if( m_bLocalise )
		{
			m_cLabel.text = LanguageManager.GetText( m_strLocalisationKey );
		}
	}
}
