/*
 * Builds triggers as 10-unit-wide boxes and walks a box-collider player through them one unit per
 * frame, checking RenderSettings fog and ambient and a directional light's intensity part-way and
 * after the tweens end. Box, Fog, WalkTo and Wait share the FrameLoop clock, so waits are counted
 * in its frames. The other tests check LightFlicker's range, the globals setupFoliageShader sets,
 * and that GlobalSettings flags switch camera effects and an OptionalLight on and off.
 */
using UnityEngine;
using Xunit;

// Fog, render-settings and light triggers change their values as the player walks through
// them and blend back on the way out; the second part's LightFlicker and setupFoliageShader.
public class EnvironmentTests
{
	public EnvironmentTests()
	{
		FrameLoop.Reset();
	}

	/// <summary>
	/// The box is centred on x and 10 wide, so it spans x - 5 to x + 5; a box at 0 covers -5 to 5.
	/// </summary>
	static GameObject Box(string name, float x)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 0f, 0f);
		go.AddComponent<BoxCollider>().size = new Vector3(10f, 4f, 4f);
		return go;
	}

	static FogTrigger Fog(float x, Color target)
	{
		FogTrigger fog = Box("fog", x).AddComponent<FogTrigger>();
		fog.m_bFogColorTransition = true;
		fog.m_colorFogColorTransitionTarget = target;
		fog.m_fFogColorTransitionDuration = 0.5f;
		return fog;
	}

	/// <summary>
	/// Moving at most 1 unit before each step lets every trigger see the player cross its edge;
	/// going from -8 to 0 takes 8 steps, and the loop stops within 0.01 of the target.
	/// </summary>
	static void WalkTo(Transform player, float x)
	{
		while (Mathf.Abs(player.position.x - x) > 0.01f)
		{
			player.position = new Vector3(Mathf.MoveTowards(player.position.x, x, 1f), 0f, 0f);
			FrameLoop.Step();
		}
	}

	/// <summary>
	/// The number of steps is about seconds / DeltaTime, rounded up, since t starts at 0 and the
	/// loop runs while t &lt; seconds.
	/// </summary>
	static void Wait(float seconds)
	{
		for (float t = 0f; t < seconds; t += FrameLoop.DeltaTime)
		{
			FrameLoop.Step();
		}
	}

	[Fact]
	public void TriggersChangeFogAmbientAndLightAndBlendBack()
	{
		Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
		Color red = new Color(1f, 0f, 0f, 1f);
		RenderSettings.fogColor = grey;
		RenderSettings.ambientLight = Color.black;
		Fog(0f, red);
		// The grey volume spans -25 to -15, so only the walk back to -20 enters it.
		Fog(-20f, grey);
		RenderSettingsTrigger ambient = Box("ambient", 0f).AddComponent<RenderSettingsTrigger>();
		ambient.Set_ambientLight = true;
		ambient.ambientLight = Color.white;
		ambient.TweenTime = 1f;
		Light light = new GameObject("sun").AddComponent<Light>();
		DirectionalLightPlaneTrigger plane = Box("lightplane", 0f).AddComponent<DirectionalLightPlaneTrigger>();
		plane.DLightPlane = light;
		plane.leftSettings.intensity = 0.2f;
		plane.rightSettings.intensity = 1f;
		GameObject player = new GameObject("player");
		player.AddComponent<BoxCollider>();
		// Starting at -8 leaves the player outside every box at 0, which spans -5 to 5.
		player.transform.position = new Vector3(-8f, 0f, 0f);
		plane.activator = player.transform;
		FrameLoop.Step();

		// Halfway across the light plane the light is halfway between its sides.
		WalkTo(player.transform, 0f);
		// At x 0 the player is halfway across the plane's -5 to 5 span: 0.2 + (1 - 0.2) * 0.5 =
		// 0.6.
		Assert.Equal(0.6f, light.intensity, 3);
		// The ambient tween lasts 1 second, so part-way through it red is strictly between black's
		// 0 and white's 1.
		Assert.True(RenderSettings.ambientLight.r > 0f && RenderSettings.ambientLight.r < 1f);
		WalkTo(player.transform, 8f);
		// At x 8 the player is past the plane's right edge at 5, so the light takes the full
		// right-side value.
		Assert.Equal(1f, light.intensity, 3);
		// 1.2 seconds outlasts both the 0.5-second fog transition and the 1-second ambient tween.
		Wait(1.2f);
		Assert.Equal(red, RenderSettings.fogColor);
		Assert.Equal(Color.white, RenderSettings.ambientLight);

		// Back the other way: the light takes its left side, and the second fog volume blends back.
		WalkTo(player.transform, -20f);
		// At -20 the player is past the plane's left edge; right after arrival the fog is still
		// blending, and it is grey only after the wait.
		Assert.Equal(0.2f, light.intensity, 3);
		Assert.NotEqual(grey, RenderSettings.fogColor);
		Wait(1f);
		Assert.Equal(grey, RenderSettings.fogColor);
	}

	[Fact]
	public void LightFlickerStaysWithinItsRangeOfTheStartIntensity()
	{
		GameObject go = new GameObject("lamp");
		// The object is kept inactive until the intensity is 2, so LightFlicker's start-up only
		// runs, on activation, after that value is set.
		go.SetActive(false);
		Light light = go.AddComponent<Light>();
		light.intensity = 2f;
		go.AddComponent<LightFlicker>();
		go.SetActive(true);
		System.Collections.Generic.HashSet<float> seen = new System.Collections.Generic.HashSet<float>();
		for (int i = 0; i < 60; i++)
		{
			FrameLoop.Step();
			// The allowed range is 0.8 to 2 of a start intensity of 2.
			Assert.InRange(light.intensity, 0.8f, 2f);
			seen.Add(light.intensity);
		}
		// Distinct values go into a set, so more than 5 of them over 60 frames shows the intensity
		// keeps changing, not just that it moved once.
		Assert.True(seen.Count > 5, "flickered " + seen.Count + " times");
	}

	[Fact]
	public void FoliageShaderSetsTheGlobalWind()
	{
		Camera camera = new GameObject("cam").AddComponent<Camera>();
		// The MainCamera tag is what lets Camera.main find this camera.
		camera.gameObject.tag = "MainCamera";
		setupFoliageShader foliage = new GameObject("foliage").AddComponent<setupFoliageShader>();
		FrameLoop.Step();
		Assert.Equal(0.8f, Shader.GetGlobalFloat("_ShadowStrength"));
		Assert.Equal(1f, Shader.GetGlobalFloat("_Windows"));
		Assert.Equal(60f, camera.layerCullDistances[8]);
		// The wind swings with time between -Wind and +Wind, its alpha kept.
		Color wind = Shader.GetGlobalColor("_Wind");
		// The expected value uses the same Time.time as the step just run, so it matches the swing
		// the script computed in that frame.
		float swing = Mathf.Sin(Time.time * foliage.WindFrequency);
		Assert.Equal(foliage.Wind.x * swing, wind.r, 4);
		Assert.Equal(foliage.Wind.w, wind.a, 4);
	}

	[Fact]
	public void GraphicsSettingsSwitchTheCameraEffectsAndOptionalLights()
	{
		// A fresh temp folder of its own goes in before boot, so the settings data read here
		// starts from this test's folder alone.
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("jf").FullName;
		Scenes.BuildBoot();
		GameObject cam = Camera.main.gameObject;
		Glow11 glow = cam.AddComponent<Glow11>();
		Bloom bloom = cam.AddComponent<Bloom>();
		Vignetting vignetting = cam.AddComponent<Vignetting>();
		FXAAGamma fxaa = cam.AddComponent<FXAAGamma>();
		GameObject lamp = new GameObject("lamp");
		lamp.AddComponent<Light>();
		lamp.AddComponent<OptionalLight>();
		GlobalSettings.Data settings = GlobalSettings.getSettingsData();
		settings.m_bGlows = false;
		settings.m_bBlooms = true;
		settings.m_bVignetting = false;
		settings.m_bGraphicsFXAAGamma = true;
		settings.m_bGraphicsLights = false;
		// One step applies the flags; the second round only flips glows, vignetting and lights,
		// and blooms and FXAA are left as they were.
		FrameLoop.Step();
		Assert.False(glow.enabled);
		Assert.True(bloom.enabled);
		Assert.False(vignetting.enabled);
		Assert.True(fxaa.enabled);
		Assert.False(lamp.activeSelf);

		settings.m_bGlows = true;
		settings.m_bVignetting = true;
		settings.m_bGraphicsLights = true;
		FrameLoop.Step();
		Assert.True(glow.enabled);
		Assert.True(vignetting.enabled);
		Assert.True(lamp.activeSelf);
	}
}
