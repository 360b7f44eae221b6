/*
 * Plays scripted animations and camera moves, and saves and restores their state. Start collects
 * the distinct Animators behind the Events list. PlayAnimation crossfades the inherited animator,
 * records a cut flag and blocks player input. Update lifts that block and notifies a ScriptedEvent
 * once the layer-0 state has played through. PlayAnimationEvent drives one Events entry on a
 * camera or animator, and StoreState and RestoreState snapshot the flag, the hash and each
 * collected animator by list position.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Animator))]
public class JAWAnimationEvent : JAWStateDriven 
{
    /// <summary>
    /// One target: obj is the GameObject to drive, state is the animation name, and reverse selects
    /// the backwards variant.
    /// </summary>
    [System.Serializable]
    public class Event
    {
        [SerializeField]
        public Object obj;
        [SerializeField]
        public string state;
        [SerializeField]
        public bool reverse;
    };
    [SerializeField]
    public List<Event> Events = new List<Event>();

    /// <summary>
    /// Distinct animators from Events, in first-seen order; saved states are matched back to this
    /// list by index.
    /// </summary>
    private List<Animator> m_lstAnimators = new List<Animator>();

    private bool bCut = false;

    int animationHash;

    public override void Start() 
    {
        for(int t = 0; t < Events.Count; t++)
        {
            if(Events[t].obj != null)
            {
                Animator anim = (Events[t].obj as GameObject).GetComponent<Animator>();
                if(anim != null)
                {
                    // Several events can share an object, so each animator is listed and saved
                    // once.
                    if(!m_lstAnimators.Contains(anim))
                    {
                        m_lstAnimators.Add(anim);
                    }                    
                }
            }
        }    
        base.Start();
    }

    /// <summary>
    /// lstStrings[0] is the state name and lstStrings[1] is "1" for a cut; for example ["Open",
    /// "1"] jumps layer 0 to Open with zero transition, sets bCut and blocks input until Update
    /// sees the state finish.
    /// </summary>
    void PlayAnimation(List<string> lstStrings)
    {
        if(m_cAnimator != null)
        {            
            animationHash = Animator.StringToHash(lstStrings[0]);

            m_cAnimator.CrossFade(animationHash, 0, 0, 0); 
            
            bCut = (lstStrings[1] == "1");
            InputManager.IgnorePlayerInput = true;
        }
    }

    private new void Update()
    {
        base.Update();
        if(m_cAnimator != null)
        {
            AnimatorStateInfo info = m_cAnimator.GetCurrentAnimatorStateInfo(0);

            // normalizedTime reaches 1 once the layer-0 state has played through; requiring
            // blocked input makes the release and the AnimationFinished notice fire once rather
            // than every later frame.
            if(info.normalizedTime >= 1 && InputManager.IgnorePlayerInput == true)
            {
                InputManager.IgnorePlayerInput = false;

                ScriptedEvent scriptEvent = GetComponent<ScriptedEvent>();

                if(scriptEvent)
                {
                    scriptEvent.Input(ScriptedEvent.ScriptedEventMethod.AnimationFinished, ScriptedEvent.ScriptedEventMask.All);
                }
            }
        }        
    }

    /// <summary>
    /// A DynamicCamera takes priority and consumes the pending cut, so the cut applies to one
    /// camera move; otherwise an Animator jumps to the state, with reverse adding a suffix, e.g.
    /// Door becomes Door_Reversed.
    /// </summary>
    void PlayAnimationEvent(int eventNumber)
    {
        GameObject go = Events[eventNumber].obj as GameObject;
        if(go != null)
        {
            DynamicCamera dc = go.GetComponent<DynamicCamera>();
            if(dc != null)
            {
                dc.StartAnimation(Events[eventNumber].state, Events[eventNumber].reverse, bCut);
                bCut = false;
            }
            else
            {
                Animator anim = go.GetComponent<Animator>();
                if(anim != null)
                {
                    if(Events[eventNumber].reverse)
                    {
                        anim.CrossFade(Events[eventNumber].state + "_Reversed", 0, 0, 0);
                    }
                    else
                    {
                        anim.CrossFade(Events[eventNumber].state, 0, 0, 0);
                    }
                }
            }
        }
    }

    void StartFadeIn(float duration) 
    {
        App.getInstance().StartFadeIn(duration);
    }

    void StartFadeOut(float duration) 
    {
        App.getInstance().StartFadeOut(duration);
    }

    #region Savable

    /// <summary>
    /// IO handles version, cut flag, hash, animator states, then base fields, in that fixed order
    /// for both saving and loading.
    /// </summary>
    public class AnimationEventObjectState : StateDrivenObjectState
    {
        const int nVersion = 0;

        public bool m_bSavedCut = false;
        public int m_nSavedAnimationHash = 0;

        public List<AnimatorState> m_lstSavedAnimatorStateList = new List<AnimatorState>();

        #region Constructors / Initializers

        public AnimationEventObjectState()
        {

        }

        /// <summary>
        /// The animator state list is shared, not duplicated; StoreState installs a new list, so a
        /// clone keeps its own snapshot.
        /// </summary>
        public AnimationEventObjectState(AnimationEventObjectState state) : base(state)
        {
            m_bSavedCut = state.m_bSavedCut;            
            m_nSavedAnimationHash = state.m_nSavedAnimationHash;
            m_lstSavedAnimatorStateList = state.m_lstSavedAnimatorStateList;
        }

        public override ScriptedObjectState Clone()
        {
            return new AnimationEventObjectState(this);
        }

        #endregion

        public override void IO()
        {
            // Copied to a local because a const cannot be passed by ref.
            int nVersion = AnimationEventObjectState.nVersion;

            IOStream.IO(ref nVersion);

            // save cut and animation hash
            IOStream.IO(ref m_bSavedCut);
            IOStream.IO(ref m_nSavedAnimationHash);

            // save animator states
            App.SaveLoadSystem.IOAnimatorStateList(ref m_lstSavedAnimatorStateList);
            
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.AnimationEventObjectState;
        }
    }

    #endregion

    #region Savable Methods

    /// <summary>
    /// Creates the record on first use and snapshots one state per collected animator in list
    /// order; always returns true.
    /// </summary>
    public override bool StoreState()
    {
        if (ObjectState == null)
        {
            ObjectState = new AnimationEventObjectState();
        }

        AnimationEventObjectState animState = ObjectState as AnimationEventObjectState;

        animState.m_bSavedCut = bCut;
        
        animState.m_nSavedAnimationHash = animationHash;

        animState.m_lstSavedAnimatorStateList = new List<AnimatorState>();
        for (int i = 0; i < m_lstAnimators.Count; i++)
        {
            animState.m_lstSavedAnimatorStateList.Add(Savable.SaveAnimatorState(m_lstAnimators[i]));
        }

        base.StoreState();
        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // check if we should restore state
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        AnimationEventObjectState animState = ObjectState as AnimationEventObjectState;

        base.RestoreState();

        bCut = animState.m_bSavedCut;

        animationHash = animState.m_nSavedAnimationHash;

        // Saved states are applied by position, so the saved list needs an entry for each
        // collected animator.
        for (int i = 0; i < m_lstAnimators.Count; i++)
        {
            Animator anim = m_lstAnimators[i];
            Savable.RestoreAnimatorState(animState.m_lstSavedAnimatorStateList[i], ref anim);
        }
    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    #endregion
}
