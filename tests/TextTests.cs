using UnityEngine;
using Xunit;

// The language picked from the system language at boot, and the labels, subtitles and
// Text2Texture that show its text.
public class TextTests
{
	public TextTests()
	{
		FrameLoop.Reset();
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("jf").FullName;
	}

	[Fact]
	public void TheSystemLanguageSetsTheFontsAndItsTextReachesSubtitlesThroughText2Texture()
	{
		Application.systemLanguage = SystemLanguage.Japanese;
		Scenes.BuildBoot();
		Assert.Equal(Language.Japanese, LanguageManager.CurrentLanguage);
		Assert.True(GlobalSettings.getSettingsData().m_bSubtitles);

		// A menu label in Japanese takes the App's Japanese font.
		App.getInstance().m_cJapaneseFont = new Font();
		GameObject label = new GameObject("label");
		label.SetActive(false);
		UILabel cLabel = label.AddComponent<UILabel>();
		label.AddComponent<JALVINOMenuLocalisation>().m_strLocalisationKey = "fend_easy";
		label.SetActive(true);
		Assert.Same(App.getInstance().m_cJapaneseFont, cLabel.trueTypeFont);
		Assert.True(cLabel.multiLine);

		// A subtitle goes through Text2Texture onto the last line quad of the movie's subtitles.
		Subtitles subtitles = ((Transform)Object.Instantiate(App.getInstance().GetComponent<Movie>().MovieSubtitle)).GetComponent<Subtitles>();
		FrameLoop.Step();
		subtitles.Display("fend_normal");
		string text = LanguageManager.GetText("fend_normal");
		Assert.False(subtitles.lineQuads[0].renderer.enabled);
		Assert.True(subtitles.lineQuads[1].renderer.enabled);
		Texture texture = subtitles.lineQuads[1].renderer.material.mainTexture;
		Assert.Equal(App.getInstance().GetComponentInChildren<GUIText>().text, text);
		Assert.Equal(text.Length * 16 + 10, texture.width);

		// A key the language lacks leaves the subtitle showing.
		subtitles.Display("no_such_key");
		Assert.Same(texture, subtitles.lineQuads[1].renderer.material.mainTexture);
		GlobalSettings.getSettingsData().m_bSubtitles = false;
	}
}
