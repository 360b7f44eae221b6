using System;
using UnityEngine;

// The start: does the engine's part (boot objects, scenes, input, frames) and prints what happens.
public static class Program
{
	static string s_strState = "Invalid";
	static string s_strLevel = "";
	static string s_strPanel = "";
	static JAWStateMachine.SMStates s_eAbe;

	public static int Main(string[] args)
	{
		if (Array.IndexOf(args, "--new-game") < 0)
		{
			Boot();
			if (!Scenes.RunUntil(() => Report() && Scenes.FrontEndShows(), 600))
			{
				return Fail("the front end didn't show");
			}
			Console.WriteLine("frame " + FrameLoop.FrameCount + ": front end reached");
			return 0;
		}
		string strFail = NewGame();
		if (strFail != null)
		{
			return Fail(strFail);
		}
		// The player's input: each step holds its key, then lets go, and looks for the state the
		// input's code sets from idle. There is no animation data, so the animator stays where the
		// code's own CrossFade put it and no trigger moves it: a state that waits for its clip keeps
		// Abe (AbeTurn, AbeJump, AbeMovement ...), one whose EvaluateLogic sees Idle goes back to
		// AbeIdle. Where Abe stays out of AbeIdle, the next input starts from a new game.
		string[] astrSteps = { "crouch", "chant", "turn left", "jump", "walk right" };
		KeyCode[] aeKeys = { KeyCode.C, KeyCode.Q, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow };
		JAWStateMachine.SMStates[] aeStates = { JAWStateMachine.SMStates.AbeToCrouched, JAWStateMachine.SMStates.AbeChant, JAWStateMachine.SMStates.AbeTurn, JAWStateMachine.SMStates.AbeJump, JAWStateMachine.SMStates.AbeMovement };
		string strMissed = "";
		for (int i = 0; i < astrSteps.Length; i++)
		{
			if (App.abe.m_eCurrentState != JAWStateMachine.SMStates.AbeIdle)
			{
				Console.WriteLine("frame " + FrameLoop.FrameCount + ": Abe stays in " + App.abe.m_eCurrentState + " (its code waits for the animator): new game");
				strFail = NewGame();
				if (strFail != null)
				{
					return Fail(strFail);
				}
			}
			Console.WriteLine("frame " + FrameLoop.FrameCount + ": input " + astrSteps[i] + " (Abe " + Scenes.AbeState() + ")");
			bool bSeen = false;
			Input.SetKey(aeKeys[i], true);
			Scenes.RunUntil(() => { Report(); bSeen |= App.abe.m_eCurrentState == aeStates[i]; return false; }, 20);
			Input.SetKey(aeKeys[i], false);
			Scenes.RunUntil(() => { Report(); bSeen |= App.abe.m_eCurrentState == aeStates[i]; return false; }, 20);
			if (!bSeen)
			{
				strMissed += " " + astrSteps[i] + " (" + aeStates[i] + ")";
			}
		}
		if (strMissed != "")
		{
			return Fail("no change into the state the code names for:" + strMissed);
		}
		Console.WriteLine("frame " + FrameLoop.FrameCount + ": each input changed Abe's state into the one its code names (crouch AbeToCrouched, chant AbeChant, turn AbeTurn, jump AbeJump, walk AbeMovement)");
		return 0;
	}

	// A fresh start with no save file: the boot scene and its first frame.
	static void Boot()
	{
		FrameLoop.Reset();
		s_strState = "Invalid";
		s_strLevel = "";
		s_strPanel = "";
		s_eAbe = JAWStateMachine.SMStates.StateDrivenDefault;
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("host").FullName;
		Scenes.BuildBoot();
	}

	// Boots and takes the menu's new game into Zulag1_p1 until it plays; null, else what failed.
	static string NewGame()
	{
		Boot();
		if (!Scenes.StartNewGameFromMenu(Report, 600))
		{
			return "the menu's new game didn't reach Playing";
		}
		Console.WriteLine("frame " + FrameLoop.FrameCount + ": playing " + Application.loadedLevelName + ", Abe " + Scenes.AbeState());
		Scenes.RunUntil(() => !Report(), 10);
		return null;
	}

	static int Fail(string strWhy)
	{
		Console.Error.WriteLine("frame " + FrameLoop.FrameCount + ": frame limit passed: " + strWhy);
		return 1;
	}

	// Prints each App state change, scene load and menu panel; always true.
	static bool Report()
	{
		if (Scenes.AppStateText() != s_strState)
		{
			s_strState = Scenes.AppStateText();
			Console.WriteLine("frame " + FrameLoop.FrameCount + ": App state " + s_strState);
		}
		if (Application.loadedLevelName != s_strLevel)
		{
			s_strLevel = Application.loadedLevelName;
			Console.WriteLine("frame " + FrameLoop.FrameCount + ": scene " + s_strLevel + " loaded");
		}
		string strPanel = Scenes.ShownPanel();
		if (strPanel != s_strPanel)
		{
			s_strPanel = strPanel;
			Console.WriteLine("frame " + FrameLoop.FrameCount + ": menu panel " + (strPanel == "" ? "none" : strPanel) + " shows");
		}
		if (App.getInstance() != null && App.abe != null && App.abe.m_eCurrentState != s_eAbe)
		{
			s_eAbe = App.abe.m_eCurrentState;
			Console.WriteLine("frame " + FrameLoop.FrameCount + ": Abe " + Scenes.AbeState());
		}
		return true;
	}
}
