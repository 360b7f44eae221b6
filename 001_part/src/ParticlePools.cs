/*
 * Recycles particle effect objects. Each pool pre-instantiates copies of a prefab, and
 * CreateParticles takes one from the matching pool, growing the pool by one when it is empty; when
 * no pool matches, it instantiates the prefab directly. A coroutine polls the used objects and
 * returns finished ones to the free list. All static pool methods go through the instance stored
 * in Awake, and Start disables pools whose prefab carries a self-destroying component. Two more
 * components follow: one plays a particle system only near the camera view, and one destroys its
 * object when its particles die while tracking every live instance.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParticlePools : MonoBehaviour {

    [Serializable]
    public class ParticlePool
    {
        public GameObject mPrefab = null;
        public int m_PoolSize = 0;

        [NonSerialized]
        public List<GameObject> mFreeList = new List<GameObject>();

        [NonSerialized]
        public List<GameObject> mUsedList = new List<GameObject>();
    }

    public List<ParticlePool> mPartilePools = new List<ParticlePool>();
    /// <summary>
    /// Set in Awake; the static methods read it, so they require a ParticlePools instance to have
    /// woken first.
    /// </summary>
    static ParticlePools me;

    void Awake()
    {
        me = this;
    }

    /// <summary>
    /// Leaves the object ready for reuse: stopped, cleared, inactive, and detached so that
    /// destroying a former parent does not take it along.
    /// </summary>
    public static void ResetParticleSystem(GameObject t)
    {
        ParticleSystem[] children = t.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem p in children)
        {
            p.Stop();
            p.Clear();
        }

        Animation[] anims = t.GetComponentsInChildren<Animation>();
        foreach (Animation a in anims)
            a.Stop();

        t.transform.parent = null;
        t.SetActive(false);
    }

    /// <summary>
    /// Activates the object first, then plays only the systems flagged playOnAwake and the
    /// animations flagged playAutomatically.
    /// </summary>
    static void StartParticleSystem(GameObject t)
    {
        t.SetActive(true);
        ParticleSystem[] children = t.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in children) {
            if (p.playOnAwake)
            { 
                  p.Play();
            }
        }

        Animation[] anims = t.GetComponentsInChildren<Animation>();
        foreach (Animation a in anims) {
            if (a.playAutomatically)
                a.Play();
        }
    }

    /// <summary>
    /// Matches pools by prefab reference with a linear search; a null result tells the caller to
    /// instantiate directly.
    /// </summary>
    public static ParticlePool GetParticlePool(GameObject particle)
    {
        for (int i = 0; i < ParticlePools.me.mPartilePools.Count; ++i)
        {
            ParticlePool p = ParticlePools.me.mPartilePools[i];

            if (p.mPrefab == particle)
            {
                return p;
            }
        }

        return null;
    }

    public static GameObject CreateParticlesFromPool(ParticlePool pool, Vector3 pos, Quaternion rot)
    {
        // An empty pool grows by one object per request, so the pool size is a starting count and
        // not a cap; objects are taken from the front of the free list.
        if (pool.mFreeList.Count == 0)
        {
            CreateSingleParticle(pool);
        }
        // try again..
        if (pool.mFreeList.Count != 0)
        {
            var fp = pool.mFreeList[0];
            pool.mFreeList.RemoveAt(0);
            pool.mUsedList.Add(fp);
            fp.transform.position = pos;
            fp.transform.rotation = rot;
            StartParticleSystem(fp);
            return fp;
        }

        return null;
    }

    public static GameObject CreateParticles(GameObject particle, Vector3 pos, Quaternion rot)
    {
        ParticlePool pool = GetParticlePool( particle );

        if (pool != null)
        {
            return CreateParticlesFromPool(pool, pos, rot);
        }

        GameObject o = Instantiate(particle, pos, rot) as GameObject;
        StartParticleSystem(o);
        return o;
    }

    IEnumerator DestroyEm()
    {
        while (true)
        {
            // A pass visits every pool but waits 0.1 s after each one, so with three pools a used
            // object may wait about 0.3 s before it is checked again.
            for (int i = 0; i < ParticlePools.me.mPartilePools.Count; i++)
            {
                var pool = ParticlePools.me.mPartilePools[i];

                if (pool == null) break;

                // Walks backward so that RemoveAt does not shift entries not yet visited; objects
                // destroyed elsewhere are simply dropped.
                for (int j =  pool.mUsedList.Count - 1; j >= 0; j--)
                {
                    var gameObject = pool.mUsedList[j];

                    if (gameObject == null)
                    {
                        pool.mUsedList.RemoveAt(j);
                        continue;
                    }

                    // is there a particle system in this object?
                    var partsys = gameObject.GetComponent<ParticleSystem>();
                    bool alive = false;

                    // Without a root system, only direct children are checked, one level deep; an
                    // object with no child systems counts as dead at once.
                    if (partsys != null)
                    {
                        alive = partsys.IsAlive(true);
                    }
                    else
                    {
                        // assumes particle is a child..
                        Transform child = gameObject.transform;

                        for (int c = 0; c < child.childCount && !alive; c++)
                        {
                            if(child.GetChild(c) == null) break;;
                            var child_partsys = child.GetChild(c).GetComponent<ParticleSystem>();
                            if (child_partsys != null)
                            {
                                if (child_partsys.IsAlive(true)) alive = true;
                            }
                        }
                    }

                    // if there were no particle children or we have discovered all the children are dead
                    // return to pool
                    if (!alive)
                    {
                        pool.mUsedList.RemoveAt(j);
                        pool.mFreeList.Add(gameObject);
                        ResetParticleSystem( gameObject );
                    }
                }

                yield return new WaitForSeconds(.1f);
            }

            yield return null;
        }
    }

    void Start()
    {
        // Component types are matched by name, including on inactive children. A pool whose prefab
        // has either self-destroy component gets a null prefab, so GetParticlePool never matches
        // it and those effects are instantiated directly instead.
        foreach (ParticlePool p in ParticlePools.me.mPartilePools)
        {
            bool createParticle = true;
            var go = p.mPrefab.GetComponentsInChildren(typeof(Component),true);
            foreach (var s in go)
            {
                string type = s.GetType().ToString();
                if (type.Equals("ParticleSystemDestroyer") || type.Equals("MGE_destroyThisTimed"))
                {
                    p.mPrefab = null;
                    createParticle = false;
                }
            }

            if (createParticle)
            {
                for (int i = 0; i < p.m_PoolSize; ++i)
                {
                    CreateSingleParticle(p);
                }
            }
        }

        StartCoroutine ( DestroyEm() );
    }

    static GameObject CreateSingleParticle( ParticlePool pool )
    {
        // Removing the destroyer keeps a pooled copy from destroying itself when its particles
        // end.
        GameObject f = Instantiate(pool.mPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

        // destroy this object in the editor if you want to check a particle for errors (pooling causes visual confusions)
        ParticleSystemDestroyer dd = f.GetComponent<ParticleSystemDestroyer>();
        if (dd)
            Destroy(dd);

        f.transform.parent = f.transform.root;
        pool.mFreeList.Add(f);
        // Reset comes last, so each new copy sits inactive in the free list until it is taken.
        ResetParticleSystem(f);
        return f;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }
}

[RequireComponent(typeof(ParticleSystem))]
public class OffScreenParticleController : MonoBehaviour
{
	private ParticleSystem m_particleSystem = null;
	private Camera m_cam = null;
	private float m_greaterThanDistance = 0.0f;
	private float m_lessThanDisntance = 1.0f;
	public float m_offScreenDistance = 0.0f;

	void Start()
	{
		m_particleSystem = GetComponent<ParticleSystem>();
		m_cam = App.getInstance().m_AbeCam.camera;
		// Widens the viewport range 0..1 by the margin on each side; for example, 0.2 gives
		// -0.2..1.2 for both x and y.
		m_greaterThanDistance = 0.0f - m_offScreenDistance;
		m_lessThanDisntance = 1.0f + m_offScreenDistance;
		m_particleSystem.Stop();
	}

	void Update()
	{
		Vector3 pos = m_cam.WorldToViewportPoint( m_particleSystem.transform.position );

		// z > 0 requires the point to be in front of the camera. Playback starts only from stopped
		// and stops only while playing, so a frame does nothing when the state already matches.
		if( pos.z > 0.0f && pos.x >= m_greaterThanDistance && pos.x <= m_lessThanDisntance && pos.y >= m_greaterThanDistance && pos.y <= m_lessThanDisntance )
		{
			if (m_particleSystem.isStopped)
			{
				m_particleSystem.Play();
			}
		}
		else
		{
			if (m_particleSystem.isPlaying)
			{
				m_particleSystem.Stop();
			}
		}
	}
}

public class ParticleSystemDestroyer : MonoBehaviour
{
    ParticleSystem cParticleSystem;
    public bool m_bDestroyParent = false;
    public bool m_bIncludeChildren = true;

    /// <summary>
    /// Shared by all instances so that DestroyParticles can clear every live effect at once.
    /// </summary>
    static List<ParticleSystemDestroyer> m_lstParticleDestroyers = new List<ParticleSystemDestroyer>();

    void Awake()
    {
        cParticleSystem = GetComponent<ParticleSystem>();
        if (!m_lstParticleDestroyers.Contains(this))
        {
            m_lstParticleDestroyers.Add(this);
        }
    }

    void OnDestroy()
    {
        m_lstParticleDestroyers.Remove(this);

        // When m_bDestroyParent is set, the parent is destroyed too, whether this object died by
        // finishing or through DestroyParticles.
        if (m_bDestroyParent && transform.parent != null)
        {
            Destroy(transform.parent.gameObject);
        }
    }

    void Update()
    {
        // Destroys its own object once no particles remain, counting child systems when
        // m_bIncludeChildren is set.
        if (cParticleSystem.IsAlive(m_bIncludeChildren) == false)
        {
            m_lstParticleDestroyers.Remove(this);
            Destroy(gameObject);
        }
    }

    public static void DestroyParticles()
    {
        // do in reverse order just in case a particle system checks when it's destroyed to possibly create another particle destroyer
        for (int i = m_lstParticleDestroyers.Count - 1; i >= 0; --i)
        {
            ParticleSystemDestroyer cParticleDestroyer = m_lstParticleDestroyers[i];
            cParticleDestroyer.particleSystem.Clear(true);
            m_lstParticleDestroyers.RemoveAt(i);
            Destroy(cParticleDestroyer.gameObject);
        }
    }
}
