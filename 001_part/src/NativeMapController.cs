/*
 * Runs a top-down temple map screen for one of two locations. It moves a selection between linked
 * marbles with debounced directional input, and switches between a hub view and a per-trial map
 * area by playing named Animator states. While a state plays, Update turns the clip's normalized
 * time into a blend weight, and LateUpdate uses that weight to move the camera to the animated
 * pose and then on to the new look-at target. A menu is expected to call EnterMapScreen, then
 * LeaveMapScreen or ResetMapScreen, and CanLeaveMap reports when leaving is allowed.
 */
using UnityEngine;

public class NativeMapController : ScriptedObject
{
    /// <summary>
    /// Hash of the state name last passed to StartAnimation; Update ignores the Animator until it
    /// reports this state.
    /// </summary>
    private int m_nCurrentHash;
    public enum location { Paramonia, Scrabania };
    public location m_eLocation;

    private bool mIsActive;
    public Camera m_cCamera;
    private Vector3 m_vecCamLookAt;
    /// <summary>
    /// Distance the camera is kept from its look-at point along its view direction.
    /// </summary>
    private float m_fHeightOfCamAboveMap;

    public enum input { Up, Down, Left, Right };
    /// <summary>
    /// Static, so a marble picked by touch is shared by every controller instance; GoToMap reads
    /// it.
    /// </summary>
    public static NativeMapMarble m_cTouchMarbleSelected;

    private bool m_bLerpCamBack;
    private string m_strNextAnim;
    public Animator m_cAnimator;

    public NativeMapMarble m_cStartSelected;
    private NativeMapMarble m_cCurrentlySelectedMarble;
    private bool m_bInputDeBounce;

    private bool m_bIsInHub;
    private bool m_bIsAnimating;
    private bool m_bAllowInput;
    private bool m_bIsOpen;

    public Transform m_cLookAtTransformHub;
    private Vector3 m_vecLookAtPointHub;
    private Vector3 m_vecCamPos;
    private Quaternion m_quatCamRot;
    private bool m_bBlendingIn;
    private bool m_bBlendingOut;
    private bool m_bResetting;

    private Timer m_cDeBounceTimer = TimerManager.GetTimer(false);
    private float m_fDeBounceTime = 0.15f;

    private Vector3 stickRotationAngles = Vector3.zero;
    /// <summary>
    /// Blend weight from 0 to 1, set from animation progress in Update and used by LateUpdate while
    /// blending in or out.
    /// </summary>
    private float m_fBlend = 1.0f;

    //========================================================================
	//    Initialization
	//========================================================================

    void Start()
    {
        // The hub look-at point is the hub transform lowered by its height gap to the start
        // marble. If the hub transform is 10 units above that marble, the point ends up at the
        // marble's height and the camera hovers 10 units above it.
        m_fHeightOfCamAboveMap = Mathf.Abs(m_cLookAtTransformHub.position.y - m_cStartSelected.transform.position.y);
        m_vecLookAtPointHub = m_cLookAtTransformHub.position;
        m_vecLookAtPointHub.y -= m_fHeightOfCamAboveMap;
        m_vecCamLookAt = m_vecLookAtPointHub;

        m_quatCamRot = m_cCamera.transform.rotation;
        m_vecCamPos = m_cCamera.transform.position;

        SelectNewMarble(m_cStartSelected, false);
    }

    //========================================================================
	//    Game Logic
	//========================================================================

    void Update()
    {
        if (m_bAllowInput)
        {
            // Check for input to select a marble in the map
            if (m_bIsInHub)
            {
                // Only one step is taken per press. The flag stays set until the stick is released
                // or 0.15 s pass, so holding a direction repeats every 0.15 s.
                if (!m_bInputDeBounce)
                {
                    // CheckInput ensures a neighbour exists in that direction, so SelectNewMarble
                    // is never handed a missing marble from here.
                    if (InputManager.MenuUp() && m_cCurrentlySelectedMarble.CheckInput(input.Up))
                    {
                        SelectNewMarble(m_cCurrentlySelectedMarble.m_cUpInputMarble);
                        m_bInputDeBounce = true;
                        m_cDeBounceTimer.Start(m_fDeBounceTime);
                    }
                    if (InputManager.MenuDown() && m_cCurrentlySelectedMarble.CheckInput(input.Down))
                    {
                        SelectNewMarble(m_cCurrentlySelectedMarble.m_cDownInputMarble);
                        m_bInputDeBounce = true;
                        m_cDeBounceTimer.Start(m_fDeBounceTime);
                    }
                    if (InputManager.MenuLeft() && m_cCurrentlySelectedMarble.CheckInput(input.Left))
                    {
                        SelectNewMarble(m_cCurrentlySelectedMarble.m_cLeftInputMarble);
                        m_bInputDeBounce = true;
                        m_cDeBounceTimer.Start(m_fDeBounceTime);
                    }
                    if (InputManager.MenuRight() && m_cCurrentlySelectedMarble.CheckInput(input.Right))
                    {
                        SelectNewMarble(m_cCurrentlySelectedMarble.m_cRightInputMarble);
                        m_bInputDeBounce = true;
                        m_cDeBounceTimer.Start(m_fDeBounceTime);
                    }
                }
                else
                {
                    // Releasing the navigation input or letting the timer run out both re-arm
                    // navigation.
                    if (InputManager.NoMenuNavigationInput() || m_cDeBounceTimer.State == Timer.TimerState.Expired)
                    {
                        m_bInputDeBounce = false;
                        m_cDeBounceTimer.Stop();
                    }
                }
            }

            // Check for input to enter/leave the map area
            if (m_bIsInHub && InputManager.MenuAccept())
            {
                // If we're in the hub and press a button then enter the map area
                GoToMapArea();
            }
            else
            {
                // With a gamepad, Back or Accept leaves the map area. Without one, any screen
                // press does. Because this sits in the else branch, the Accept that enters the map
                // area cannot also leave it in the same frame.
                if (InputManager.IsGamepadConnected())
                {
                	if (!m_bIsInHub)
                	{
                        if (InputManager.MenuBack() || InputManager.MenuAccept())
	                	{
                            // If we're in the map area and hit B, go back to hub
                            GoToHub();
	                	}
	        		}
        		}
        		else
        		{
        			if (!m_bIsInHub)
        			{
        				if (InputManager.ScreenPressed())
        				{
        					// If we're in the map area and tap the screen, go back to hub
                            GoToHub();
        				}
        			}
        		}
            }
        }

        if (m_bIsAnimating)
        {
            // Right after CrossFade the Animator may still report the previous state, so progress
            // is read only once the stored hash matches.
            if (m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash == m_nCurrentHash)
            {
                var animState = m_cAnimator.GetCurrentAnimatorStateInfo(0);

                // First half of the clip: the blend weight rises from 0 to 1. At normalizedTime
                // 0.25 it is 0.5.
                if (animState.normalizedTime <= 0.5f)
                {
                    m_fBlend = (animState.normalizedTime * 2.0f);
                }

                // Second half: the look-at target switches to its destination and the weight
                // restarts from 0. At normalizedTime 0.75 it is (0.75 - 0.5) * 2 = 0.5.
                if (animState.normalizedTime > 0.5f)
                {
                    if (m_bIsInHub)
                    {
                        m_vecCamLookAt = m_vecLookAtPointHub;
                    }
                    else
                    {
                        m_vecCamLookAt = m_cCurrentlySelectedMarble.m_vecLookAtPoint;
                    }

                    m_bBlendingIn = false;
                    m_bBlendingOut = true;
                    m_fBlend = (animState.normalizedTime - 0.5f) * 2.0f;
                }

                if (animState.normalizedTime > 1.0f)
                {
                    // During a reset no select sound is played when the animation ends.
                    FinishAnimation(!m_bResetting);
                }
            }
        }
    }

    //========================================================================
    //    Late Update
    //========================================================================
    void LateUpdate()
    {
        // do the rotation thing for the camera here
        float rotSpeed = 10.0f;

        float stickRotationAmountX = InputManager.RightStickHorizontalAxis();
        // Each stick axis tilts the view by up to 10 degrees, eased in by a factor of deltaTime *
        // 1.5. The sign is flipped so that pushing the stick tilts the opposite way.
        stickRotationAngles.y = Mathf.Lerp(stickRotationAngles.y, stickRotationAmountX * -rotSpeed, Time.deltaTime * 1.5f);
        
        float stickRotationAmountY = InputManager.RightStickVerticalAxis();
        stickRotationAngles.x = Mathf.Lerp(stickRotationAngles.x, stickRotationAmountY * -rotSpeed, Time.deltaTime * 1.5f);

        // Actual calculation of the new rotation and position
        Quaternion newRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f)) * Quaternion.Euler(stickRotationAngles);
        // The 90 degree pitch points the camera straight down. Stepping back along its forward
        // axis by the stored height keeps it that far from the look-at point even while tilted.
        Vector3 newPosition = m_vecCamLookAt - newRotation * Vector3.forward * m_fHeightOfCamAboveMap;

        if (m_bAllowInput)
        {
            // Set this new calculation as the intended position and rotation while animations are not playing
            m_quatCamRot = newRotation;
            // This pose is stored only while input is allowed, so during an animation m_vecCamPos
            // and m_quatCamRot hold the last player-controlled pose that blending starts from.
            m_vecCamPos = newPosition;

            m_cCamera.transform.rotation = m_quatCamRot;
            m_cCamera.transform.position = m_vecCamPos;
        }

        // At weight 0 the camera stays at the stored pose, and at 1 it takes the pose already on
        // the transform this frame. The first half of a clip therefore moves it from the player
        // pose onto the animated one.
        if (m_bBlendingIn)
        {
            // Blend the camera between the intended position/rotation and the current position/rotation
            m_cCamera.transform.position = Vector3.Lerp(m_vecCamPos, m_cCamera.transform.position, m_fBlend);
            m_cCamera.transform.rotation = Quaternion.Lerp(m_quatCamRot, m_cCamera.transform.rotation, m_fBlend);
        }

        // newPosition is built from the updated look-at target, so in the second half the camera
        // moves from its current pose to the destination view. It arrives when normalizedTime
        // reaches 1.
        if (m_bBlendingOut)
        {
            // Blend the camera between the current position/rotation and the intended position/rotation
            m_cCamera.transform.position = Vector3.Lerp(m_cCamera.transform.position, newPosition, m_fBlend);
            m_cCamera.transform.rotation = Quaternion.Lerp(m_cCamera.transform.rotation, newRotation, m_fBlend);
        }
    }

    /// <summary>
    /// Requires a non-null marble. The previous selection is cleared first so that only one
    /// selector is shown.
    /// </summary>
    private void SelectNewMarble(NativeMapMarble newMarble, bool playSFX = true)
    {
        if (m_cCurrentlySelectedMarble != null)
        {
            m_cCurrentlySelectedMarble.DeSelectMarble();
        }

        m_cCurrentlySelectedMarble = newMarble;
        m_cCurrentlySelectedMarble.SelectMarble();

        if (playSFX)
        {
            AkSoundEngine.PostEvent("Play_temple_map_ui_select", this.gameObject);
        }
        
    }

    //========================================================================
	//    MenuController API
	//========================================================================

    public void EnterMapScreen()
    {
        // The entry animation plays without blending, and input stays off until FinishAnimation
        // sees m_bIsOpen set here.
        SelectNewMarble(m_cStartSelected, false);
        m_bIsInHub = true;
        m_bIsOpen = true;

        switch(m_eLocation)
        {
            case location.Paramonia:
                StartAnimation("ParaTemple Forward.TM_PT_Entry", false);
                break;

            case location.Scrabania:
                StartAnimation("ScrabTemple Forward.TM_ST_Entry", false);
                break;
        }
    }

    /// <summary>
    /// Clearing m_bIsOpen means input is not re-enabled when a pending animation finishes.
    /// </summary>
    public void ResetMapScreen(bool bResetAnimation = false)
    {
        if (m_cCurrentlySelectedMarble != null)
        {
            m_cCurrentlySelectedMarble.DeSelectMarble();
        }

        m_bIsInHub = false;
        m_bAllowInput = false;
        m_bIsOpen = false;

        if (bResetAnimation)
        {
            m_bResetting = true;
            // GoToHub sets m_bIsInHub back to true and needs a currently selected marble.
            // m_bResetting makes the finish of that animation silent.
            GoToHub();
        }
    }

    public void LeaveMapScreen()
    {
        // The screen is marked closed first, so when the leave animation finishes, input remains
        // disabled and no select sound plays.
        ResetMapScreen(false);

        switch (m_eLocation)
        {
            case location.Paramonia:
                StartAnimation("ParaTemple Backward.TM_PT_Leave", true);
                break;

            case location.Scrabania:
                StartAnimation("ScrabTemple Backward.TM_ST_Leave", true);
                break;
        }
    }

    //========================================================================
	//    Internal Methods
	//========================================================================

    public void GoToMap()
    {
        // Needs m_cTouchMarbleSelected to be set first, because GoToMapArea reads its trial
        // number.
        m_cCurrentlySelectedMarble = m_cTouchMarbleSelected;
        GoToMapArea();
    }

    public void MapExit()
    {
        InputManager.SetMenuBack();
    }


    /// <summary>
    /// For a marble with m_iTrialNumber 3 in Paramonia, this plays "ParaTemple
    /// Forward.TM_PT_Trial3".
    /// </summary>
    private void GoToMapArea()
    {
        m_bIsInHub = false;

        string strMarbleTrialAnim = "Trial" + m_cCurrentlySelectedMarble.m_iTrialNumber.ToString();

        switch (m_eLocation)
        {
            case location.Paramonia:
                StartAnimation("ParaTemple Forward.TM_PT_" + strMarbleTrialAnim, true);
                break;

            case location.Scrabania:
                StartAnimation("ScrabTemple Forward.TM_ST_" + strMarbleTrialAnim, true);
                break;
        }
        AkSoundEngine.PostEvent("Play_temple_map_ui_enter", this.gameObject);
        m_cCurrentlySelectedMarble.AnimatePanelUp();
    }

    private void GoToHub()
    {
        m_bIsInHub = true;
        
        // This mirrors GoToMapArea with the Backward layer and a "Back" suffix, for example
        // "ParaTemple Backward.TM_PT_Trial3Back".
        string strMarbleTrialAnim = "Trial" + m_cCurrentlySelectedMarble.m_iTrialNumber.ToString();

        switch (m_eLocation)
        {
            case location.Paramonia:
                StartAnimation("ParaTemple Backward.TM_PT_" + strMarbleTrialAnim + "Back", true);
                break;

            case location.Scrabania:
                StartAnimation("ScrabTemple Backward.TM_ST_" + strMarbleTrialAnim + "Back", true);
                break;
        }
        AkSoundEngine.PostEvent("Play_temple_map_ui_exit", this.gameObject);
        m_cCurrentlySelectedMarble.AnimatePanelDown();
    }

    private void StartAnimation(string anim, bool willBlend = false)
    {
        // Input is disabled for the whole animation; only FinishAnimation turns it back on.
        m_cAnimator.enabled = true;
        m_bIsAnimating = true;
        m_bAllowInput = false;

        // The weight is reset only for blended animations. Unblended ones, such as the entry,
        // leave m_fBlend as it was.
        if (willBlend)
        {
            m_bBlendingIn = true;
            m_fBlend = 0.0f;
        }

        m_bBlendingOut = false;

        // A zero-length crossfade on layer 0 from normalized time 0 switches states at once and
        // starts the clip from its beginning.
        m_cAnimator.CrossFade(anim, 0f, 0, 0f);
        m_nCurrentHash = Animator.StringToHash(anim);
    }

    private void FinishAnimation(bool playSFX = true)
    {
        m_bResetting = false;
        // Disabling the Animator stops it from updating, so LateUpdate's stick-driven pose takes
        // over again.
        m_cAnimator.enabled = false;
        m_bIsAnimating = false;
        m_bBlendingIn = false;
        m_bBlendingOut = false;

        if (m_bIsOpen)
        {
            m_bAllowInput = true;
        }

        if (m_bIsInHub && playSFX)
        {
            AkSoundEngine.PostEvent("Play_temple_map_ui_select", this.gameObject);
        }
    }

    public bool CanLeaveMap()
    {
        // Leaving is allowed only in the hub with no animation running.
        return (m_bIsInHub && !m_bIsAnimating);
    }
}
