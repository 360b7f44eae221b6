/*
 * Steps an Animator by hand instead of letting Unity tick it. Awake caches the Animator, a child
 * Renderer, the optional ChantSuppressor and ToggleMine components, and an optional forced
 * renderer. Each Update keeps the Animator disabled and advances it by the frame's delta time only
 * when needed: always while the suppressor is busy or the mine is between states, otherwise only
 * while the chosen renderer is visible.
 */
using UnityEngine;

public class UpdateAnimator : MonoBehaviour 
{
	private Animator cAnimator;
	private Renderer cRenderer;
	private ChantSuppressor cChantSuppressor;
	private ToggleMine cToggleMine;
	public GameObject cForceSpecificRenderer;
	private Renderer cSpecificRenderer;
	
	void Awake () 
	{
		cAnimator = GetComponent<Animator>();
		cRenderer = GetComponentInChildren<Renderer>();
		cChantSuppressor = GetComponent<ChantSuppressor>();
		cToggleMine = GetComponent<ToggleMine>();
		if (cForceSpecificRenderer != null)
		{
			cSpecificRenderer = cForceSpecificRenderer.GetComponent<Renderer>();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (cAnimator != null)
		{
			if (cAnimator.enabled == true)
			{
				// Disabling stops Unity's automatic update, so the manual Update calls below are
				// the only ones that advance it; checking every frame undoes any re-enable.
				cAnimator.enabled = false;
			}
			if (cChantSuppressor != null)
			{
				if (cChantSuppressor.m_eState != ChantSuppressor.State.Idle)
				{
					cAnimator.Update(Time.deltaTime);
					return;
                }
			}
			else if (cToggleMine != null)
			{
				// && binds tighter than ||, so this steps when the mine is in neither resting
				// state, or during any layer-0 transition.
				if (cToggleMine.CurrentStateInfo.nameHash != ToggleMine.m_nArmedState &&
				    cToggleMine.CurrentStateInfo.nameHash != ToggleMine.m_nDisarmedState || 
					cToggleMine.Animator.IsInTransition(0) == true)
				{
					cAnimator.Update(Time.deltaTime);
					return;
				}
			}
			// Added to enable MM Windows Mine animation to play
			if (cSpecificRenderer != null)
			{
				if (cSpecificRenderer.isVisible == true)
				{
					cAnimator.Update(Time.deltaTime);
				}
			}
			else if (cRenderer != null)
			{
				if (cRenderer.isVisible == true)
				{
					cAnimator.Update(Time.deltaTime);
				}
			}
		}
	}
}
