/*
 * A MonoBehaviour base that records a projectile kind and a pickup count, set together by Init,
 * plus a picked-up flag that other code reads and sets. Its Unity message handlers are empty
 * virtual methods for subclasses to override.
 */
using System;
using UnityEngine;

[Serializable]
public class Projectile : MonoBehaviour {

	public enum Type
	{
		Grenade,
		Rock,
		Meat
	};

	protected Type m_eType;
	
	/// <summary>
	/// Unity serializes this field even though it is private, so its value can come from the
	/// inspector; m_eType has no such attribute and is set here only by Init.
	/// </summary>
	[SerializeField] private int m_nPickupCount;
	private bool m_bPickedUp = false;
	
	public Type GetType{get{return m_eType;}}
	public int PickupCount{get{return m_nPickupCount;}}
	public bool PickedUp{get{return m_bPickedUp;} set{m_bPickedUp = value;}}
	
	
	public void Init( Type eType, int nPickupCount )
	{
		m_eType = eType;
		m_nPickupCount = nPickupCount;
	}
	
	public virtual void Awake()
	{
	}
	
	public virtual void Start()
	{
		
	}
	
	public virtual void Update()
	{
		
	}
	
	public virtual void FixedUpdate()
	{
		
	}
	
	public virtual void OnAnimatorIK( int nLayer )
	{
	}
	
	public virtual void OnCollisionEnter( Collision cCollision)
	{
	}
	
	public virtual void OnCollisionStay(Collision cCollision)
	{
	}
	
	public virtual void OnCollisionExit(Collision cCollision)
	{
	}
	
	public virtual void OnTriggerEnter(Collider cCollider)
	{
	}

	public virtual void OnTriggerExit(Collider cCollider)
	{
	}
	
	public virtual void OnEnable()
	{
	}
}
