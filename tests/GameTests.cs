/*
 * Drives the game end to end: each test loads a scene with Host.Load and feeds input lines through
 * Host.Play. Each line is a number followed by held keys and axis values, such as "1 E MouseX=90".
 * The test then checks the state left in Engine.objects, Player.Instance, animator values,
 * PlayerPrefs and captured console output. Start reloads the scene, so a test can begin a level
 * again midway. The assembly attribute runs tests one at a time because they share static input,
 * cursor, console and object state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the game does, through the scenes of the example, played as its input lines.
public class GameTests {
	static Player Start(string scene, params string[] lines) {
		Host.Load(scene);
		Play(lines);
		return Player.Instance;
	}

	static void Play(params string[] lines) {
		foreach (string line in lines) Host.Play(line);
	}

	static GameObject Find(string name) => GameObject.Find(name);

	static int Count(string name) => Engine.objects.Count(o => o.name == name);

	/// <summary>
	/// The audio stub prints each clip it plays, so pointing Console.Out at a fresh StringWriter
	/// captures lines like "sound EnemyFire at (0.00, 1.00, 14.00)"; the redirect is not undone
	/// afterwards.
	/// </summary>
	static StringWriter Sounds() {
		StringWriter output = new StringWriter();
		System.Console.SetOut(output);
		return output;
	}

	[Fact]
	public void MenuFreesTheCursorAndPlayLoadsTheHub() {
		Start("MainMenu");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Play("1 click");
		Assert.Equal("LevelHub", Application.loadedLevelName);
	}

	[Fact]
	public void MouseTurnsThePlayerAndTipsTheCameraAndELocksTheCursor() {
		Player p = Start("LevelHub");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Cursor.lockState = CursorLockMode.None;
		Play("1 E MouseX=90 MouseY=10");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		// MouseX=90 turns the player a quarter turn to face +x, and MouseY=10 tips the camera up
		// to a forward y of sin 10°, about 0.174.
		Assert.Equal(1, p.transform.forward.x, 3);
		Assert.Equal(0.174, Camera.main.transform.forward.y, 3);
		// the camera tips no further than straight up
		Play("1 MouseY=200");
		Assert.Equal(1, Camera.main.transform.forward.y, 3);
	}

	[Fact]
	public void KeysWalkAndSpaceJumpsOnlyFromTheGround() {
		Player p = Start("LevelHub", "40 D");
		Rigidbody body = p.GetComponent<Rigidbody>();
		// After "40 D" the speed lies between 7 and 8.7, the art faces +x, the dust particles play
		// and the animator is not decelerating.
		Assert.InRange(body.velocity.magnitude, 7, 8.7);
		Assert.True(p.ourArt.transform.forward.x > 0.9);
		Assert.True(p.gameObject.GetComponentsInChildren<ParticleSystem>()[0].isPlaying);
		Assert.Equal(false, p.ourAnimator.values["Decelerating"]);
		Play("1 Space");
		Assert.Equal(6, body.velocity.y, 3);
		Assert.Equal(true, p.ourAnimator.values["Jump"]);
		Assert.Equal(true, p.ourAnimator.values["Airborne"]);
		// A second Space 20 later, while still airborne, gives no new jump, so the upward speed
		// has fallen below the 6 of the first.
		Play("20", "1 Space");
		Assert.True(body.velocity.y < 5);
		// Once landed the player rests at y 1 and, with no key held, the animator shows
		// decelerating.
		Play("60");
		Assert.Equal(false, p.ourAnimator.values["Airborne"]);
		Assert.Equal(true, p.ourAnimator.values["Decelerating"]);
		Assert.Equal(1, p.transform.position.y, 2);
	}

	[Fact]
	public void ClickThrowsACactusAlongTheCameraThatPuffsDirtWhereItLands() {
		Player p = Start("LevelHub", "1 Mouse0");
		GameObject cactus = Find("CactusWeapon(Clone)");
		Assert.Equal(true, p.ourAnimator.values["Shoot"]);
		Play("10");
		// Ten later the cactus still points along its own velocity, within 1e-3.
		Assert.True((cactus.transform.forward - cactus.GetComponent<Rigidbody>().velocity.normalized).magnitude < 1e-3f);
		// By 30 more it has landed and gone, leaving two dirt puffs, and after 60 more only one of
		// them is left.
		Play("30");
		Assert.True(cactus == null);
		Assert.Equal(2, Count("DirtPuff(Clone)"));
		Play("60");
		Assert.Equal(1, Count("DirtPuff(Clone)"));
	}

	[Fact]
	public void AHitKnocksBackAndStunsAndRRestarts() {
		// By 290 an enemy shot has hit: health drops from 10 to 9, the player sits on layer 11 and
		// is stunned, and the knockback has moved it to negative z.
		Player p = Start("Level1", "290");
		Assert.Equal(9, p.health);
		Assert.Equal(11, p.gameObject.layer);
		Assert.Equal(true, p.ourAnimator.values["Stunned"]);
		float z = p.transform.position.z;
		Assert.True(z < 0);
		// While stunned, holding W does not stop the push, so z keeps falling; 90 later the layer
		// is back to 9.
		Play("30 W");
		Assert.True(p.transform.position.z < z);
		Play("90");
		Assert.Equal(9, p.gameObject.layer);
		// R reloads the level, giving a new Player.Instance at full health.
		Play("1 R", "1");
		Assert.NotSame(p, Player.Instance);
		Assert.Equal(10, Player.Instance.health);
		// away from the middle too, the hit pushes straight back and the art faces it
		p = Start("Level1", "30 D", "120");
		Vector3 from = p.transform.position;
		// A bullet placed 2 ahead and sent toward the player at speed 10 must leave x unchanged
		// and turn the art toward +z, the side it came from.
		GameObject shot = (GameObject)Object.Instantiate(Resources.Load("_Art/EnemyBullet"), from + Vector3.forward * 2, Quaternion.identity);
		shot.GetComponent<Rigidbody>().velocity = Vector3.forward * -10;
		Play("30");
		Assert.Equal(from.x, p.transform.position.x, 2);
		Assert.True(p.ourArt.transform.forward.z > 0.99);
	}

	[Fact]
	public void TheEnemyChasesThePlayerAndFiresEachSecond() {
		Start("Level1", "125");
		// After 125 the enemy's distance from the origin is 40.31 - 2.1, about 38.2, and it has
		// fired twice.
		Assert.Equal(40.31 - 2.1, Find("Enemy").transform.position.magnitude, 1);
		Assert.Equal(2, Count("EnemyBullet(Clone)"));
	}

	[Fact]
	public void FourCactiKillTheTurret() {
		StringWriter sounds = Sounds();
		Start("Level1", "1 MouseY=8");
		GameObject turret = Find("Turret");
		Assert.Equal(-1, turret.transform.forward.z, 3);
		for (int i = 0; i < 3; i++) Play("1 Mouse0", "40");
		// After three cactus hits the glow is 125 / 60 / 4 × 1.5, about 0.78; the fourth hit
		// removes TurretBase and plays TurretDeath.
		Assert.Equal(125 / 60f / 4 * 1.5, turret.GetComponent<AITurret>().weaponGlow.intensity, 2);
		Assert.NotNull(Find("TurretBase"));
		Play("1 Mouse0", "40");
		Assert.Null(Find("TurretBase"));
		Assert.Contains("sound TurretDeath", sounds.ToString());
	}

	[Fact]
	public void EnemyBulletsSoundHurtByOneAndAreGoneOnAHitOrAfterThreeSeconds() {
		StringWriter sounds = Sounds();
		Player p = Start("Level1", "70");
		GameObject first = Find("EnemyBullet(Clone)");
		// The first shot, present after 70, is gone 175 later.
		Play("175");
		Assert.True(first == null);
		// Of the shots then in flight, only one is within 1 of x 0; 45 later it is gone and health
		// is 9.
		GameObject shot = Engine.objects.Single(o => o.name == "EnemyBullet(Clone)" && Mathf.Abs(o.transform.position.x) < 1);
		Play("45");
		Assert.True(shot == null);
		Assert.Equal(9, p.health);
		Assert.Contains("sound EnemyFire at (0.00, 1.00, 14.00)", sounds.ToString());
	}

	[Fact]
	public void TheDeathZoneKillsAndReloads() {
		Player p = Start("Level1");
		// Walking back with S for 60 reaches the death zone; the player dies and the reloaded
		// level has a new player at health 10.
		Play("60 S");
		Assert.True(p.isDead);
		Assert.Equal(10, Player.Instance.health);
	}

	[Fact]
	public void WalkingIntoTheSupplyAddsItsBlocks() {
		// Walking W for 40 picks up the Supply, which disappears and sets the counter to 3.
		Start("Level1", "40 W");
		Assert.Null(Find("Supply"));
		Assert.Equal("Blocks left: 3", Find("BlocksText").GetComponent<Text>().text);
	}

	[Fact]
	public void BuildPlaceDeleteMoveAndRelease() {
		Player p = Start("Level1", "40 W", "60", "1 Tab");
		PlayerConstruction builder = p.GetComponent<PlayerConstruction>();
		ConstructionObject build = builder.objectToBuild;
		// Build mode places the shape 2 ahead of the player.
		Vector3 start = p.transform.position + p.transform.forward * 2;
		Assert.True(build.transform.position == start);
		// Clicking in build mode places a block instead of throwing a cactus: of the 3 blocks, one
		// is in the starting shape and one in the block at (0, 0, -1), leaving 1.
		Play("1", "1 Mouse0", "1");
		Assert.Null(Find("CactusWeapon(Clone)"));
		Assert.Equal(1, builder.numberOfBlocksAvailable);
		Assert.Equal("Blocks left: 1", Find("BlocksText").GetComponent<Text>().text);
		Assert.Contains(new Vector3(0, 0, -1), build.currentComponentLocations);
		// Delete takes that block back, raising the count to 2.
		Play("1 Delete");
		Assert.Equal(2, builder.numberOfBlocksAvailable);
		Assert.DoesNotContain(new Vector3(0, 0, -1), build.currentComponentLocations);
		// Alpha2 selects the half block.
		Play("1 Alpha2", "1");
		Assert.NotNull(Find("HalfBlock(Clone)"));
		// Scroll 0.2 alone, with LeftShift and with LeftControl each move the shape one unit along
		// a different axis, giving (1, 1, 1) in total.
		Play("1 Scroll=0.2", "1 Scroll=0.2 LeftShift", "1 Scroll=0.2 LeftControl");
		Assert.True(build.transform.position == start + new Vector3(1, 1, 1));
		// Mouse1 ends build mode and gives the cube the completed material; the released build
		// then falls to y 0.5.
		Play("1 Mouse1");
		Assert.False(p.isInConstructionMode);
		Assert.Equal("CompletedConstruction(Clone)", Find("Cube").GetComponent<Renderer>().material.name);
		Play("60");
		Assert.Equal(0.5, build.transform.position.y, 2);
	}

	[Fact]
	public void ThePortalsUnlockAndResetTheLevels() {
		// Walking A into the Level1 portal returns to the hub and stores "Unlocked!" under Level1;
		// the hub then shows one active portal under ResetPortal, against two while locked.
		Start("Level1", "60 A");
		Assert.Equal("LevelHub", Application.loadedLevelName);
		Assert.Equal("Unlocked!", PlayerPrefs.GetString("Level1", ""));
		Play("30");
		Assert.Equal(1, Find("ResetPortal").GetComponent<DoorPortal>().portals.Count(s => s.activeSelf));
		// Walking D into the reset portal loads MainMenu and clears the stored key.
		Play("80 D");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("", PlayerPrefs.GetString("Level1", ""));
	}

	[Fact]
	public void TheShowcaseItemTurns25DegreesASecond() {
		Start("LevelHub", "59");
		// After 59 the item has turned 25°, so |forward.x| is sin 25°, about 0.423; the sign is
		// left open.
		Assert.Equal(0.423, Mathf.Abs(Find("Item").transform.forward.x), 3);
	}

	[Fact]
	public void BuildingNeedsBlocksAndAFreeSpotAndEndsWithTheLastBlock() {
		// With no blocks, Tab does not start building; after the supply, Tab followed at once by
		// Delete of the only block ends build mode with all 3 blocks back.
		Player p = Start("Level1", "1 Tab");
		Assert.False(p.isInConstructionMode);
		Play("40 W", "60", "1 Tab", "1", "1 Delete");
		Assert.False(p.isInConstructionMode);
		Assert.Equal(3, p.GetComponent<PlayerConstruction>().numberOfBlocksAvailable);
		Play("1 Tab", "1", "1 Mouse0", "1", "1 Scroll=-0.2 LeftShift", "1");
		// the camera is now inside the placed block, and the spot in front of the first one is taken: the shape stays put
		GameObject shape = Engine.objects.Single(o => o.name == "Cube(Clone)" && !o.GetComponent<Collider>().enabled);
		Assert.True(shape.transform.localPosition == new Vector3(0, 0, -2));
		// with no blocks left, Delete still takes one back
		Play("1 Mouse0", "1 Delete");
		Assert.Equal(1, p.GetComponent<PlayerConstruction>().numberOfBlocksAvailable);
	}

	[Fact]
	public void ALockedPortalIgnoresThePlayer() {
		// In a fresh hub, walking D for 80 carries the player past x 5 while the scene stays
		// loaded: the locked portal does nothing.
		Player p = Start("LevelHub", "80 D");
		Assert.True(p.transform.position.x > 5);
		Assert.Equal("LevelHub", Application.loadedLevelName);
		Assert.Equal(2, Find("ResetPortal").GetComponent<DoorPortal>().portals.Count(s => s.activeSelf));
	}

	[Fact]
	public void TheStunnedPlayerIsNotHitAgain() {
		Player p = Start("Level1");
		// Two bullets a unit apart reach the player one after the other; only the first costs
		// health.
		for (int i = 0; i < 2; i++) {
			GameObject bullet = (GameObject)Object.Instantiate(Resources.Load("_Art/EnemyBullet"), new Vector3(0, 1, 3 + i), Quaternion.identity);
			bullet.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -10);
		}
		Play("40");
		Assert.Equal(9, p.health);
	}

	[Fact]
	public void AReleasedBuildFallingOnTheTurretKillsIt() {
		// Scrolling moves the shape before Mouse1 releases it, and the falling build destroys
		// TurretBase.
		Start("Level1", "40 W", "60", "1 Tab", "1 Scroll=1.3 LeftShift", "1 Scroll=0.4", "1 Mouse1", "60");
		Assert.Null(Find("TurretBase"));
	}
}
