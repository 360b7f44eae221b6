/*
 * Publishes global foliage shader values once at start and sets camera cull distances for two
 * layers; the wind vector is then rebroadcast every frame, swinging with a sine wave.
 */
using UnityEngine;

[System.Serializable()]
public class setupFoliageShader : MonoBehaviour
{
	public Color VertexLitTranslucencyColor = new Color(0.73f, 0.85f, 0.40f, 1.00f);
	public float ShadowStrength = 0.8f;
	public Vector4 Wind = new Vector4(0.85f, 0.075f, 0.40f, 0.50f);
	public float WindFrequency = 0.75f;
	public int SmallDetailsDistance = 60;
	public int MediumDetailsDistance = 5;

	public void Start()
	{
		Shader.SetGlobalColor("_Wind", Wind);
 		// One slot per layer; layers left at zero keep the camera's far clip distance, while
 		// layers 8 and 9 get their own.
 		float[] distances = new float[32];
 		distances[8] = SmallDetailsDistance;
 		distances[9] = MediumDetailsDistance;
 		Camera.main.layerCullDistances = distances;
 		Shader.SetGlobalColor("_TranslucencyColor", VertexLitTranslucencyColor);
		Shader.SetGlobalFloat("_TranslucencyViewDependency;", 0.65f);
		Shader.SetGlobalFloat("_ShadowStrength", ShadowStrength);
		Shader.SetGlobalFloat("_ShadowOffsetScale", 1.0f);
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			Shader.SetGlobalFloat("_Windows", 1.0f);		
		}
		else
		{
			Shader.SetGlobalFloat("_Windows", 0.0f);		
		}
		
	}
	
	public void Update()
	{
		// Scales all four components by the sine, so the wind swings between +Wind and -Wind; at
		// sine 0.5, x becomes 0.425.
		Color _wind = Wind * Mathf.Sin(Time.time * WindFrequency);
		// Alpha is restored so the w component stays at its unscaled value.
		_wind.a = Wind.w;
		Shader.SetGlobalColor("_Wind", _wind);
	}
}
