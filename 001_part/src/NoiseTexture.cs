/*
 * Builds a tileable noise texture on the CPU. Fill_R writes two fractal noise layers into red and
 * green, and Gradient_R_BA then derives red's horizontal and vertical slopes into alpha and blue,
 * so it needs red filled first. Each method ends with Apply to upload the pixels.
 */
using UnityEngine;

public class NoiseTexture
{
	public Texture2D texture
	{
		get{ return m_texture; }
	}
	
	public NoiseTexture (int width, int height)
	{
		// ARGB32 without mipmaps, in linear space; repeat wrapping lets the seamless noise tile.
		m_texture = new Texture2D( width, height, TextureFormat.ARGB32, false, true );
		m_texture.wrapMode = TextureWrapMode.Repeat;
		m_texture.filterMode = FilterMode.Bilinear;
	}
	
    /// <summary>
    /// Sums octaves that each double the frequency and halve the weight, maps each sample by (1 +
    /// n) / 2 and divides by the weight total; with 2 octaves the total is 1 + 0.5 = 1.5.
    /// </summary>
    private float SpectralSynthesis( float x, float y, float frequency, int octaveCount)
    {
        float amplitude = 1;
        float numerator = 0;
        float denominator = 0;
        
		for ( int i = 0; i < octaveCount; ++i )
        {
            numerator += amplitude * 0.5f * ( 1.0f + SimplexNoise.SeamlessNoise( x, y, frequency, frequency, frequency ) );
            denominator += amplitude;
            
			frequency *= 2;
            amplitude *= 0.5f;
        }
        
        return ( numerator / denominator );
    }
	
	public void Gradient_R_BA()
	{
		if( m_texture )
		{
			for ( int y = 0; y < m_texture.height; ++y )
			{
				for ( int x = 0; x < m_texture.width; ++x )
				{
					// Neighbours wrap around the edges, e.g. at x 0 the left neighbour is at x
					// width-1.
					Color l = m_texture.GetPixel(( x + m_texture.width - 1 ) % m_texture.width, y );
					Color r = m_texture.GetPixel(( ( x + 1 ) % m_texture.width ), y );

					Color b = m_texture.GetPixel( x, ( y + m_texture.height - 1) % m_texture.height );
					Color t = m_texture.GetPixel( x, ( y + 1) % m_texture.height );
					
					Color m = m_texture.GetPixel( x, y );
					
					// Central difference of red, scaled by 40 and centred on 0.5: a step of 0.01
					// gives (0.4 + 1) * 0.5 = 0.7.
					m.a = ( ( ( r.r - l.r ) * 40.0f ) + 1 ) * .5f;
					m.b = ( ( ( t.r - b.r ) * 40.0f ) + 1 ) * .5f;
						

					m_texture.SetPixel( x, y, m );
				}
			}
			
			m_texture.Apply();
		}
	}
	
	public void Fill_R()
	{
		if ( m_texture )
		{
			for ( int y = 0; y < m_texture.height; ++y )
			{
				for ( int x = 0; x < m_texture.width; ++x )
				{
					// Coordinates are normalised to 0..1; red uses 2 octaves from frequency 4 and
					// is eased, green uses 4 octaves from 16, and blue and alpha start at 0.
					float h = SpectralSynthesis( x / (float)m_texture.width, y / (float)m_texture.height, 4.0f, 2 ); // Where h is the noise value
					float ph = SpectralSynthesis( x / (float)m_texture.width, y / (float)m_texture.height, 16.0f, 4 ); // Where ph is the noise value

					h = Interpolation.QuadInOut( h, 1.0f );
					
					m_texture.SetPixel( x, y, new Color(h,ph,0,0) );
				}
			}
			
			m_texture.Apply();
		}
	}

    private Texture2D m_texture;
}
