/*
 * Boots to the front end, changes two audio settings and leaves the menu so the settings file is
 * written. A new start is then mimicked: the frame loop is reset and the in-memory settings set
 * back to defaults, so values seen after the next boot can only come from the file. A second test
 * shows that a file with another header leaves the defaults.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The settings written when the player leaves the settings menu are read back at the next start.
public class SettingsFileTests
{
	/// <summary>
	/// A new directory for each test instance, so no test reads another's Settings.NnT.
	/// </summary>
	readonly string m_strPath = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

	public SettingsFileTests()
	{
		FrameLoop.Reset();
		Application.persistentDataPath = m_strPath;
		GlobalSettings.setSettingsData(new GlobalSettings.Data());
	}

	static MainMenuController BootToFrontEnd()
	{
		Scenes.BuildBoot();
		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
		return App.getInstance().m_cMainMenuController;
	}

	[Fact]
	public void SettingsWrittenOnLeavingTheMenuAreReadAtTheNextStart()
	{
		MainMenuController menu = BootToFrontEnd();
		menu.ActivateSettings();
		menu.SettingsToAudio();
		AudioSubSettingMenu audio = UnityEngine.Object.FindObjectOfType<AudioSubSettingMenu>();
		audio.m_cMusicVolumeSlider.value = 0.25f;
		audio.m_cSubtitleToggle.value = true;
		FrameLoop.Step();
		// Reopening settings and going back to the front end is the leaving that writes
		// Settings.NnT.
		menu.ActivateSettings();
		menu.BackToFrontEnd();
		FrameLoop.Step();
		Assert.True(File.Exists(Path.Combine(m_strPath, "Settings.NnT")));

		// The next start: a new process has the defaults in memory until SaveLoad.Awake reads the file.
		FrameLoop.Reset();
		Application.persistentDataPath = m_strPath;
		GlobalSettings.setSettingsData(new GlobalSettings.Data());
		Scenes.BuildBoot();
		Assert.Equal(0.25f, GlobalSettings.getSettingsData().m_fMusicVolume);
		Assert.True(GlobalSettings.getSettingsData().m_bSubtitles);
	}

	[Fact]
	public void ASettingsFileWithAnotherHeaderLeavesTheDefaults()
	{
		Directory.CreateDirectory(m_strPath);
		// A 64-byte file whose header is not the expected one: the boot keeps the default music
		// volume of 1 and still sets up the save slots.
		File.WriteAllBytes(Path.Combine(m_strPath, "Settings.NnT"), new byte[64]);
		Scenes.BuildBoot();
		Assert.Equal(1f, GlobalSettings.getSettingsData().m_fMusicVolume);
		Assert.NotNull(App.getInstance().m_saveload.m_cSaveSlots);
	}
}
