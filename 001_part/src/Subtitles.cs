using UnityEngine;

/// <summary>
/// Shows one localized subtitle line, split across bottom-aligned quads, fading in and then out
/// after a word-based time.
/// </summary>
public class Subtitles : MonoBehaviour
{
	public Transform[] lineQuads;
	public float minimumTime = 1.0f;
	public float wordTime = 0.3f;
	
	private float fadeDelta;
	private float alpha;
	private float duration;
	private string curToken;
	
	private bool m_bPaused;
	
	public void Off()
	{
		for( int i = 0 ; i < lineQuads.Length ; ++i )
		{
			lineQuads[i].renderer.enabled = false;
		}

		alpha = 0.0f;
		fadeDelta = 0.0f;
		curToken = string.Empty;
	}

	void Start()
	{
		Unpause();
		Off();
	}
	
	public void Pause()
	{
		m_bPaused = true;
	}
	
	public void Unpause()
	{
		m_bPaused = false;
	}
	
	void Update()
	{
		// While paused the fade and the countdown both hold, so a subtitle keeps its remaining
		// time.
		if( !m_bPaused )
			alpha += fadeDelta * JAWTime.deltaTime;
		
		if( alpha > 1.0f )
		{
			alpha = 1.0f;
			fadeDelta = 0.0f;
		}
		else if( alpha < 0.0f )
		{
			alpha = 0.0f;
			fadeDelta = 0.0f;
		}

		Color color = new Color( 1.0f, 1.0f, 1.0f, alpha );

		for( int i = 0 ; i < lineQuads.Length ; ++i )
		{
			if( lineQuads[i].active )
			{
				lineQuads[i].GetComponent<TextPrint>().SetColor( color );
			}
		}
		
		if( !m_bPaused )
			duration -= JAWTime.deltaTime;
		
		if( duration < 0.0f )
		{
			// Once time runs out it is called every frame, but FadeOut only sets a slope while
			// alpha is above zero.
			FadeOut( 0.1f );
		}

	}
	
	void FadeIn( float duration )
	{
		if( alpha < 1.0f )
		{
			// A rate per second, e.g. 0.1 s gives 10/s, so the fade takes about six frames at 60
			// fps.
			fadeDelta = 1.0f / duration;
		}
	}
	
	void FadeOut( float duration )
	{
		if( alpha > 0.0f )
		{
			fadeDelta = -1.0f / duration;
		}
	}

	/**
	 * Split the given text into evenly sized segments by line
	 * 
	 * @param str Text to split
	 * @param numLines Number of lines to split around
	 * 
	 * @return An array of strings that correspond to each line
	 */
	private string[] splitIntoLines( string str, int numLines )
	{
		string[] lines = new string[ numLines ];

		char[] separators = new char[] { ' ', '\r', '\n' };

		string[] words = str.Split( separators, System.StringSplitOptions.RemoveEmptyEntries );

		// Integer division puts the remainder on the last line, e.g. 7 words over 3 lines gives 2,
		// 2, 3.
		int wordsPerLine = words.Length / numLines;

		int lineIdx = 0;
		int wordIdx = 0;
		for( ; numLines > 0 ; --numLines )
		{
			int lineWords = ( numLines == 1 ) ? words.Length - wordIdx : wordsPerLine;
			for( int i = 0 ; i < lineWords ; ++i, ++wordIdx )
			{
				// Each line keeps a trailing space.
				lines[ lineIdx ] += words[ wordIdx ] + ' ';
			}

			++lineIdx;
		}

		return lines;
	}

	/**
	 * Count how many words are in a string
	 * 
	 * @param s String to count
	 * 
	 * @return Number of words in s
	 */
	private int CountWords( string s )
	{
		// Counts single spaces plus one, so double spaces count as extra words and an empty string
		// still counts 1.
		int count = 1;

		for( int i = 0 ; i < s.Length ; ++i )
		{
			if( s[ i ] == ' ' )
			{
				++count;
			}
		}

		return count;
	}

	/**
	 * Display a piece of subtitle
	 * 
	 * @param token The key to use to lookup the text to display
	 */
	public void Display( string token )
	{
		string subtitle = LanguageManager.GetText( token );

		// Keys without text, such as seconds with no subtitle, leave the current line as it is.
		if( subtitle == "BAD KEY" )
			return;

		// The same key arrives every frame for a whole second; this keeps the fade and timer from
		// restarting.
		if( curToken == token )
			return;

		curToken = token;

		// Split the text into a reasonable number of lines and reset
		// the elements of the `lines' array to represent the new lines
		int numLines = 1;

		// Get the width of the subtitle text
		int textureWidth = ( int )App.text2texture.GetTextureWidth( subtitle );

		// calculate how many lines to split it into
		int iScrWidth = ( int )GlobalSettings.GetNativeResolution().x;
		if (textureWidth > (iScrWidth * 3 / 4))
		{
			// Past three quarters of the screen, one line per half screen width: 1800 px on a 960
			// px screen gives 1800/480 = 3.
			numLines = textureWidth / (iScrWidth >> 1);
		}
		
		string[] lines = null;
		if( numLines > 1 )
		{
			if( numLines > lineQuads.Length )
			{
				numLines = lineQuads.Length;
			}

			lines = splitIntoLines( subtitle, numLines );
		}
		else
		{
			lines = new string[ 1 ];
			lines[ 0 ] = subtitle;
		}

		// Update the transform elements to display the new text
		for( int i = 0 ; i < lineQuads.Length ; ++i )
		{
			// Lines fill the last quads, so text sits at the bottom and unused quads at the front
			// are hidden.
			if( i < lineQuads.Length - numLines )
			{
				lineQuads[ i ].renderer.enabled = false;
			}
			else
			{
				lineQuads[ i ].renderer.enabled = true;
				lineQuads[ i ].GetComponent<TextPrint>().SetMessage( lines[ i - ( lineQuads.Length - numLines ) ] );
			}
		}

		FadeIn( 0.1f );
		// e.g. 10 words at 0.3 s plus 1 s minimum stays up 4 s before fading.
		duration = CountWords( subtitle ) * wordTime + minimumTime;
	}
}
