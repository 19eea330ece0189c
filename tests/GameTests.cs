/*
 * Plays the game through the engine in the stubs folder, one scene per test. The constructor
 * clears any pointer an earlier test left held, sends console output into a buffer and starts the
 * game on an empty temporary prefs file. Helpers turn seconds into frames, press and release the
 * pointer and keys, and find objects by name. Assertions count output lines by prefix, which
 * covers logged messages and every sound, since each sound is written as a line. Static game state
 * such as GameController, PlayerController, Input and Time is shared between tests, so the
 * assembly attribute turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene "Game" from a fresh PlayerPrefs file, as a player would.
public class GameTests : IDisposable
{
    /// <summary>
    /// GetTempFileName leaves an empty file, so PlayerPrefs reads no lines and every test begins
    /// with no saved coins or upgrades.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();
    readonly StringWriter output = new();

    public GameTests()
    {
        // Input is static, so a pointer still held from an earlier test would carry over;
        // releasing it and running one frame uses up that release before the new game starts.
        Input.Release();
        Engine.Frame();
        Console.SetOut(output);
        Game.Start(prefs);
    }

    public void Dispose() => File.Delete(prefs);

    /// <summary>
    /// The saved values are written before Game.Start, so the new scene loads them as if an earlier
    /// session had saved them.
    /// </summary>
    void Restart(string savedPrefs)
    {
        File.WriteAllText(prefs, savedPrefs);
        Game.Start(prefs);
    }

    string Saved => File.ReadAllText(prefs);
    /// <summary>
    /// Console.WriteLine may end lines with "\r\n"; the leftover "\r" does not matter because only
    /// the start of each line is compared.
    /// </summary>
    int Count(string linesStart) => output.ToString().Split('\n').Count(line => line.StartsWith(linesStart));

    static void Wait(float seconds)
    {
        // Time is counted in frames at 60 a second: Wait(0.5f) runs 30 frames and Wait(2) runs
        // 120.
        for (int frame = 0; frame < seconds * 60; frame++)
            Engine.Frame();
    }

    /// <summary>
    /// Input.Press raycasts only when the button was not already held, so a later Hold without a
    /// Release keeps the object picked by the first press.
    /// </summary>
    static void Hold(float x, float y, float seconds)
    {
        Input.Press(x, y);
        Wait(seconds);
    }

    /// <summary>
    /// Release only marks the button as let go for the next frame, so the second Frame is the one
    /// in which GetMouseButtonUp is true.
    /// </summary>
    static void Tap(float x, float y)
    {
        Input.Press(x, y);
        Engine.Frame();
        Input.Release();
        Engine.Frame();
    }

    /// <summary>
    /// keysUp is a set, so two releases of one key before a frame would count once; running a frame
    /// after each release makes every press count.
    /// </summary>
    static void Key(KeyCode key, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Input.ReleaseKey(key);
            Engine.Frame();
        }
    }

    static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);
    static string Text(string name) => Find(name).GetComponent<TextMesh>().text;
    static string Health(EnemyController enemy) => enemy.lifeCounterGo.GetComponent<TextMesh>().text;
    static List<EnemyController> Enemies => Engine.Objects.Select(o => o.GetComponent<EnemyController>()).Where(e => e is not null).ToList();
    static List<GameObject> Shots(string name) => Engine.Objects.Where(o => o.name == name).ToList();
    static void NoEnemies() => Find("EnemySpawner").SetActive(false);
    static void Invulnerable() => Find("Player").GetComponent<BoxCollider>().enabled = false;

    /// <summary>
    /// This allows up to 60 half-second waits, 30 seconds of play, and stops early once the run is
    /// over.
    /// </summary>
    static void PlayUntilGameOver()
    {
        for (int i = 0; i < 60 && !GameController.gameIsOver; i++)
            Wait(0.5f);
        Assert.True(GameController.gameIsOver);
    }

    [Fact]
    public void TappingTheBackgroundOrSpaceStartsARunAndHidesTheTitleAndShop()
    {
        Assert.Equal("Tap to start", Text("StartGameLabel"));
        Tap(300, 800);
        Assert.True(GameController.gameIsStarted);
        // Starting the run is expected to remove the title, the shop button and its coin label.
        Assert.All(new[] { "StartGameLabel", "GameLogo", "ReloadButton", "AvailableCoins", "PlayerBulletCircleUpgradeButton" }, name => Assert.Null(Find(name)));
        Game.Start(prefs);
        Assert.False(GameController.gameIsStarted);
        Key(KeyCode.Space);
        Assert.True(GameController.gameIsStarted);
    }

    [Fact]
    public void TheHeldPointerPullsThePlayerWithinTheScreen()
    {
        NoEnemies();
        Key(KeyCode.Space);
        Hold(450, 100, 0.1f);
        Assert.Equal(1.5f, Find("Player").transform.position.x, 2);
        Hold(-200, 100, 0.1f);
        Assert.Equal(-3f, Find("Player").transform.position.x, 2);
    }

    [Fact]
    public void HoldingFiresPlayerBulletsUpwardAtTheUpgradedRate()
    {
        NoEnemies();
        Key(KeyCode.Space);
        Hold(300, 100, 1);
        // One second of holding at bullet level 0 is expected to fire 4 times; after five U
        // presses, the same second fires 9 times.
        Assert.Equal(4, Count("sound: Shoot"));
        var shots = Shots("Bullet-Player");
        Assert.Equal("PlayerBullet", shots[0].transform.GetChild(0).GetComponent<Renderer>().material.name);
        // The first bullet, fired earlier, should be higher, so bullets rise; all of them should
        // be gone 1.5 s after the release.
        Assert.True(shots[0].transform.position.y > shots[1].transform.position.y);
        Input.Release();
        Wait(1.5f);
        Assert.Empty(Shots("Bullet-Player"));
        Key(KeyCode.U, 5);
        Hold(300, 100, 1);
        Assert.Equal(4 + 9, Count("sound: Shoot"));
    }

    [Fact]
    public void EnemiesComeEveryFourSecondsBornWithHealthFromUpgrades()
    {
        Key(KeyCode.U);
        Key(KeyCode.Space);
        Invulnerable();
        // One U press raises new enemies' health from 4 to 5. Another enemy is expected between
        // 3.9 s and 4.1 s.
        Wait(3.9f);
        Assert.Equal("5", Health(Enemies.Single()));
        Wait(0.2f);
        Assert.Equal(2, Enemies.Count);
    }

    [Fact]
    public void EnemiesShowHealthSpinBounceTakeBulletsAndExplode()
    {
        Key(KeyCode.Space);
        Invulnerable();
        Engine.Frame();
        var enemy = Enemies.Single();
        Assert.Equal("4", Health(enemy));
        var facing = (enemy.bodyGo.transform.rotation * Vector3.up).x;
        bool bounced = false;
        // Over 300 frames, five seconds, the enemy must stay between x −3 and 3, stay above y −5,
        // and be seen moving up again below y −4.
        for (int frame = 0; frame < 300; frame++)
        {
            Engine.Frame();
            var at = enemy.transform.position;
            Assert.InRange(at.x, -3f, 3f);
            Assert.True(at.y > -5);
            bounced |= at.y < -4 && enemy.GetComponent<Rigidbody>().velocity.y > 0;
        }
        Assert.True(bounced);
        Assert.NotEqual(facing, (enemy.bodyGo.transform.rotation * Vector3.up).x);

        // A player bullet placed on the enemy should take one point, 4 to 3; the following
        // loseHealth(3) brings it to 0, which should remove it and drop a coin.
        Object.Instantiate(Find("Player").GetComponent<PlayerController>().bullet[0], enemy.transform.position, Quaternion.identity);
        Engine.Frame();
        Assert.Equal("3", Health(enemy));
        int enemies = Enemies.Count;
        enemy.loseHealth(3);
        Engine.Frame();
        Assert.DoesNotContain(enemy, Enemies);
        Assert.Equal(enemies - 1, Enemies.Count);
        Assert.NotNull(Find("Coin"));
        // The explosion sound and Explosion object are expected after 1.3 s, with the Flash gone;
        // 0.8 s later the Explosion is gone too.
        Wait(1.3f);
        Assert.Equal(1, Count("sound: Explosion"));
        Assert.Null(Find("Flash"));
        Assert.NotNull(Find("Explosion"));
        Wait(0.8f);
        Assert.Null(Find("Explosion"));
    }

    [Fact]
    public void TouchingACoinAddsItWithASoundAndSavesAndShowsIt()
    {
        Key(KeyCode.Space);
        Engine.Frame();
        Enemies.Single().loseHealth(100);
        Wait(2);
        if (Find("Coin") is GameObject coin)
            Hold((coin.transform.position.x + 3) * 100, 100, 0.2f);
        Assert.Null(Find("Coin"));
        Assert.Equal(1, PlayerController.totalCoins);
        Assert.Equal(1, Count("sound: Coin"));
        Assert.Contains("TotalCoins=1", Saved);
        Assert.Equal("1", Text("PlayerCoins"));
    }

    [Fact]
    public void AnEnemyTouchingThePlayerEndsTheRun()
    {
        // P upgrades the pet and R restarts the scene, which creates the Pet from the kept
        // upgrade.
        Key(KeyCode.P);
        Key(KeyCode.R);
        Key(KeyCode.Space);
        Assert.NotNull(Find("Pet"));
        PlayUntilGameOver();
        Assert.Equal(1, Count("Game Over"));
        Assert.Equal(1, Count("sound: Death"));
        Assert.NotNull(Find("Explosion"));
        Assert.False(Find("Player").GetComponent<Renderer>().enabled);
        Assert.Null(Find("Pet"));
        Assert.Equal(0.3f, Time.timeScale);
        Assert.NotNull(Find("ReloadButton"));
        // After game over, ten more seconds of holding must add no spawns and no shots.
        int spawns = Count("Spawn counter"), shots = Count("sound: Shoot");
        Hold(300, 800, 10);
        Assert.Equal(spawns, Count("Spawn counter"));
        Assert.Equal(shots, Count("sound: Shoot"));
    }

    [Fact]
    public void ReloadStartsTheSceneAgainKeepingCoinsAndUpgrades()
    {
        Restart("TotalCoins=7\n");
        // U is a free debug upgrade here: the 7 saved coins are still shown after the reload, with
        // bullet level 1.
        Key(KeyCode.U);
        Key(KeyCode.Space);
        Key(KeyCode.R);
        Assert.False(GameController.gameIsStarted);
        Key(KeyCode.Space);
        PlayUntilGameOver();
        // This tap at (300, 500) is expected to hit the ReloadButton, which brings timeScale back
        // from 0.3 to 1.
        Tap(300, 500);
        Engine.Frame();
        Assert.False(GameController.gameIsOver);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Tap to start", Text("StartGameLabel"));
        Assert.Equal("7", Text("PlayerCoins"));
        Assert.Equal("Player Bullet Level: 1", Text("DebugPlayerBulletLevel"));
    }

    [Fact]
    public void AnUpgradedPetFollowsThePlayerAndFiresItsOwnBullets()
    {
        Assert.Null(Find("Pet"));
        Key(KeyCode.P);
        Key(KeyCode.R);
        NoEnemies();
        Key(KeyCode.Space);
        var shots = new HashSet<GameObject>();
        // 150 px holds the player at world x −1.5, so the pet is expected to settle near −0.5, one
        // unit to its right.
        Input.Press(150, 100);
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.Frame();
            shots.UnionWith(Shots("Bullet-Pet"));
        }
        // One second of holding at pet level 1 is expected to fire 3 pet bullets.
        Assert.Equal(3, shots.Count);
        Assert.Equal("PetBullet", shots.First().transform.GetChild(0).GetComponent<Renderer>().material.name);
        Wait(1);
        Assert.Equal(-0.5f, Find("Pet").transform.position.x, 1);

        Restart("PlayerPetType=3\n");
        NoEnemies();
        Key(KeyCode.Space);
        Hold(300, 100, 1);
        // A bullet's up direction with |x| above 0.1 is tilted by more than about 5.7 degrees, so
        // pet type 3 fires at least one angled shot.
        Assert.Contains(Shots("Bullet-Pet"), shot => Math.Abs((shot.transform.rotation * Vector3.up).x) > 0.1f);
    }

    [Fact]
    public void TheShopSellsUpgradesForCoinsOneTapASecond()
    {
        Restart("TotalCoins=100\n");
        Assert.Equal("Your coins: 100", Text("AvailableCoins"));
        // The bullet upgrade at type 0, level 0 costs 5 (100 to 95). The pet tap right after it is
        // refused within a second and makes no Tap sound; a second later the pet costs 30 (95 to
        // 65).
        Tap(150, 600);
        Assert.Equal(95, PlayerController.totalCoins);
        Assert.Equal(1, PlayerController.playerBulletLevel);
        Assert.Contains("TotalCoins=95", Saved);
        Assert.Contains("PlayerBulletLevel=1", Saved);
        Assert.Equal(1, Count("sound: Tap"));
        Assert.Equal("Level1", Find("PlayerBulletCircleUpgradeButton").GetComponent<Renderer>().material.name);
        Tap(450, 600);
        Assert.Equal(95, PlayerController.totalCoins);
        Wait(1);
        Assert.Null(Find("Pet"));
        Tap(450, 600);
        Assert.Equal(65, PlayerController.totalCoins);
        Assert.NotNull(Find("Pet"));
        Assert.Equal(2, Count("sound: Tap"));
    }

    [Fact]
    public void UpgradesRollOverToTheNextTypeAndStopAtTheTopAndAreKept()
    {
        // Levels run from 0 to 5 and a sixth press moves to the next type at level 0, so (0, 0)
        // goes to (1, 0).
        Key(KeyCode.U, 6);
        Assert.Equal((1, 0), (PlayerController.playerBulletType, PlayerController.playerBulletLevel));
        Key(KeyCode.U, 18);
        // The 24 presses in all would reach type 4, level 0, but (3, 5) is reached after 23, so
        // only the 24th press prints the maximum message, once for each kind.
        Key(KeyCode.P, 24);
        Assert.Equal(1, Count("Maximum bullet upgrade in use. No more upgrade is possible."));
        Assert.Equal(1, Count("Maximum pet upgrade in use. No more upgrade is possible."));
        Game.Start(prefs);
        Assert.Equal((3, 5, 3, 5), (PlayerController.playerBulletType, PlayerController.playerBulletLevel, PlayerController.playerPetType, PlayerController.playerPetLevel));
    }

    [Fact]
    public void DebugKeysUpgradeAndResetAndTheLabelsShowIt()
    {
        Key(KeyCode.U);
        Key(KeyCode.P);
        Assert.Equal("Player Bullet Level: 1", Text("DebugPlayerBulletLevel"));
        Assert.Equal("Pet Bullet Level: 1", Text("DebugPetBulletLevel"));
        Assert.Equal("Player Bullet Type: 0", Text("DebugPlayerBulletType"));
        Assert.Equal("Pet Bullet Type: 0", Text("DebugPetBulletType"));
        // L resets both levels to 0 and saves the reset at once.
        Key(KeyCode.L);
        Assert.Equal("Player Bullet Level: 0", Text("DebugPlayerBulletLevel"));
        Assert.Equal("Pet Bullet Level: 0", Text("DebugPetBulletLevel"));
        Assert.Contains("PlayerPetLevel=0", Saved);
        Wait(2);
        // After the three key frames and 120 waited frames the label should read 2.
        Assert.Equal("Timer: 2", Text("Timer"));
        Assert.Equal("0", Text("PlayerCoins"));
    }

    [Fact]
    public void ShopPricesFollowTypeLevelAndPetAndTooFewCoinsAreRefused()
    {
        Restart("TotalCoins=10\nPlayerBulletType=1\nPlayerBulletLevel=2\n");
        // Prices expected: bullet type 1, level 2 costs 26; pet type 0, level 0 costs 30; pet type
        // 1, level 2 costs 40.
        Assert.Equal("Upgrade cost: 26", Text("PlayerBulletUpgradeCost"));
        Assert.Equal("Upgrade cost: 30", Text("PlayerPetUpgradeCost"));
        var coinsLabel = Find("AvailableCoins").transform;
        Tap(150, 600);
        Assert.Equal(1, Count("sound: NotEnoughCoins"));
        Assert.Equal((10, 2), (PlayerController.totalCoins, PlayerController.playerBulletLevel));
        // After a refused purchase the coin label should shrink below 0.95 within 3 frames and be
        // back at scale 1 after a second.
        Wait(0.05f);
        Assert.True(coinsLabel.localScale.x < 0.95f);
        Wait(1);
        Assert.Equal(1f, coinsLabel.localScale.x, 3);

        Restart("PlayerPetType=1\nPlayerPetLevel=2\n");
        Assert.Equal("Upgrade cost: 40", Text("PlayerPetUpgradeCost"));
    }

    [Fact]
    public void SpawnsFollowTheWaveSequenceAndStopAboveFiveEnemies()
    {
        Key(KeyCode.Space);
        var types = new List<int>();
        // 160 half-second waits are 80 seconds; removing every enemy at each check keeps the count
        // low, so the sequence of types is never cut short by the cap.
        for (int i = 0; i < 160; i++)
        {
            Wait(0.5f);
            foreach (var enemy in Enemies)
            {
                types.Add(enemy.enemyType);
                Object.Destroy(enemy.gameObject);
            }
        }
        Assert.Equal(new[] { 0, 0, 1, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 0, 2, 0, 0, 0, 0, 2 }, types);

        Game.Start(prefs);
        Key(KeyCode.Space);
        Invulnerable();
        // Nothing is removed for 30 s, so the spawner should reach the cap: exactly 6 enemies and
        // at least one refusal message.
        Wait(30);
        Assert.Equal(6, Enemies.Count);
        Assert.True(Count("Too many enemies are already inside the scene.") > 0);
    }

    [Fact]
    public void EnemyHealthGrowsWithTypeAndUpgradesAndBigOnesSplit()
    {
        Restart("PlayerBulletType=1\nPlayerPetType=1\nPlayerPetLevel=1\n");
        Key(KeyCode.Space);
        var prefabs = Find("EnemySpawner").GetComponent<EnemySpawnerController>().availableEnemyObjects;
        var big = Enumerable.Range(1, 3).Select(type => Object.Instantiate(prefabs[type], new Vector3(0, 3, 0), Quaternion.identity).GetComponent<EnemyController>()).ToList();
        Engine.Frame();
        // With bullet type 1 and pet type 1 at level 1, enemy types 0 to 3 are expected to have
        // 11, 29, 85 and 205 health, in order of creation.
        Assert.Equal(new[] { "11", "29", "85", "205" }, Enemies.Select(Health));
        big[2].loseHealth(1000);
        Engine.Frame();
        var minions = Enemies.Where(e => e.enemyType == 2 && e != big[1]).ToList();
        // Killing the type 3 enemy should split it into two type 2 enemies moving sideways at x 3
        // and −3, each with 88 health a frame later.
        Assert.Equal(new[] { 3f, -3f }, minions.Select(e => e.GetComponent<Rigidbody>().velocity.x));
        Engine.Frame();
        Assert.All(minions, minion => Assert.Equal("88", Health(minion)));
    }
}
