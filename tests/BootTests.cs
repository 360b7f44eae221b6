using System.IO;
using UnityEngine;
using Xunit;

// The start's boot, with no save file, plays the legal and logo movies and reaches the front end; App stays one.
public class BootTests
{
	[Fact]
	public void BootReachesTheFrontEnd()
	{
		FrameLoop.Reset();
		Input.SetJoystickNames(new string[0]);
		Application.persistentDataPath = Directory.CreateTempSubdirectory("BootTests").FullName;
		Scenes.BuildBoot();
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Movie, 10));

		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
		Assert.Equal("Front_End", Application.loadedLevelName);
		MainMenuController menu = App.getInstance().m_cMainMenuController;
		Assert.Same(menu.m_frontEnd, menu.m_currentPanel);
		Assert.Equal("Begin", UICamera.selectedObject.name);
		Assert.False(App.getInstance().IsMoviePlaying());

		// A second App, as another scene would bring one, is destroyed in its Awake and gets no Start.
		App app = App.getInstance();
		Application.LoadLevelAdditive(Scenes.Boot);
		Scenes.RunUntil(() => false, 3);
		Assert.Single(Object.FindObjectsOfType<App>());
		Assert.Same(app, App.getInstance());
	}
}
