/*
 * Equality comparer for SMStates: two states match when equal, and each hashes to its integer
 * value; Instance is one shared copy.
 */
using UnityEngine;
using System.Collections.Generic;

internal class MyStateMachineComparer : IEqualityComparer<JAWStateMachine.SMStates>
{
	public static readonly MyStateMachineComparer Instance = new MyStateMachineComparer();
	
	public bool Equals(JAWStateMachine.SMStates x, JAWStateMachine.SMStates y)
	{
		return (x == y);
	}

	public int GetHashCode(JAWStateMachine.SMStates obj)
	{
		return (int)obj;
	}
}
