using UnityEngine;
using Xunit;

// Damage messages lower Abe's health and kill him at zero by the death of their type; App goes through
// Dead and puts him back at the last checkpoint; a death plane and a kill trigger kill what enters them.
public class DeathTests
{
	public DeathTests()
	{
		FrameLoop.Reset();
		TestLevel.NewDataPath();
	}

	static void Hit(Abe abe, TakeDamageMessage.Types eType, int nDamage)
	{
		Messenger.SendMessage(new TakeDamageMessage(eType, nDamage, 0f, App.getInstance().transform), abe.transform);
	}

	[Fact]
	public void DamageKillsAtZeroAndAbeRespawnsAtTheCheckpoint()
	{
		Abe abe = TestLevel.StartNewGame();
		App.getInstance().CheckPoint();
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadCheckpoint(), 60));
		Vector3 vecCheckpoint = abe.transform.position;
		Assert.True(TestLevel.PlaceAbeUntil(vecCheckpoint.x + 3f, () => true, 5));

		// A hit that deals nothing only plays its reaction.
		Hit(abe, TakeDamageMessage.Types.Fall, 0);
		Assert.Equal(100, abe.m_nHealth);
		Hit(abe, TakeDamageMessage.Types.Bees, 30);
		Assert.Equal(70, abe.m_nHealth);
		Assert.False(abe.Dead);
		Hit(abe, TakeDamageMessage.Types.Grinder, 80);
		Assert.True(abe.Dead);
		Assert.Equal(Character.States.DeathGrinder, abe.State);

		bool bDead = false;
		Assert.True(Scenes.RunUntil(() =>
		{
			bDead |= Scenes.AppState == App.eState.Dead;
			return bDead && Scenes.AppState == App.eState.Playing;
		}, 300));
		Assert.Equal(100, abe.m_nHealth);
		Assert.Equal(vecCheckpoint.x, abe.transform.position.x, 1);
		Assert.True(abe.gameObject.activeSelf);
	}

	[Fact]
	public void ADeathPlaneKillsAbeAndAKillTriggerTakesOutWhatEntersIt()
	{
		Abe abe = TestLevel.StartNewGame(() =>
		{
			// A pit from x 1 to 2 in the floor, with the death plane below it.
			BoxCollider floor = GameObject.Find("Floor").GetComponent<BoxCollider>();
			floor.center = new Vector3(-14.5f, -0.5f, 0f);
			floor.size = new Vector3(31f, 1f, 4f);
			GameObject far = new GameObject("Far Floor");
			far.layer = PhysicsMasks.FloorLayer;
			BoxCollider farBox = far.AddComponent<BoxCollider>();
			farBox.center = new Vector3(16f, -0.5f, 0f);
			farBox.size = new Vector3(28f, 1f, 4f);
			GameObject pit = new GameObject("Pit");
			BoxCollider fall = pit.AddComponent<BoxCollider>();
			fall.isTrigger = true;
			fall.size = new Vector3(1f, 4f, 4f);
			pit.transform.position = new Vector3(1.5f, -3f, 0f);
			pit.AddComponent<DeathPlane>();
			GameObject crusher = new GameObject("Crusher");
			BoxCollider box = crusher.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 1f, 1f);
			crusher.transform.position = new Vector3(-5f, 0.5f, 3f);
			crusher.AddComponent<KillTrigger>();
			foreach (string strName in new string[] { "Crate", "Barrel" })
			{
				GameObject prop = new GameObject(strName);
				prop.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
				prop.transform.position = new Vector3(-5f, 2f, 3f);
			}
		});
		Assert.True(TestLevel.PlaceAbeUntil(1.5f, () => abe.Dead, 60));
		Assert.True(abe.m_nHealth <= 0);

		GameObject.Find("Crate").transform.position = new Vector3(-5f, 0.5f, 3f);
		FrameLoop.Step();
		Assert.Null(GameObject.Find("Crate"));
		// A disabled kill trigger lets the next one through.
		GameObject.Find("Crusher").GetComponent<KillTrigger>().Enabled = false;
		GameObject.Find("Barrel").transform.position = new Vector3(-5f, 0.5f, 3f);
		FrameLoop.Step();
		Assert.NotNull(GameObject.Find("Barrel"));
	}
}
