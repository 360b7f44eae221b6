using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The blast zones an explosion asks ScriptedObject for: a turned, scaled box (OOBB) and a Sphere.
public class Rules_ZoneTests
{
	public Rules_ZoneTests()
	{
		FrameLoop.Reset();
	}

	static CheckPoint At(float x, float y, float z)
	{
		GameObject go = new GameObject("cp");
		go.transform.position = new Vector3(x, y, z);
		return go.AddComponent<CheckPoint>();
	}

	[Fact]
	public void ABlastZoneFindsTheObjectsInsideItsTurnedBoxOrItsSphere()
	{
		List<System.Type> lstTypes = new List<System.Type> { typeof(CheckPoint) };
		// A 4 x 2 x 2 box turned 90 degrees about z: 2 wide in x, 4 high in y.
		GameObject box = new GameObject("box");
		box.transform.position = new Vector3(10f, 0f, 0f);
		box.transform.localScale = new Vector3(4f, 2f, 2f);
		box.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		OOBB cBox = box.AddComponent<OOBB>();
		CheckPoint cHigh = At(10f, 1.8f, 0f);
		At(11.8f, 0f, 0f);
		new GameObject("rf").AddComponent<RFCheckPoint>().transform.position = new Vector3(10f, 0f, 0f);
		Assert.Equal(new List<ScriptedObject> { cHigh }, ScriptedObject.FindScriptedObjectsOfTypesInOOBB(lstTypes, cBox));

		// A sphere's radius is its largest half axis: 2 here.
		GameObject ball = new GameObject("ball");
		ball.transform.position = new Vector3(-10f, 0f, 0f);
		ball.transform.localScale = new Vector3(2f, 4f, 2f);
		Sphere cSphere = ball.AddComponent<Sphere>();
		CheckPoint cNear = At(-10f, 0f, 1.9f);
		At(-10f, 0f, 2.1f);
		Assert.Equal(new List<ScriptedObject> { cNear }, ScriptedObject.FindScriptedObjectsOfTypesInSphere(lstTypes, cSphere));
	}
}
