using System;
using UnityEngine;

// The engine's part that the scene files would hold: the boot objects and, for each scene name the
// code loads, a builder that makes just the objects that scene's code looks up or binds. No art.
public static class Scenes
{
	public const string Boot = "Boot";
	public const string Loading = "Loading";
	public const string FrontEnd = "Front_End";
	public const string FirstLevel = "Zulag1_p1";

	// Registers the boot scene and every scene the code loads: each level of the code's level list
	// (and each return name that App.GetLevelString adds) is the first level with an entry point for
	// every id.
	public static void Register()
	{
		FrameLoop.RegisterScene(Boot, BuildBootScene);
		FrameLoop.RegisterScene(Loading, () => { });
		foreach (string level in Enum.GetNames(typeof(LevelList.ScriptedEventLevels)))
		{
			FrameLoop.RegisterScene(level, BuildLevel);
		}
		foreach (string level in new string[] { "Zulag1_p1_s1_Return", "Zulag1_p1_s2_Return", "Zulag1_p1_s3_Return", "Zulag1_p1_s4_Return", "Zulag1_p2_1_s_Return" })
		{
			FrameLoop.RegisterScene(level, BuildLevel);
		}
		FrameLoop.RegisterScene(FrontEnd, BuildFrontEnd);
		FrameLoop.RegisterScene(FirstLevel, BuildFirstLevel);
	}

	// Loads the boot scene as the engine loads the first scene: App.Awake runs once it is built.
	public static void BuildBoot()
	{
		Register();
		Application.LoadLevel(Boot);
		FrameLoop.Step();
	}

	// Steps frames until the goal holds; false when maxFrames pass first.
	public static bool RunUntil(Func<bool> goal, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (goal())
			{
				return true;
			}
			FrameLoop.Step();
		}
		return goal();
	}

	// App keeps its state private and has no getter; the host only reads it, to print it.
	static readonly System.Reflection.FieldInfo s_cAppState = typeof(App).GetField("mState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

	public static App.eState AppState
	{
		get { return App.getInstance() == null ? App.eState.Invalid : ((App.State)s_cAppState.GetValue(App.getInstance())).mState; }
	}

	// The state with the movie that plays, e.g. "Movie Legal".
	public static string AppStateText()
	{
		App.MovieState movie = App.getInstance() == null ? null : s_cAppState.GetValue(App.getInstance()) as App.MovieState;
		return movie != null ? AppState + " " + movie.mMovie : AppState.ToString();
	}

	// The menu's current panel while it is shown and takes input on one of its buttons, else "".
	public static string ShownPanel()
	{
		MainMenuController menu = App.getInstance() == null ? null : App.getInstance().m_cMainMenuController;
		if (menu == null || menu.m_currentPanel == null || !menu.m_currentPanel.gameObject.activeInHierarchy || menu.AreControlsDisabled()
			|| UICamera.selectedObject == null || !Under(UICamera.selectedObject.transform, menu.m_currentPanel.transform))
		{
			return "";
		}
		return menu.m_currentPanel.name;
	}

	static bool Under(Transform child, Transform parent)
	{
		for (Transform t = child; t != null; t = t.parent)
		{
			if (t == parent)
			{
				return true;
			}
		}
		return false;
	}

	// App is in FrontEnd with the main menu's front-end panel shown.
	public static bool FrontEndShows()
	{
		return AppState == App.eState.FrontEnd && ShownPanel() == "FrontEnd";
	}

	// Abe's state machine state and position, e.g. "AbeIdle at (0.0, 0.0, 0.0)".
	public static string AbeState()
	{
		return App.abe.m_eCurrentState + " at " + App.abe.transform.position;
	}

	// The new game's load screen has faded in on the front end and waits for the player.
	public static bool LoadScreenShows()
	{
		MainMenuController menu = App.getInstance().m_cMainMenuController;
		return menu != null && menu.m_cLoadScreenOverlay.value.a >= 1f;
	}

	public static string SelectedButton()
	{
		return UICamera.selectedObject == null ? "" : UICamera.selectedObject.name;
	}

	// Holds the key for one frame, then releases it for one.
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		FrameLoop.Step();
		Input.SetKey(key, false);
		FrameLoop.Step();
	}

	// From the front end, as a player with a gamepad: Begin (New Game when a save exists), Medium,
	// 1 Player, then accept on the load screen, until App plays the level. False when a step isn't
	// reached within maxFrames.
	public static bool StartNewGameFromMenu(Func<bool> each, int maxFrames)
	{
		Input.SetJoystickNames(new string[] { "Gamepad" });
		KeyCode accept = InputManager.m_eMenuAcceptKeyCode;
		if (!RunUntil(() => each() && FrontEndShows(), maxFrames))
		{
			return false;
		}
		Press(accept);
		if (!RunUntil(() => each() && (ShownPanel() == "ModeSelect" || ShownPanel() == "Begin"), maxFrames))
		{
			return false;
		}
		if (ShownPanel() == "Begin")
		{
			Press(accept);
			if (!RunUntil(() => each() && ShownPanel() == "ModeSelect", maxFrames))
			{
				return false;
			}
		}
		Press(accept);
		if (!RunUntil(() => each() && SelectedButton() == "1Player" && ShownPanel() == "ModeSelect", maxFrames))
		{
			return false;
		}
		Press(accept);
		if (!RunUntil(() => each() && LoadScreenShows(), maxFrames))
		{
			return false;
		}
		Press(accept);
		return RunUntil(() => each() && AppState == App.eState.Playing, maxFrames);
	}

	static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	static GameObject MakePrefab(string name, Transform parent = null)
	{
		GameObject go = FrameLoop.NewPrefab(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	static void BuildBootScene()
	{
		GameObject camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		GameObject app = Make("App");
		Savable appSavable = app.AddComponent<Savable>();
		App cApp = app.AddComponent<App>();
		appSavable.ObjectToSave = cApp;
		Movie cMovie = app.AddComponent<Movie>();
		LoadingScreen loading = app.AddComponent<LoadingScreen>();
		loading.camera = Child<Camera>(app.transform, "LoadingCamera");
		loading.graphic = Make("LoadingGraphic", app.transform).transform;
		app.AddComponent<LoadingText>();
		app.AddComponent<LevelSelect>();
		app.AddComponent<DeviceVibration>();
		app.AddComponent<MainMenuChapterSelectList>();
		app.AddComponent<SaveLoad>();
		// The real-time frame clock that the fades read.
		app.AddComponent<JAWTime>();
		GameObject text2Texture = Make("Text2Texture", app.transform);
		text2Texture.AddComponent<Camera>();
		text2Texture.AddComponent<GUIText>();
		text2Texture.AddComponent<Text2Texture>();

		GameObject screen = MakePrefab("MovieScreen");
		screen.AddComponent<Camera>();
		MakePrefab("MoviePlayer", screen.transform).AddComponent<MediaPlayerCtrl>();
		cMovie.MovieScreen = screen.transform;
		GameObject subtitle = MakePrefab("MovieSubtitle");
		// Two lines of text, each a quad whose material TextPrint gives the line's texture.
		Transform[] lines = new Transform[2];
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i] = Make("Line" + (i + 1), subtitle.transform).transform;
			lines[i].gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
			lines[i].gameObject.AddComponent<TextPrint>();
		}
		subtitle.AddComponent<Subtitles>().lineQuads = lines;
		cMovie.MovieSubtitle = subtitle.transform;

		cApp.m_pauseMenuPrefab = BuildPauseMenu();

		// The art the code loads by path, blank.
		Resources.Register("Particles/Character/Abe/Fart", MakePrefab("Fart"));
		Resources.Register("Material/ERROR", new Material(Shader.Find("Diffuse")));
	}

	// The pause menu that App's Paused state puts up at the main camera: its own panels (resume, quick
	// save, load, settings, quit; quick load, restart checkpoint, restart chapter), the menu panels every
	// MenuController holds, the help pages and NGUI's camera.
	static GameObject BuildPauseMenu()
	{
		GameObject pause = MakePrefab("PauseMenu");
		pauseMenuController menu = pause.AddComponent<pauseMenuController>();
		menu.m_cCamera = pause.AddComponent<Camera>();
		pause.AddComponent<UICamera>();
		foreach (string help in new string[] { "HelpWalkRun", "HelpJump", "HelpUse", "HelpCrouch", "HelpSneak", "HelpChant", "HelpThrow", "HelpGamespeak1", "HelpGamespeak2" })
		{
			Make(help, pause.transform);
		}
		menu.m_cBackgroundAnimator = Child<Animator>(pause.transform, "Background");
		menu.m_cColourTween = Child<TweenColor>(pause.transform, "Tint");
		menu.m_subSettingsLable = Text(pause.transform, "SubSettingsLabel");
		menu.m_cButtonLayout = Make("ButtonLayout", pause.transform).transform;
		Transform panel = PanelObject(menu, "Main");
		MainMenuButton resume = Button<MainMenuButton>(panel, "Resume", menu, "AnimateMenuBackToGame");
		Button<MainMenuButton>(panel, "QuickSave", menu, "DoQuickSave");
		Button<MainMenuButton>(panel, "Load", menu, "ActivateLoadGameMenu");
		Button<MainMenuButton>(panel, "Settings", menu, "ActivateSettings");
		Button<MainMenuButton>(panel, "Quit", menu, "QuitConfirmation");
		menu.m_cMainPausePanel = AddPanel<MainMenuPanel>(panel, menu);
		menu.m_cMainPausePanel.m_firstButton = resume;
		panel = PanelObject(menu, "LoadGame");
		menu.m_cLoadQuickSaveButton = Button<MainMenuButton>(panel, "QuickLoad", menu, "QuickLoadConfirmation");
		Button<MainMenuButton>(panel, "RestartCheckpoint", menu, "RestartCheckpointConfirmation");
		Button<MainMenuButton>(panel, "RestartChapter", menu, "RestartChapterConfirmation");
		menu.m_cLoadGamePanel = AddPanel<MainMenuPanel>(panel, menu);
		menu.m_cLoadGamePanel.m_firstButton = menu.m_cLoadQuickSaveButton;
		MenuPanels(menu);
		return pause;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		return Make(name, parent).AddComponent<T>();
	}

	static UILabel Label(Transform parent, string name)
	{
		return Child<UILabel>(parent, name);
	}

	// A localised NGUI label.
	static JALVINOMenuLocalisation Text(Transform parent, string name)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<UILabel>();
		return go.AddComponent<JALVINOMenuLocalisation>();
	}

	// A panel's object; its panel component is added last (AddPanel), so that the labels and
	// buttons it reads in Awake and OnEnable are awake before it.
	static Transform PanelObject(MenuController menu, string name)
	{
		GameObject go = Make(name, menu.transform);
		go.AddComponent<Animator>();
		return go.transform;
	}

	static T AddPanel<T>(Transform go, MenuController menu) where T : MainMenuPanel
	{
		T panel = go.gameObject.AddComponent<T>();
		panel.m_cMenuController = menu;
		panel.m_cAnimator = go.GetComponent<Animator>();
		return panel;
	}

	static T AddScrollPanel<T>(Transform go, MenuController menu) where T : ScrollViewPanel
	{
		Animator background = Child<Animator>(go, "Background");
		UIScrollView view = Child<UIScrollView>(go, "ScrollView");
		MeshRenderer screen = Child<MeshRenderer>(go, "ScreenShot");
		T panel = AddPanel<T>(go, menu);
		panel.m_cBackgroundAnimator = background;
		panel.m_cScrollView = view;
		panel.m_cCenter = view.gameObject.AddComponent<UICenterOnChild>();
		panel.m_cScreenShotRenderer = screen;
		return panel;
	}

	// A button in its own holder (the menu hides the holder to take a button out), its click running
	// the target's methods in order, as the scene's UIEventTrigger does; the previous button of the
	// panel is linked above it for UIButtonKeys.
	static T Button<T>(Transform panel, string name, MonoBehaviour target, params string[] methods) where T : MainMenuButton
	{
		GameObject go = Make(name, Make(name + " Holder", panel).transform);
		UIButtonKeys keys = go.AddComponent<UIButtonKeys>();
		go.AddComponent<UIButtonOffset>();
		go.AddComponent<BoxCollider>();
		UIEventTrigger trigger = go.AddComponent<UIEventTrigger>();
		foreach (string method in methods)
		{
			trigger.onClick.Add(new EventDelegate(target, method));
		}
		T button = go.AddComponent<T>();
		LinkBelow(panel, keys);
		ScrollViewButton scroll = button as ScrollViewButton;
		if (scroll != null)
		{
			go.AddComponent<UILabel>();
			scroll.m_cJAWMenuLocalisation = go.AddComponent<JALVINOMenuLocalisation>();
			
		}
		return button;
	}

	// A slider or toggle whose every change runs the menu's method.
	static void Bind(MonoBehaviour menu, Component widget, string method)
	{
		UISlider slider = widget as UISlider;
		if (slider != null)
		{
			slider.onChange.Add(new EventDelegate(menu, method));
		}
		else
		{
			((UIToggle)widget).onChange.Add(new EventDelegate(menu, method));
		}
	}

	// A slider whose thumb shows its value, linked below the element above it.
	static UISlider Slider(Transform parent, string name)
	{
		UISlider slider = Child<UISlider>(parent, name);
		slider.thumb = Label(slider.transform, "Thumb").transform;
		LinkBelow(parent, slider.gameObject.AddComponent<UIButtonKeys>());
		return slider;
	}

	// The panel's element made before this one (its last child but one) is linked above it for UIButtonKeys.
	static void LinkBelow(Transform panel, UIButtonKeys keys)
	{
		UIButtonKeys above = panel.childCount > 1 ? panel.GetChild(panel.childCount - 2).GetComponentInChildren<UIButtonKeys>() : null;
		if (above != null)
		{
			above.selectOnDown = keys;
			keys.selectOnUp = above;
		}
	}

	static T SubMenu<T>(Transform parent, string name) where T : SubSettingMenu
	{
		GameObject go = Make(name, parent);
		T menu = go.AddComponent<T>();
		menu.m_cPanel = go.AddComponent<UIPanel>();
		menu.m_cMenuFader = go.AddComponent<TweenAlpha>();
		menu.m_cFirstElement = Child<MenuElement>(go.transform, "First");
		menu.m_cFirstElement.gameObject.AddComponent<UIButtonKeys>();
		return menu;
	}

	static void BuildFrontEnd()
	{
		GameObject root = Make("Front_End");
		GameObject camera = Make("FE Camera", root.transform);
		camera.AddComponent<Camera>();
		camera.AddComponent<Animation>();
		camera.AddComponent<UICamera>();

		GameObject go = Make("MainMenu", root.transform);
		MainMenuController menu = go.AddComponent<MainMenuController>();
		MusicSystem music = go.AddComponent<MusicSystem>();
		music.m_startMusic = false;
		music.m_MusicStartEvent = "Play_music_frontend";
		menu.m_cCamera = camera.GetComponent<Camera>();
		menu.m_frontEndPos = Make("FrontEndPos", root.transform).transform;
		menu.m_levelSelectPos = Make("LevelSelectPos", root.transform).transform;
		menu.m_cDoorAnimator = Child<Animator>(root.transform, "Door");
		menu.m_levelSelectParent = Make("LevelSelectParent", root.transform);
		menu.m_NewGameParent = Make("NewGameParent", root.transform);
		menu.m_cLoadScreenOverlay = Child<TweenColor>(menu.m_NewGameParent.transform, "LoadScreenOverlay");
		Button<MainMenuButton>(menu.m_NewGameParent.transform, "NextHelp", menu, "NextTouchHelp");
		menu.m_cLoadScreenOverlay.from = menu.m_cLoadScreenOverlay.value = Color.clear;
		menu.m_cLoadScreenOverlay.to = Color.black;
		menu.m_zulagReturnLable = Label(root.transform, "ZulagReturnLabel");
		menu.m_gameModeLable = Label(root.transform, "GameModeLabel");
		menu.m_subSettingsLable = Text(root.transform, "SubSettingsLabel");
		menu.m_cButtonLayout = Make("ButtonLayout", root.transform).transform;
		foreach (string help in new string[] { "HelpWalkRun", "HelpJump", "HelpUse", "HelpCrouch", "HelpSneak", "HelpChant", "HelpThrow", "HelpGamespeak1", "HelpGamespeak2" })
		{
			Make(help, root.transform);
		}

		GameObject face = Make("AbeFace", root.transform);
		// The face's controller enters "Abe Face Idle", the state each of its lines returns to.
		face.AddComponent<Animator>().CrossFade("Abe Face Idle", 0f);
		menu.m_abe = face.AddComponent<AbeFace>();
		menu.m_abe.m_mainMenu = menu;

		Transform panel = PanelObject(menu, "FrontEnd");
		MainMenuButton begin = Button<MainMenuButton>(panel, "Begin", menu, "FrontEndToBegin");
		Button<MainMenuButton>(panel, "GameSpeak", menu, "FrontEndToGameSpeak");
		Button<MainMenuButton>(panel, "Settings", menu, "FrontEndToSettings");
		Button<MainMenuButton>(panel, "Extras", menu, "ToExtras");
		Button<MainMenuButton>(panel, "Exit", menu, "ExitGame");
		menu.m_frontEnd = AddPanel<MainMenuPanel>(panel, menu);
		menu.m_frontEnd.m_firstButton = begin;

		panel = PanelObject(menu, "GameSpeak");
		GamespeakButton left = Child<GamespeakButton>(panel, "Left");
		GamespeakButton right = Child<GamespeakButton>(panel, "Right");
		GamespeakButton chant = Child<GamespeakButton>(panel, "Chant");
		foreach (string word in new string[] { "Hello", "FollowMe", "Wait", "Alloya", "Whistle1", "Fart", "Whistle2", "Laugh" })
		{
			Button<MainMenuButton>(panel, word, menu, "Say" + word);
		}
		GamespeakPanel speak = AddPanel<GamespeakPanel>(panel, menu);
		speak.m_left = left;
		speak.m_right = right;
		speak.m_chant = chant;
		menu.m_gameSpeak = speak;

		panel = PanelObject(menu, "Begin");
		Button<MainMenuButton>(panel, "Continue", menu, "ContinuePress");
		MainMenuButton newGame = Button<MainMenuButton>(panel, "NewGame", menu, "ToNewGame");
		Button<MainMenuButton>(panel, "ChapterSelect", menu, "ChapterSelectPress");
		menu.m_begin = AddPanel<MainMenuPanel>(panel, menu);
		menu.m_begin.m_firstButton = newGame;

		// Choosing a difficulty moves on to the player buttons, as the panel's animation does when
		// it ends.
		panel = PanelObject(menu, "ModeSelect");
		TweenAlpha titleFader = Child<TweenAlpha>(panel, "TitleFader");
		TweenAlpha difficultyFader = Child<TweenAlpha>(panel, "DifficultyFader");
		JALVINOMenuLocalisation title = Text(panel, "Title");
		JALVINOMenuLocalisation difficulty = Text(panel, "Difficulty");
		UIWidget medium = Child<UIWidget>(panel, "MediumDifficulty");
		UIWidget single = Child<UIWidget>(panel, "SinglePlayer");
		UIWidget others = Child<UIWidget>(panel, "EasyHardCoop");
		ModeSelectBannerButton[] banners = new ModeSelectBannerButton[5];
		string[] bannerNames = { "Easy", "Medium", "Hard", "1Player", "Coop" };
		for (int i = 0; i < banners.Length; i++)
		{
			banners[i] = Button<ModeSelectBannerButton>(panel, bannerNames[i], null);
			banners[i].m_light = banners[i].gameObject.AddComponent<Light>();
		}
		ModeSelectPanel mode = AddPanel<ModeSelectPanel>(panel, menu);
		mode.m_cTitleFader = titleFader;
		mode.m_cDifficultyFader = difficultyFader;
		mode.m_cTitleText = title;
		mode.m_cDifficultyText = difficulty;
		mode.m_cMediumDifficultyWidget = medium;
		mode.m_cSinglePlayerWidget = single;
		mode.m_cEasyHardCoopWidget = others;
		mode.m_cEasyButton = banners[0];
		mode.m_cMediumButton = banners[1];
		mode.m_cHardButton = banners[2];
		mode.m_c1PlayerButton = banners[3];
		mode.m_cCoopButton = banners[4];
		string[][] clicks = { new string[] { "SelectEasy", "StartModeSelectTransition" }, new string[] { "SelectMedium", "StartModeSelectTransition" }, new string[] { "SelectHard", "StartModeSelectTransition" }, new string[] { "PlayerModeSelected" }, new string[] { "CoopModeSelected" } };
		for (int i = 0; i < banners.Length; i++)
		{
			UIEventTrigger trigger = banners[i].GetComponent<UIEventTrigger>();
			if (i >= 3)
			{
				// Choosing the players starts the way into the game, with the menu's input off.
				trigger.onClick.Add(new EventDelegate(menu, "StartTransition"));
			}
			foreach (string method in clicks[i])
			{
				trigger.onClick.Add(new EventDelegate(mode, method));
			}
			if (i < 3)
			{
				trigger.onClick.Add(new EventDelegate(menu, "DifficultyToPlayerSelect"));
			}
		}
		mode.m_firstButton = mode.m_cMediumButton;
		menu.m_modeSelect = mode;

		panel = PanelObject(menu, "ChapterSelect");
		JALVINOMenuLocalisation rescue = Text(panel, "RescueStatus");
		UILabel percentage = Label(panel, "MudPercentage");
		UILabel time = Label(panel, "Time");
		LevelList.Chapters[] chapterList = { LevelList.Chapters.RuptureFarms, LevelList.Chapters.StockyardEscape, LevelList.Chapters.MonsaicLines, LevelList.Chapters.Paramonia, LevelList.Chapters.ParamonianTemple, LevelList.Chapters.ParamonianNests, LevelList.Chapters.Scrabania, LevelList.Chapters.ScrabanianTemple, LevelList.Chapters.ScrabanianNests, LevelList.Chapters.FreeFireZone, LevelList.Chapters.RescueZulag1, LevelList.Chapters.RescueZulag2, LevelList.Chapters.RescueZulag3, LevelList.Chapters.RescueZulag4, LevelList.Chapters.TheBoardroom, LevelList.Chapters.Alf };
		ChapterSelectButton[] chapterButtons = new ChapterSelectButton[chapterList.Length];
		for (int i = 0; i < chapterList.Length; i++)
		{
			chapterButtons[i] = Button<ChapterSelectButton>(panel, chapterList[i].ToString(), null);
			chapterButtons[i].m_eChapter = chapterList[i];
			// Locked until the panel's data says otherwise.
			chapterButtons[i].m_bElementActive = false;
		}
		ChapterSelectPanel chapters = AddScrollPanel<ChapterSelectPanel>(panel, menu);
		chapters.m_cChapterRescueStatus = rescue;
		chapters.m_cChapterMudPercentage = percentage;
		chapters.m_cChapterTime = time;
		for (int i = 0; i < chapterList.Length; i++)
		{
			chapterButtons[i].m_cScrollViewPanel = chapters;
			chapterButtons[i].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(chapters, "Load" + (chapterList[i] == LevelList.Chapters.Alf ? "DLC" : chapterList[i].ToString()) + "Chapter"));
			chapterButtons[i].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(chapters, "ConfirmChapterSelection"));
		}
		chapters.m_cDLCButton = chapterButtons[chapterList.Length - 1];
		chapters.m_firstButton = chapterButtons[0];
		menu.m_levelSelect = chapters;
		panel = PanelObject(menu, "LevelSelectDebug");
		LevelSelectController levels = Child<LevelSelectController>(panel, "Levels");
		levels.gameObject.AddComponent<UICenterOnChild>();
		levels.m_chapterList = UnityEngine.Object.FindObjectOfType(typeof(MainMenuChapterSelectList)) as MainMenuChapterSelectList;
		GameObject levelButton = MakePrefab("LevelButton");
		levelButton.AddComponent<UIButtonMessage>().functionName = "LoadLevel";
		levelButton.AddComponent<UIButtonKeys>();
		levelButton.AddComponent<ChapterSelectDebugButton>().m_cLevelSelectController = levels;
		MakePrefab("Label", levelButton.transform).AddComponent<UILabel>();
		levels.m_label = levelButton.transform;
		menu.m_levelSelectDebug = AddPanel<MainMenuPanel>(panel, menu);

		panel = PanelObject(menu, "SaveSlotSelection");
		SaveSlotSelectionButton[] slotButtons = new SaveSlotSelectionButton[4];
		for (int i = 0; i < slotButtons.Length; i++)
		{
			SaveSlotSelectionButton slot = Button<SaveSlotSelectionButton>(panel, "Slot" + (i + 1), null);
			slot.m_nSlot = i + 1;
			slot.m_cDifficultyText = Text(slot.transform, "Difficulty");
			slot.m_cRescueStatusText = Text(slot.transform, "RescueStatus");
			slot.m_cMudsRescuedText = Label(slot.transform, "MudsRescued");
			slot.m_cTimeDateText = Label(slot.transform, "TimeDate");
			slot.m_cPlayTimeText = Label(slot.transform, "PlayTime");
			slot.m_rendSlotRenderer = slot.gameObject.AddComponent<MeshRenderer>();
			slot.m_rendSlotScreenshotRenderer = Child<MeshRenderer>(slot.transform, "Screenshot");
			slotButtons[i] = slot;
		}
		SaveSlotSelectionPanel slots = AddPanel<SaveSlotSelectionPanel>(panel, menu);
		foreach (SaveSlotSelectionButton slot in slotButtons)
		{
			slot.m_SaveSlotPanel = slots;
		}
		slots.m_cSaveSlotButton1 = slotButtons[0];
		slots.m_cSaveSlotButton2 = slotButtons[1];
		slots.m_cSaveSlotButton3 = slotButtons[2];
		slots.m_cSaveSlotButtonCrossSave = slotButtons[3];
		slots.m_firstButton = slotButtons[0];
		menu.m_cSaveSlotSelection = slots;

		panel = PanelObject(menu, "Extras");
		foreach (string extra in new string[] { "ExtrasToLeaderBoard", "ExtrasToMoviePlayer", "ExtrasToChapterSelect", "ExtrasToAchievements", "StartCreditsTransition" })
		{
			Button<MainMenuButton>(panel, extra, menu, extra);
		}
		menu.m_cExtras = AddPanel<MainMenuPanel>(panel, menu);

		panel = PanelObject(menu, "MoviePlayer");
		Movie.eMovies[] movieList = { Movie.eMovies.RFIntro, Movie.eMovies.ScrabScare, Movie.eMovies.MolluckWatches, Movie.eMovies.AbeMoon, Movie.eMovies.ParamoniaIntro, Movie.eMovies.ParamoniaTemple, Movie.eMovies.ParamoniaScar, Movie.eMovies.ParamoniaScar2, Movie.eMovies.ScrabaniaIntro, Movie.eMovies.ScrabaniaTemple, Movie.eMovies.ScrabaniaScar, Movie.eMovies.ScrabaniaScar2, Movie.eMovies.ShrkullTransform, Movie.eMovies.TheFactoryHalts, Movie.eMovies.MolluckWatches2, Movie.eMovies.WhatADrag, Movie.eMovies.GoodEnding, Movie.eMovies.BadEnding };
		MoviePlayerButton[] movieButtons = new MoviePlayerButton[movieList.Length];
		for (int i = 0; i < movieList.Length; i++)
		{
			movieButtons[i] = Button<MoviePlayerButton>(panel, movieList[i].ToString(), null);
			movieButtons[i].m_eMovie = movieList[i];
		}
		MoviePlayerPanel movies = AddScrollPanel<MoviePlayerPanel>(panel, menu);
		for (int i = 0; i < movieList.Length; i++)
		{
			movieButtons[i].m_cScrollViewPanel = movies;
			UITouchEventTrigger tap = movieButtons[i].gameObject.AddComponent<UITouchEventTrigger>();
			tap.cam = menu.m_cCamera;
			tap.onPress.Add(new EventDelegate(movies, "InstaLoadMovie" + (i + 1)));
		}
		movies.m_firstButton = movieButtons[0];
		menu.m_cMoviePlayer = movies;

		panel = PanelObject(menu, "LeaderBoard");
		TweenColor overlay = Child<TweenColor>(panel, "Overlay");
		UILabel area = Label(panel, "Area");
		JALVINOMenuLocalisation boardDifficulty = Text(panel, "Difficulty");
		UILabel category = Label(panel, "Category");
		UILabel results = Label(panel, "Results");
		LeaderBoardDataLine[] lines = new LeaderBoardDataLine[8];
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i] = Child<LeaderBoardDataLine>(panel, "Line" + (i + 1));
			lines[i].m_cPlaceLabel = Label(lines[i].transform, "Place");
			lines[i].m_cNameLabel = Label(lines[i].transform, "Name");
			lines[i].m_cMudCountLabel = Label(lines[i].transform, "MudCount");
			lines[i].m_cTimeLabel = Label(lines[i].transform, "Time");
		}
		LeaderBoardPanel board = AddPanel<LeaderBoardPanel>(panel, menu);
		board.m_cOverlayColourTween = overlay;
		board.m_cAreaLabel = area;
		board.m_cDifficultyLabel = boardDifficulty;
		board.m_cCategoryLabel = category;
		board.m_cResultsLabel = results;
		board.m_cLine1 = lines[0];
		board.m_cLine2 = lines[1];
		board.m_cLine3 = lines[2];
		board.m_cLine4 = lines[3];
		board.m_cLine5 = lines[4];
		board.m_cLine6 = lines[5];
		board.m_cLine7 = lines[6];
		board.m_cLine8 = lines[7];
		menu.m_cLeaderBoard = board;

		MenuPanels(menu);
	}

	// The settings, controller-layout and confirmation panels that MenuController.Start sets up; the front
	// end and the pause menu both hold them.
	static void MenuPanels(MenuController menu)
	{
		Transform panel = PanelObject(menu, "Settings");
		foreach (string page in new string[] { "SettingsToControls", "SettingsToGraphics", "SettingsToAudio" })
		{
			Button<MainMenuButton>(panel, page, menu, page);
		}
		menu.m_cSettingsTopLevelPanel = AddPanel<MainMenuPanel>(panel, menu);
		menu.m_cSettingsTopLevelPanel.m_firstButton = panel.GetComponentInChildren<MainMenuButton>();
		panel = PanelObject(menu, "SubSettings");
		Animator banner = Child<Animator>(panel, "Banner");
		ControlsSubSettingMenu controls = SubMenu<ControlsSubSettingMenu>(panel, "Controls");
		controls.m_cAnalogueRunToggle = Child<UIToggle>(controls.transform, "AnalogueRun");
		controls.m_cSimpleHopToggle = Child<UIToggle>(controls.transform, "SimpleHop");
		controls.m_cControllerLayoutButton = Button<MainMenuButton>(controls.transform, "ControllerLayout", menu, "ActivateControllerLayout").gameObject;
		Button<MainMenuButton>(controls.transform, "ButtonLayout", menu, "BeginButtonLayout");
		GraphicsSubSettingMenu graphics = SubMenu<GraphicsSubSettingMenu>(panel, "Graphics");
		graphics.m_cGammaSlider = Child<UISlider>(graphics.transform, "Gamma");
		graphics.m_cResolutionSlider = Child<UIResolutionSlider>(graphics.transform, "Resolution");
		graphics.m_cGlowsToggle = Child<UIToggle>(graphics.transform, "Glows");
		graphics.m_cBloomsToggle = Child<UIToggle>(graphics.transform, "Blooms");
		graphics.m_cLensDirtToggle = Child<UIToggle>(graphics.transform, "LensDirt");
		graphics.m_cFogToggle = Child<UIToggle>(graphics.transform, "Fog");
		graphics.m_cVignettingToggle = Child<UIToggle>(graphics.transform, "Vignetting");
		graphics.m_cFXAAGammaToggle = Child<UIToggle>(graphics.transform, "FXAAGamma");
		graphics.m_cLightsToggle = Child<UIToggle>(graphics.transform, "Lights");
		AudioSubSettingMenu audio = SubMenu<AudioSubSettingMenu>(panel, "Audio");
		audio.m_cMasterVolumeSlider = Slider(audio.transform, "MasterVolume");
		audio.m_cSoundEffectVolumeSlider = Slider(audio.transform, "SoundEffectVolume");
		audio.m_cMusicVolumeSlider = Slider(audio.transform, "MusicVolume");
		audio.m_cVoiceVolumeSlider = Slider(audio.transform, "VoiceVolume");
		audio.m_cSubtitleToggle = Child<UIToggle>(audio.transform, "Subtitles");
		Bind(controls, controls.m_cAnalogueRunToggle, "SetAnalogueRunToggle");
		Bind(controls, controls.m_cSimpleHopToggle, "SetSimpleHopToggle");
		Bind(graphics, graphics.m_cGammaSlider, "SetGamma");
		Bind(graphics, graphics.m_cResolutionSlider, "SetScreenResolution");
		Bind(graphics, graphics.m_cGlowsToggle, "SetGlowsToggle");
		Bind(graphics, graphics.m_cBloomsToggle, "SetBloomsToggle");
		Bind(graphics, graphics.m_cLensDirtToggle, "SetLensDirtToggle");
		Bind(graphics, graphics.m_cFogToggle, "SetFogToggle");
		Bind(graphics, graphics.m_cVignettingToggle, "SetVignettingToggle");
		Bind(graphics, graphics.m_cFXAAGammaToggle, "SetFXAAGammaToggle");
		Bind(graphics, graphics.m_cLightsToggle, "SetLightsToggle");
		Bind(audio, audio.m_cMasterVolumeSlider, "SetMasterVolume");
		Bind(audio, audio.m_cSoundEffectVolumeSlider, "SetSoundEffectsVolume");
		Bind(audio, audio.m_cMusicVolumeSlider, "SetMusicVolume");
		Bind(audio, audio.m_cVoiceVolumeSlider, "SetVoiceVolume");
		Bind(audio, audio.m_cSubtitleToggle, "SetSubtitleToggle");
		foreach (string edit in new string[] { "ButtonLayoutLarger", "ButtonLayoutSmaller", "RestoreDefaultButtonLayout", "EndButtonLayout" })
		{
			Button<MainMenuButton>(menu.m_cButtonLayout, edit, menu, edit);
		}
		SubSettingPanel sub = AddPanel<SubSettingPanel>(panel, menu);
		sub.m_cBannerAnimator = banner;
		sub.m_cControlsMenu = controls;
		sub.m_cGraphicsMenu = graphics;
		sub.m_cAudioMenu = audio;
		menu.m_cSettingsSubLevelPanel = sub;

		panel = PanelObject(menu, "ControllerLayout");
		TweenColor layoutOverlay = Child<TweenColor>(panel, "Overlay");
		GameObject layout = Make("Layout", panel);
		menu.m_cControllerLayout = AddPanel<ControllerLayoutPanel>(panel, menu);
		menu.m_cControllerLayout.m_cControllerLayoutOverlay = layoutOverlay;
		menu.m_cControllerLayout.m_cLayout = layout;

		panel = PanelObject(menu, "Confirmation");
		TweenColor confirmOverlay = Child<TweenColor>(panel, "Overlay");
		MainMenuButton accept = Button<MainMenuButton>(panel, "Continue", null);
		MainMenuButton cancel = Button<MainMenuButton>(panel, "Cancel", null);
		JALVINOMenuLocalisation action = Text(panel, "Action");
		JALVINOMenuLocalisation prompt = Text(panel, "Prompt");
		JALVINOMenuLocalisation confirmText = Text(accept.transform, "Label");
		JALVINOMenuLocalisation cancelText = Text(cancel.transform, "Label");
		ConfirmationPanel confirm = AddPanel<ConfirmationPanel>(panel, menu);
		confirm.m_cActionLabel = action;
		confirm.m_cPromptLabel = prompt;
		confirm.m_cConfirmLabel = confirmText;
		confirm.m_cCancleLabel = cancelText;
		confirm.m_cOverlay = confirmOverlay;
		confirm.m_cContinueButton = accept;
		confirm.m_firstButton = accept;
		confirm.m_cCancelButton = cancel;
		accept.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(confirm, "RecieveConfimation"));
		cancel.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(confirm, "CancelConfirmation"));
		menu.m_cConfimationPanel = confirm;
	}

	// Unity's scene loader writes [SerializeField] private fields from the scene file; so does this.
	static void Serialized(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	// The same distance at every difficulty.
	static DifficultyValuesFloat Metres(float f)
	{
		return new DifficultyValuesFloat(new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Easy, f), new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Normal, f), new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Hard, f));
	}

	// An ammo counter: FloatingNumber.Awake takes its Animator and the TextMesh below it.
	static FloatingNumber Counter(Transform parent, string name)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<Animator>();
		Child<TextMesh>(go.transform, "Text");
		return go.AddComponent<FloatingNumber>();
	}

	// A character's body as Character.Awake takes it.
	static GameObject Body(GameObject go)
	{
		go.AddComponent<Animator>();
		go.AddComponent<CharacterController>();
		go.AddComponent<SmartSplineController>();
		go.AddComponent<Savable>();
		go.AddComponent<UpperBodyControl>();
		Make("Blob Shadow", go.transform);
		return go;
	}

	// A chant bird under its own root (the code destroys a bird's parent); its sphere is a trigger, as
	// ChantBird.OnTriggerEnter meets Abe and the return points with it.
	static GameObject ChantBirdPrefab(string name)
	{
		GameObject root = MakePrefab(name);
		GameObject bird = Make("ChantBird", root.transform);
		bird.AddComponent<Animator>();
		bird.AddComponent<SphereCollider>().isTrigger = true;
		ChantBird chantBird = bird.AddComponent<ChantBird>();
		chantBird.m_cRenderer = bird.AddComponent<MeshRenderer>();
		chantBird.m_cLandingCollider = Child<SphereCollider>(bird.transform, "Landing");
		chantBird.m_cRespawnHitParticle = MakePrefab("RespawnHit");
		return root;
	}

	// A throwable as GameSettings holds it: body, trail, throw particles and its pick-up ranges.
	static Transform Item<T>(string name) where T : PickUp
	{
		GameObject go = MakePrefab(name);
		go.layer = PhysicsMasks.PickUpLayer;
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		go.AddComponent<SphereCollider>().radius = 0.1f;
		go.AddComponent<SmartSplineController>();
		go.AddComponent<Savable>();
		go.AddComponent<TrailRenderer>();
		T item = go.AddComponent<T>();
		item.m_cThrowParticle = Child<ParticleSystem>(go.transform, "ThrowParticle");
		item.m_cPickupRange = Child<Sphere>(go.transform, "PickupRange");
		item.m_cAutomaticPickupRange = Child<Sphere>(go.transform, "AutomaticPickupRange");
		item.m_cAutomaticPickupRange.transform.localScale = new Vector3(2f, 2f, 2f);
		return go.transform;
	}

	// Zulag1_p1 as far as a new game needs it: level and game settings with the prefabs the code
	// spawns, Abe's camera, a straight walkable spline over a floor, entry point A and Abe.
	public static void BuildFirstLevel()
	{
		GameObject level = Make("LevelSettings");
		level.AddComponent<LevelSettings>();
		level.AddComponent<MusicSystem>().m_MusicStartEvent = "Play_music_zulag1";
		GameSettings game = Make("GameSettings").AddComponent<GameSettings>();
		game.m_Gravity = -9.81f;
		game.m_CharacterGravity = -9.81f;
		// The birds of Abe's chant, his death orbs and his respawn; the level's own perched birds are saved.
		game.m_chantBirdPrefab = ChantBirdPrefab("ChantBird");
		game.m_savableChantBirdPrefab = ChantBirdPrefab("SavableChantBird");
		game.m_savableChantBirdPrefab.GetComponentInChildren<ChantBird>().gameObject.AddComponent<Savable>();
		Transform rock = Item<Rock>("Rock");
		Rock cRock = rock.GetComponent<Rock>();
		cRock.m_dissolveEffect = MakePrefab("RockDissolve");
		// A thrown rock breaks up after its flight, or at its third hit.
		cRock.m_breakUpDelay = 5f;
		cRock.m_numBounces = 2;
		game.m_RockPrefab = rock;
		game.m_CoinPrefab = Item<Coin>("Coin");
		game.m_shrykullPulsePrefab = MakePrefab("ShrykullPulse").AddComponent<Pulse>().transform;
		GameObject shrykull = Body(MakePrefab("Shrykull"));
		Child<Shrykull>(shrykull.transform, "Lightning");
		ShyrkullController controller = shrykull.AddComponent<ShyrkullController>();
		controller.m_cFireParticle = Make("Fire", shrykull.transform);
		controller.m_cLight = Make("Light", shrykull.transform);
		controller.m_cFireParticleCooldown = MakePrefab("FireCooldown");
		game.m_shrykullPrefab = shrykull.transform;
		GameObject rider = Body(MakePrefab("AbeElum"));
		AbeElum abeElum = rider.AddComponent<AbeElum>();
		abeElum.m_cAbeRoot = Make("AbeRoot", rider.transform).transform;
		abeElum.m_cAbeRenderer = Child<SkinnedMeshRenderer>(rider.transform, "AbeMesh");
		abeElum.m_cElumRenderer = Child<SkinnedMeshRenderer>(rider.transform, "ElumMesh");
		abeElum.m_cAbeRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
		abeElum.m_cElumRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
		abeElum.m_cPossessionRange = Child<OOBB>(rider.transform, "PossessionRange");
		game.m_cAbeElumPrefab = rider;

		GameObject camera = Make("AbeCam");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// DynamicCamera gets its Animator (required) and the shake in Awake, and pausing switches both
		// off; the shake comes after it, so it adds to the rotation DynamicCamera sets in LateUpdate.
		camera.SetActive(false);
		camera.AddComponent<DynamicCamera>();
		camera.AddComponent<CameraShake>();
		camera.SetActive(true);
		camera.transform.position = new Vector3(0f, 2f, -10f);
		Make("ParticlePools").AddComponent<ParticlePools>();

		// Saved references to the spline and to Abe (a character's spline, App's player) are by their ids.
		GameObject spline = Make("Floor Spline");
		spline.AddComponent<Savable>().ID = 2;
		BezierSplineGO cSpline = spline.AddComponent<BezierSplineGO>();
		cSpline.Type = BezierSplineGO.BezierSplineGOTypes.character;
		// What stands within 3 m of the spline's depth finds it.
		cSpline.SnapVector = new Vector3(0f, 0f, 3f);
		BezierSplineGO.BezierCurveGO curve = new BezierSplineGO.BezierCurveGO();
		for (int i = 0; i < 4; i++)
		{
			GameObject point = Make("Point" + i, spline.transform);
			point.transform.position = new Vector3(-20f + i * 40f / 3f, 0f, 0f);
			curve.OldControlPoints.Add(point);
		}
		Serialized(cSpline, "m_lstBezierCurveGOs", new System.Collections.Generic.List<BezierSplineGO.BezierCurveGO> { curve });

		GameObject floor = Make("Floor");
		floor.layer = PhysicsMasks.FloorLayer;
		BoxCollider box = floor.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, -0.5f, 0f);
		box.size = new Vector3(60f, 1f, 4f);

		GameObject entry = Make("EntryPoint A");
		entry.AddComponent<EntryPoint>().Id = EntryPoint.IdName.A;
		// Facing right, along the spline.
		entry.transform.rotation = Quaternion.LookRotation(Vector3.right);

		GameObject abe = Make("Abe");
		abe.layer = PhysicsMasks.PlayerLayer;
		Animator animator = abe.AddComponent<Animator>();
		// Abe's controller enters Idle, the state Abe's idle reads the input in.
		animator.CrossFade("Base Layer.Idle", 0f);
		animator.SetFloat("fHeight", 1.6f);
		animator.SetFloat("fRadius", 0.3f);
		animator.SetFloat("fSneakModifier", 1f);
		abe.AddComponent<CharacterController>();
		abe.AddComponent<SmartSplineController>();
		Savable abeSavable = abe.AddComponent<Savable>();
		abeSavable.ID = 1;
		abe.AddComponent<LineRenderer>();
		// A fall into a death plane ends in a respawn at the checkpoint.
		abe.AddComponent<DeathPlaneEvent>().m_bResetGame = true;
		abe.AddComponent<UpperBodyControl>();
		FloatingNumber pickups = Counter(abe.transform, "PickupCounter");
		FloatingNumber shrykullCounter = Counter(abe.transform, "ShrykullCounter");
		Make("Blob Shadow", abe.transform);
		Transform chest = Make("Chest", abe.transform).transform;
		chest.localPosition = new Vector3(0f, 1.2f, 0f);
		// 20 m along his facing (his z, the spline), 6 m high and deep.
		OOBB range = Child<OOBB>(abe.transform, "PossessionRange");
		range.transform.localScale = new Vector3(6f, 6f, 20f);
		ChantBirdRingContoller ring = Child<ChantBirdRingContoller>(abe.transform, "ChantBirdRing");
		Abe cAbe = abe.AddComponent<Abe>();
		abeSavable.ObjectToSave = cAbe;
		cAbe.m_cPickupAmmoCounter = pickups;
		cAbe.m_cShrykullAmmoCounter = shrykullCounter;
		cAbe.m_Chest = chest;
		cAbe.m_LeftHand = Make("LeftHand", abe.transform).transform;
		cAbe.m_RightHand = Make("RightHand", abe.transform).transform;
		cAbe.m_leftFoot = Make("LeftFoot", abe.transform).transform;
		cAbe.m_rightFoot = Make("RightFoot", abe.transform).transform;
		// A throw starts from hand height.
		cAbe.m_LeftHand.localPosition = cAbe.m_RightHand.localPosition = new Vector3(0f, 1f, 0f);
		// Throw speeds in m/s.
		cAbe.m_stoodThrowPower = 10f;
		cAbe.m_crouchThrowPower = 5f;
		// A stick short of full tilt walks; run speed is 0.9 of the full blend.
		cAbe.m_fRunThreshold = 0.9f;
		// The code sets it for a death plane only.
		cAbe.m_bDeactivateWhenOffScreen = false;
		// The fart's particles come out of the pouch.
		Make("Pouch", Make("abe_root", Make("ROOT_NODE", abe.transform).transform).transform).transform.localPosition = new Vector3(0f, 0.9f, 0f);
		cAbe.m_cGunshotBlood = MakePrefab("GunshotBlood");
		cAbe.m_cPossessionRange = range;
		cAbe.m_cChantParticlePrefab = MakePrefab("ChantParticles");
		// The possession's particles run once and the possession waits for them to die out.
		GameObject effect = MakePrefab("PossessionEffect");
		effect.AddComponent<ParticleSystem>().loop = false;
		effect.AddComponent<PossessionEffect>();
		cAbe.m_cPossessionEffectPrefab = effect;
		// The comment on Character.GetFallDamage: damage from 4 m, a 4 m zone, so death beyond 8 m.
		cAbe.m_cFallDamageStartRange = Metres(4f);
		cAbe.m_cFallDamageDeathRange = Metres(8f);
		cAbe.m_cGibs = MakePrefab("AbeGibs").transform;
		// Death: orbs that turn into birds; respawn: birds fly in to the gathering light, then the glow.
		GameObject orbs = MakePrefab("DeathOrbs");
		orbs.AddComponent<ParticleSystem>();
		orbs.AddComponent<DeathOrbsToBirds>();
		cAbe.m_cDeathOrbsPrefab = orbs;
		cAbe.m_cRespawnAccumulatePrefab = MakePrefab("RespawnAccumulate");
		cAbe.m_cRespawnAccumulatePrefab.AddComponent<ParticleSystem>();
		cAbe.m_cRespawnGlowPrefab = MakePrefab("RespawnGlow");
		ring.m_cCharacter = cAbe;
	}

	// Any other level: the first level's objects, and an entry point for each other id a level switch names.
	static void BuildLevel()
	{
		BuildFirstLevel();
		for (EntryPoint.IdName id = EntryPoint.IdName.B; id < EntryPoint.IdName.Invalid; id++)
		{
			GameObject entry = Make("EntryPoint " + id);
			entry.AddComponent<EntryPoint>().Id = id;
			entry.transform.rotation = Quaternion.LookRotation(Vector3.right);
		}
	}
}
