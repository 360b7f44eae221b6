/*
 * Checks the front end's save slot picker through the FrontEndTestBase helpers: PlaySaveAndRestart
 * leaves a save in slot 1, and Boot, Press, Click and Wait drive the menu frame by frame. The
 * first test covers Escape's confirmation, continuing slot 1 into the first level, then a second
 * boot with a pad that erases slot 1 and starts on empty slot 2. The second flips the last byte of
 * the slot file and checks the error that follows.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The save slot picker: continue, new game on an empty slot, erase, and a damaged save.
public class SaveSlotTests : FrontEndTestBase
{
	static string SlotFile
	{
		// Slot 1's save file in the persistent data path; the tests check whether it exists or has
		// been deleted.
		get { return Path.Combine(Application.persistentDataPath, "SaveSlot1.NnT"); }
	}

	[Fact]
	public void ASavedSlotContinuesAnErasedSlotLosesItsFileAndAnEmptySlotStartsANewGame()
	{
		PlaySaveAndRestart(0);
		Boot();
		SaveSlotSelectionPanel slots = Menu.m_cSaveSlotSelection;
		Assert.Same(slots, Menu.m_currentPanel);
		// A shown time and date marks a slot that holds a save: here slot 1 only.
		Assert.True(slots.m_cSaveSlotButton1.m_cTimeDateText.gameObject.activeSelf);
		Assert.False(slots.m_cSaveSlotButton2.m_cTimeDateText.gameObject.activeSelf);
		// Escape on the picker asks to leave the game; cancelling stays on the picker.
		Press(KeyCode.Escape);
		Assert.True(Menu.m_bIsInConfirmation);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Click(Menu.m_cConfimationPanel.m_cCancelButton);
		Assert.Same(slots, Menu.m_currentPanel);
		Wait(0.5f);

		Click(slots.m_cSaveSlotButton1);
		// Continuing loads the save and returns to the front end with the chapter already started.
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_frontEnd && !Menu.AreControlsDisabled(), 600));
		Assert.True(App.getInstance().GetChapterStarted(LevelList.Chapters.RuptureFarms));
		Click(Menu.m_frontEnd.m_buttons[0]);
		Assert.Same(Menu.m_begin, Menu.m_currentPanel);
		Wait(1.2f);
		Click(Menu.m_begin.m_buttons[0]);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 900));
		Assert.Equal(Scenes.FirstLevel, Application.loadedLevelName);

		// Again from the start, with a pad: erase slot 1 (triangle, then confirm), then take slot 2.
		string strPath = Application.persistentDataPath;
		// Reset starts a new frame loop; the data path is saved and put back so the second boot
		// finds the same slot file.
		FrameLoop.Reset();
		Application.persistentDataPath = strPath;
		// A named joystick makes the menu treat input as coming from a pad.
		Input.SetJoystickNames(new string[] { "pad" });
		Boot();
		slots = Menu.m_cSaveSlotSelection;
		UICamera.selectedObject = slots.m_cSaveSlotButton1.gameObject;
		Press(KeyCode.E);
		Assert.True(Menu.m_bIsInConfirmation);
		// For an erase the confirmation offers Cancel, unlike the damaged-save error below.
		Assert.True(Menu.m_cConfimationPanel.m_cCancelButton.transform.parent.gameObject.activeSelf);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Click(Menu.m_cConfimationPanel.m_cContinueButton);
		Assert.False(File.Exists(SlotFile));
		Assert.False(slots.m_cSaveSlotButton1.m_cTimeDateText.gameObject.activeSelf);
		Wait(0.5f);
		Click(slots.m_cSaveSlotButton2);
		// On a slot with no save, the first front end button opens mode select, not the begin
		// panel seen for slot 1.
		Assert.Equal(2, App.getInstance().CurrentSaveSlot);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_frontEnd && !Menu.AreControlsDisabled(), 600));
		Click(Menu.m_frontEnd.m_buttons[0]);
		Assert.Same(Menu.m_modeSelect, Menu.m_currentPanel);
	}

	[Fact]
	public void ASaveThatFailsItsCheckIsErasedWithAnErrorThatCannotBeCancelled()
	{
		PlaySaveAndRestart(0);
		byte[] abSave = File.ReadAllBytes(SlotFile);
		// Flipping every bit of the last byte makes the file fail its check when it is read.
		abSave[abSave.Length - 1] ^= 0xFF;
		File.WriteAllBytes(SlotFile, abSave);
		Boot();
		Assert.True(Menu.m_cSaveSlotSelection.m_cSaveSlotButton1.m_cTimeDateText.gameObject.activeSelf);
		Click(Menu.m_cSaveSlotSelection.m_cSaveSlotButton1);
		Assert.True(Menu.m_bIsInConfirmation);
		Assert.False(File.Exists(SlotFile));
		// The Cancel button's parent is hidden, so the error can only be accepted; the file is
		// already gone by then.
		Assert.False(Menu.m_cConfimationPanel.m_cCancelButton.transform.parent.gameObject.activeSelf);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 300));
		Click(Menu.m_cConfimationPanel.m_cContinueButton);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_frontEnd && !Menu.m_bIsInConfirmation && !Menu.AreControlsDisabled(), 600));
		// After accepting, the slot holds no progress: the chapter is not started.
		Assert.False(App.getInstance().GetChapterStarted(LevelList.Chapters.RuptureFarms));
	}
}
