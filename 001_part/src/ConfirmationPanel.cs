/*
 * Shows a modal confirmation dialog over the menus and acts on the player's answer.
 * SetConfirmation stores the dialog type, the two optional callbacks and the selection to restore.
 * It fills the four labels from that type's row in the message table and hides the cancel button
 * for error and notice types. On accept, RecieveConfimation runs; on cancel, CancelConfirmation
 * runs. Both first call FinishConfirmationTransition and then act on the stored type, either by
 * calling menu controller methods directly or by invoking a callback. Several types cast the
 * controller to a pause or main menu controller, so each type works only from the matching menu.
 */
using UnityEngine;

public class ConfirmationPanel : MainMenuPanel 
{
	public TweenColor m_cOverlay;
	/// <summary>
	/// These four labels are filled from one row of m_acMessegeData with its action, prompt,
	/// confirm and cancel keys respectively.
	/// </summary>
	public JALVINOMenuLocalisation	m_cActionLabel;
	public JALVINOMenuLocalisation	m_cPromptLabel;
	public JALVINOMenuLocalisation	m_cConfirmLabel;
	public JALVINOMenuLocalisation	m_cCancleLabel;

	/// <summary>
	/// Selection handed back to UICamera when the dialog closes. SetConfirmation sets it from the
	/// caller's object or, if none was given, from whatever was selected at that moment.
	/// </summary>
	private GameObject m_cSavedSelectedObject = null;
	
	/// <summary>
	/// Order must match m_acMessegeData, which is indexed by this value; Invalid has no entry there.
	/// </summary>
	public enum ConfirmationType
	{
		QuitGame,
		ExitGame,
		RestartCheckpoint,
		RestartChapter,
		LoadQuickSave,
		ChapterSelect,
		DeleteSave,
		ResumeCoop,
		NetworkError,
		LoginError,
		AgeError,
		LoadCorruptError,
		UpdateAvailable,
		AlfDLCAvailable,
		AlfDLCRevoked,
		PSP2BindError,
		Invalid
	};
	
	/// <summary>
	/// The cancel element is removed from the menu for uncancellable types and added back by the
	/// next SetConfirmation.
	/// </summary>
	public MenuElement m_cContinueButton;
	public MenuElement m_cCancelButton;
	
	/// <summary>
	/// Holds one row per ConfirmationType in declaration order: 16 rows for the 16 types before
	/// Invalid. For example, (int)ConfirmationType.DeleteSave is 6, which picks the "save_del_name"
	/// row. A new type needs a row at the same position, or every later type shows the wrong text.
	/// </summary>
	ConfirmMessageData[] m_acMessegeData = new ConfirmMessageData[]
	{
		new ConfirmMessageData("fend_quit", "fend_warn_quit", "jalvino_nav_quit", "jalvino_nav_cancel"),					//Quit Game
		new ConfirmMessageData("android_exit", "fend_warn_exit", "android_exit", "jalvino_nav_cancel"),					//Exit Game
		new ConfirmMessageData("pause_restartcheckpoint", "fend_warn_quit", "fend_restart", "jalvino_nav_cancel"),		//Restart checkpoint
		new ConfirmMessageData("pause_restartchapter", "fend_warn_quit", "fend_restart", "jalvino_nav_cancel"),			//Restart Chapter
		new ConfirmMessageData("pause_qload", "jalvino_save_loadoverwrite", "pause_qload", "jalvino_nav_cancel"),			//Quick Load
		new ConfirmMessageData("fend_chapterselect", "fend_warn_chapterselect", "jalvino_nav_cont", "jalvino_nav_cancel"),	//Chapter Select
		new ConfirmMessageData("save_del_name", "fend_warn_deleteslot", "save_del_name", "jalvino_nav_cancel"),			//Delete Save
		new ConfirmMessageData("jalvino_nav_cont", "fend_warn_continue_coop", "fend_coop", "fend_singleplayer"),		//Session choice
		new ConfirmMessageData("jalvino_misc_lboards", "jalvino_misc_networkerror", "jalvino_nav_cont", "jalvino_nav_cancel"),		//Network Error
		new ConfirmMessageData("jalvino_misc_lboards", "jalvino_misc_networkerror", "jalvino_nav_cont", "jalvino_nav_cancel"),		//Login Error	
		new ConfirmMessageData("jalvino_misc_lboards", "jalvino_network_agerestrict", "jalvino_nav_cont", "jalvino_nav_cancel"),	//Age Error
		new ConfirmMessageData("jalvino_save_damagedgameL", "jalvino_save_corrupt", "jalvino_nav_cont", "jalvino_nav_cancel"),		//Corrupt Save Game Error	
		new ConfirmMessageData("jalvino_misc_lboards", "jalvino_misc_update", "jalvino_nav_cont", "jalvino_nav_cancel"),		//Update Available
		new ConfirmMessageData("region_name_preorder_caps", "dlc_alfunlocked", "jalvino_nav_cont", "jalvino_nav_cancel"),		//ALF DLC available
		new ConfirmMessageData("region_name_preorder_caps", "Misc_alf_revoke", "jalvino_nav_cont", "jalvino_nav_cancel"),		//ALF DLC revoked
		new ConfirmMessageData("jalvino_save_damagedgameL", "jalvino_save_corrupt", "jalvino_nav_cont", "jalvino_nav_cancel"),		//PSP2 save data bind error
	};
	
	
	/// <summary>
	/// Starts as Invalid, so both state queries return false before the first SetConfirmation.
	/// Nothing in this class sets it back to Invalid.
	/// </summary>
	ConfirmationType m_eCurrentConfimationType = ConfirmationType.Invalid;
	
	public delegate void OnConfirmationAccept(); 
	public delegate void OnConfirmationCancel(); 
	
	/// <summary>
	/// These are set by plain assignment in SetConfirmation, so each new dialog replaces the
	/// previous handlers rather than adding to them, and a null argument clears them.
	/// </summary>
	event OnConfirmationAccept 	m_AcceptCallback;
	event OnConfirmationCancel 	m_CancelCallback;
	
	/// <summary>
	/// Is the current cofirmation state not cancellable
	/// </summary>
	/// <returns></returns>
	public bool IsInUnCancelableState()
	{
		// SetConfirmation removes the cancel button for these eight types. ResumeCoop and the
		// action types keep it.
		return 	m_eCurrentConfimationType == ConfirmationType.NetworkError ||
				m_eCurrentConfimationType == ConfirmationType.LoginError ||
				m_eCurrentConfimationType == ConfirmationType.AgeError ||
				m_eCurrentConfimationType == ConfirmationType.LoadCorruptError ||
				m_eCurrentConfimationType == ConfirmationType.UpdateAvailable ||
				m_eCurrentConfimationType == ConfirmationType.AlfDLCAvailable ||
				m_eCurrentConfimationType == ConfirmationType.AlfDLCRevoked ||
				m_eCurrentConfimationType == ConfirmationType.PSP2BindError;
		
	}
	
	/// <summary>
	/// Set confirmation message type
	/// </summary>
	/// <param name="eType">type</param>
	/// <param name="acceptCallback">accept callback</param>
	/// <param name="cancelCallback"> cancel callback</param>
	/// <param name="cSelectedObject">selected object</param>
	public void SetConfirmation( ConfirmationType eType, OnConfirmationAccept acceptCallback = null, OnConfirmationCancel cancelCallback = null, GameObject cSelectedObject = null)
	{
		AkSoundEngine.PostEvent("Play_fe_popup_alert", m_cMenuController.gameObject);
		// If the caller gives an object to reselect afterwards, that object is used; otherwise the
		// current selection is kept so focus returns where it was.
		if( cSelectedObject != null )
		{
			m_cSavedSelectedObject = cSelectedObject;
		}
		else
		{
			m_cSavedSelectedObject = UICamera.selectedObject;
		}
		// Clearing the selection takes focus off the underlying menu while the dialog is shown.
		UICamera.selectedObject = null;
		
		m_AcceptCallback = acceptCallback;
		m_CancelCallback = cancelCallback;
		
		//set the message data localised text
		m_eCurrentConfimationType = eType;
		
		// Throws for Invalid, which has no row in the table.
		m_cActionLabel.SetKey(m_acMessegeData[(int)m_eCurrentConfimationType].m_strActionKey);
		m_cPromptLabel.SetKey(m_acMessegeData[(int)m_eCurrentConfimationType].m_strPromptKey);
		m_cConfirmLabel.SetKey(m_acMessegeData[(int)m_eCurrentConfimationType].m_strConfirmKey);
		m_cCancleLabel.SetKey(m_acMessegeData[(int)m_eCurrentConfimationType].m_strCancelKey);
		
		// Both buttons are added back first because an earlier uncancellable dialog may have
		// removed the cancel button. The cancel button is then removed again only if this type
		// needs it.
		m_cContinueButton.AddElementBackToMenu();
		m_cCancelButton.AddElementBackToMenu();
		//decide if you can cancel out of current confirmation screen
		if( IsInUnCancelableState() )
		{
			m_cCancelButton.RemoveElementFromMenu();	
		}
	}


	/// <summary>
	/// Recieve confirmation from the menu controller
	/// </summary>
	public void RecieveConfimation()
	{
		// This is called before the switch for every type, including the callback path in the
		// default case.
		m_cMenuController.FinishConfirmationTransition();
		switch( m_eCurrentConfimationType )
		{
			// QuitGame, RestartCheckpoint, RestartChapter and LoadQuickSave cast the controller to
			// pauseMenuController. The other named cases cast it to MainMenuController. A direct
			// cast on the wrong controller type throws InvalidCastException.
			case ConfirmationType.QuitGame:
				((pauseMenuController)m_cMenuController).StartQuitGameTransition();
				UICamera.selectedObject = null;
				break;
			
			case ConfirmationType.ExitGame:
				((MainMenuController)m_cMenuController).ExitToOS();
				UICamera.selectedObject = null;
				break;
			
			case ConfirmationType.RestartCheckpoint:
				((pauseMenuController)m_cMenuController).DoRestartCheckpoint();
				UICamera.selectedObject = null;
				break;
			
			case ConfirmationType.RestartChapter:
				((pauseMenuController)m_cMenuController).DoRestartChapter();
				UICamera.selectedObject = null;
				break;
			
			case ConfirmationType.LoadQuickSave:
				((pauseMenuController)m_cMenuController).DoQuickLoad();
				UICamera.selectedObject = null;
				break;
		
			case ConfirmationType.ChapterSelect:
				(((MainMenuController)m_cMenuController).m_levelSelect as ChapterSelectPanel).StartChapterSelectedTransition();
				UICamera.selectedObject = null;
				break;
			
			// DeleteSave is the only case here that restores the saved selection instead of
			// clearing it. The error and notice cases leave the selection as it is.
			case ConfirmationType.DeleteSave:
				((MainMenuController)m_cMenuController).m_cSaveSlotSelection.EraseSlot();
				UICamera.selectedObject = m_cSavedSelectedObject;
				break;
			
			case ConfirmationType.NetworkError:
				((MainMenuController)m_cMenuController).BackFromLeaderBoards();
				break;
			
			case ConfirmationType.LoginError:
				((MainMenuController)m_cMenuController).BackFromLeaderBoards();
				break;
			
			case ConfirmationType.AgeError:
				((MainMenuController)m_cMenuController).BackFromLeaderBoards();
				break;

			case ConfirmationType.LoadCorruptError:
				// Goes back to the save slot screen if that panel is the controller's current
				// panel, otherwise to the front end. LeaveConfirmationScreen makes the same
				// choice.
				if( m_cMenuController.m_currentPanel == ((MainMenuController)m_cMenuController).m_cSaveSlotSelection )
				{
					((MainMenuController)m_cMenuController).BackToSaveSlotFromConfirmation();
				}
				else
				{
					((MainMenuController)m_cMenuController).BackToFrontEnd();
				}
				break;

			case ConfirmationType.UpdateAvailable:
                ((MainMenuController)m_cMenuController).BackFromLeaderBoards();
                break;
			
			case ConfirmationType.AlfDLCAvailable:
                ((MainMenuController)m_cMenuController).ActivateFrontEnd();//close the confirmation
				break;
			
			case ConfirmationType.AlfDLCRevoked:
                ((MainMenuController)m_cMenuController).ActivateFrontEnd();
				break;

			// Reached by ResumeCoop, PSP2BindError and Invalid. Only these run the accept callback
			// on accept, so an accept callback passed with any other type is not called here.
			default:
				if( m_AcceptCallback != null )
				{
					m_AcceptCallback();
				}
				break;
		}
	}
	
	/// <summary>
	/// Cancel Confirmation
	/// </summary>
	public void CancelConfirmation()
	{
		// Cancelling takes the same path as any other exit from the dialog.
		LeaveConfirmationScreen();
	}

	public bool IsConfirmationsScreenLoadCorruptError()
	{
		return m_eCurrentConfimationType == ConfirmationType.LoadCorruptError;
	}
	/// <summary>
	/// Leave Confirmation Screen
	/// </summary>
	public void LeaveConfirmationScreen()
	{
		// Unlike accept, leaving restores the saved selection before any type-specific handling.
		m_cMenuController.FinishConfirmationTransition();
		UICamera.selectedObject = m_cSavedSelectedObject;
		// These four types return early after going back from the leaderboards, so their cancel
		// callback is not run.
		if( 	m_eCurrentConfimationType == ConfirmationType.NetworkError 
			||	m_eCurrentConfimationType == ConfirmationType.LoginError 
			||	m_eCurrentConfimationType == ConfirmationType.AgeError
            ||  m_eCurrentConfimationType == ConfirmationType.UpdateAvailable)
		{
			((MainMenuController)m_cMenuController).BackFromLeaderBoards();
			return;
		}
		else
		if( m_eCurrentConfimationType == ConfirmationType.LoadCorruptError )
		{
			// LoadCorruptError does not return here. After navigating, it falls through the checks
			// below and, because it is not ExitGame, runs the cancel callback if one is set.
			if( m_cMenuController.m_currentPanel == ((MainMenuController)m_cMenuController).m_cSaveSlotSelection )
			{
				((MainMenuController)m_cMenuController).BackToSaveSlotFromConfirmation();
			}
			else
			{
				((MainMenuController)m_cMenuController).BackToFrontEnd();
			}
		}
		// The ALF notices return right after ActivateFrontEnd, so they skip the cancel callback.
		if( 	m_eCurrentConfimationType == ConfirmationType.AlfDLCAvailable 
			||	m_eCurrentConfimationType == ConfirmationType.AlfDLCRevoked)
		{
			//DLC is only accassible form bonus content so when the user cancels
			//jump back to the front-end
			((MainMenuController)m_cMenuController).ActivateFrontEnd();
			return;
		}
		else
		if( m_eCurrentConfimationType == ConfirmationType.PSP2BindError )
		{
			// PSP2BindError runs the accept callback on this path too. It then also reaches the
			// cancel callback below, because it is neither ExitGame nor an early-return type.
			if( m_AcceptCallback != null )
			{
				// we need to do any file restore loading before quitting the game
				m_AcceptCallback();
			}
		}

		// ExitGame returns to the front end unless a save slot is being chosen. Because of the
		// else, its cancel callback never runs. This branch needs the controller to be a
		// MainMenuController.
		if( m_eCurrentConfimationType == ConfirmationType.ExitGame )
		{
			MainMenuController mainMenuController = m_cMenuController as MainMenuController;
			if( !mainMenuController.IsSelectingSaveSlot() )
			{
				mainMenuController.ActivateFrontEnd();
			}
		}
		else
		if( m_CancelCallback != null )
		{
			m_CancelCallback();
		}
	}
	
	/// <summary>
	/// Plays the overlay colour tween forward; FadeOverlayOut plays it in reverse.
	/// </summary>
	public void FadeOverlayIn()
	{
		m_cOverlay.PlayForward();
	}
	
	public void FadeOverlayOut()
	{
		m_cOverlay.PlayReverse();
	}
	
	#region Structs
	
	/// <summary>
	/// Four localisation keys for one dialog type, which SetConfirmation passes to the labels.
	/// </summary>
	struct ConfirmMessageData
	{
		public string m_strActionKey;
		public string m_strPromptKey;
		public string m_strConfirmKey;
		public string m_strCancelKey;
		public ConfirmMessageData( string strActionKey, string strPromptKey, string strConfirmKey, string strCancelKey )
		{
			m_strActionKey = strActionKey;
			m_strPromptKey = strPromptKey;
			m_strConfirmKey = strConfirmKey;
			m_strCancelKey = strCancelKey;
		}
	}
	#endregion
	
	
}
