/*
 * Draws scene fog as a post effect, using the fog mode, colour, distances and density captured
 * from RenderSettings in Awake and picking one of three materials by mode. When a fog buffer
 * shader is assigned, a hidden camera mirrors the rendering camera and renders the scene with that
 * replacement shader into a temporary texture, which is handed to the chosen material before the
 * fog blit. Awake creates the hidden camera's object and OnDestroy destroys it. Update checks
 * image-effect support and disables the component when it is absent.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Fog as Post Effect")]
public class FogAsPostEffect : MonoBehaviour 
{
	public enum FogType
	{
		FOG_TYPE_OFF,
		FOG_TYPE_LINEAR,
		FOG_TYPE_EXP,
		FOG_TYPE_EXP2,
	}

	public Shader m_FogShaderLinear;
	public Shader m_FogShaderExp;
	public Shader m_FogShaderExp2;
	
	public Shader m_FogBufferShader;
	
	private Material m_FogMaterialLinear;
	private Material m_FogMaterialExp;
	private Material m_FogMaterialExp2;
	
	/// <summary>
	/// Snapshot of RenderSettings taken once in Awake, so later changes to scene fog are not seen.
	/// </summary>
	private FogType m_FogType;
	
	private Color m_FogColor;
	private float m_FogStart;
	private float m_FogEnd;
	private float m_FogDensity;
	
	private GameObject fogObj;
	private Camera fogCam;
	
	void OnDestroy()
	{
		if( fogCam )
		{
			if( Application.isEditor )
			{
				// DestroyImmediate is used whenever running inside the editor, since Destroy is
				// not allowed in edit mode.
				DestroyImmediate( fogObj );
			}
			else
			{
				Destroy( fogObj );
			}
		}
	}
	
	void Awake ()
	{		
		m_FogMaterialLinear = new Material( m_FogShaderLinear );
		m_FogMaterialExp = new Material( m_FogShaderExp );
		m_FogMaterialExp2 = new Material( m_FogShaderExp2 );
		
		fogObj = new GameObject();
		fogObj.name = "You should never see me";
		// HideAndDontSave keeps the helper out of the hierarchy and out of saved scenes, which is
		// why OnDestroy must remove it explicitly.
		fogObj.hideFlags = HideFlags.HideAndDontSave;
		
		fogCam = fogObj.AddComponent( "Camera" ) as Camera;
		// Disabled so it renders only through the explicit Render call in OnRenderImage.
		fogCam.enabled = false;
		
		// With scene fog off, the effect turns itself off and no fog fields are set. Any fog mode
		// other than the three known ones becomes FOG_TYPE_OFF, which only copies the image.
		if( RenderSettings.fog )
		{
			if( RenderSettings.fogMode == FogMode.Linear )
				m_FogType = FogType.FOG_TYPE_LINEAR;
			else if( RenderSettings.fogMode == FogMode.Exponential )
				m_FogType = FogType.FOG_TYPE_EXP;
			else if( RenderSettings.fogMode == FogMode.ExponentialSquared )
				m_FogType = FogType.FOG_TYPE_EXP2;
			else
				m_FogType = FogType.FOG_TYPE_OFF;
			
			m_FogColor = RenderSettings.fogColor;
			m_FogStart = RenderSettings.fogStartDistance;
			m_FogEnd = RenderSettings.fogEndDistance;
			m_FogDensity = RenderSettings.fogDensity;
		}
		else
			enabled = false;
	}
	
	void Update ()
	{	
		if( !CheckSupport() )
			return;
	}
	
	void OnRenderImage( RenderTexture source, RenderTexture destination )
	{
		if( m_FogBufferShader )
		{
			Camera currCam = gameObject.GetComponent<Camera>();
			RenderTexture fogBuffer = null;

			fogBuffer = RenderTexture.GetTemporary( (int)camera.pixelWidth, (int)camera.pixelHeight, 16 );

			// CopyFrom takes the rendering camera's transform and settings. The lines below then
			// override the ones the fog pass needs: a white solid clear, the forward path, a full
			// viewport, and no depth texture or HDR.
			fogCam.CopyFrom( currCam );
			fogCam.backgroundColor = Color.white;
			fogCam.clearFlags = CameraClearFlags.SolidColor;
			fogCam.renderingPath = RenderingPath.Forward;
			fogCam.rect = Rect.MinMaxRect( 0.0f, 0.0f, 1.0f, 1.0f );
			fogCam.projectionMatrix = currCam.projectionMatrix;
			fogCam.targetTexture = fogBuffer;
			fogCam.depthTextureMode = DepthTextureMode.None;
			fogCam.hdr = false;
			fogCam.useOcclusionCulling = false;
			
			fogCam.SetReplacementShader( m_FogBufferShader, "RenderType" );
			fogCam.Render();

			RenderTexture.active = null;
			Graphics.Blit( fogBuffer, destination );
			

			
			switch ( m_FogType )
			{
				case FogType.FOG_TYPE_LINEAR:
					m_FogMaterialLinear.SetTexture( "_FogBuffer", fogBuffer );
					break;
				case FogType.FOG_TYPE_EXP:
					m_FogMaterialExp.SetTexture( "_FogBuffer", fogBuffer );
					break;
				case FogType.FOG_TYPE_EXP2:
					m_FogMaterialExp2.SetTexture( "_FogBuffer", fogBuffer );		
					break;
			}
			
			RenderTexture.ReleaseTemporary( fogBuffer );
		}
		
		// The linear material gets start, end and density, while the exponential ones get only
		// density. Any other type blits the source unchanged.
		switch ( m_FogType )
		{
			case FogType.FOG_TYPE_LINEAR:
				{
					m_FogMaterialLinear.SetColor( "_FogColor", m_FogColor );		
					m_FogMaterialLinear.SetFloat( "_FogStart", m_FogStart );
					m_FogMaterialLinear.SetFloat( "_FogEnd", m_FogEnd );
					m_FogMaterialLinear.SetFloat( "_FogDensity", m_FogDensity );
					Graphics.Blit (source, destination, m_FogMaterialLinear);
				}
				break;
			case FogType.FOG_TYPE_EXP:
				{
					m_FogMaterialExp.SetColor( "_FogColor", m_FogColor );	
					m_FogMaterialExp.SetFloat( "_FogDensity", m_FogDensity );
					Graphics.Blit (source, destination, m_FogMaterialExp);
				}
				break;
			case FogType.FOG_TYPE_EXP2:
				{
					m_FogMaterialExp2.SetColor( "_FogColor", m_FogColor );	
					m_FogMaterialExp2.SetFloat( "_FogDensity", m_FogDensity );
					Graphics.Blit (source, destination, m_FogMaterialExp2);
				}
				break;
			default:
				Graphics.Blit (source, destination);
				break;
		}
		
		return;
	}

	internal bool CheckSupport()
	{
		if (!SystemInfo.supportsImageEffects || SystemInfo.graphicsShaderLevel < 20)
		{
			AutoDisable();
			return false;  // Exit if image effects are not supported.
		}

		return true;
	}

	void AutoDisable()
	{
		enabled = false;
	}
}
