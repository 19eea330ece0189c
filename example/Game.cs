// The host's part of the game: the prefab assets and the scene "Game", made and wired as Unity's editor would.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    /// <summary>
    /// Prefab assets. BuildPrefabs makes them while Engine.building is false, so they stay out of
    /// the scene list and reach play only through the component fields they are handed to.
    /// </summary>
    static GameObject coin, explosion;
    /// <summary>
    /// Both arrays are indexed by type 0 to 3. bullets[t] holds t + 1 parts, and enemies[t] grows
    /// with t.
    /// </summary>
    static GameObject[] enemies, bullets;

    // Points PlayerPrefs at the file, builds the prefabs, loads the scene "Game" and runs its first frame.
    public static void Start(string prefsFile)
    {
        // Use comes first so that every later PlayerPrefs read and write goes to this file.
        PlayerPrefs.Use(prefsFile);
        // The prefabs must exist before BuildScene runs, because it hands out bullets, enemies and
        // explosion.
        BuildPrefabs();
        // The builder is registered before loading because LoadPendingScene calls builders[name]
        // directly, and a missing key would throw.
        SceneManager.builders["Game"] = BuildScene;
        // No frame is running yet, so the scene is built at once and Awake runs for its
        // behaviours; Start and Update wait for the Frame below.
        SceneManager.LoadScene("Game");
        Engine.Frame();
    }

    static void BuildPrefabs()
    {
        // A falling pickup: its Rigidbody gets gravity in each Physics.Step, and its solid box is
        // pushed out by the borders, which have no body.
        coin = Make("Coin", 0, 0, 0, null, "Coin", 0.5f, 0.5f, 0.5f);
        coin.AddComponent<Rigidbody>();
        Box(coin);
        Paint(coin, "Coin");

        explosion = Make("Explosion", 0, 0);
        explosion.AddComponent<ExplosionManager>().explosionSfx = new AudioClip { name = "Explosion" };
        explosion.AddComponent<AudioSource>();
        var flash = Make("Flash", 0, 0, 0, explosion.transform);
        Paint(flash, "Flash");
        flash.AddComponent<QuickDestroy>();

        // Every bullet part starts with the first material, and BulletHolder receives both.
        var bulletColours = new[] { new Material { name = "PlayerBullet" }, new Material { name = "PetBullet" } };
        bullets = new GameObject[4];
        for (int type = 0; type < 4; type++)
        {
            bullets[type] = Make("Bullet", 0, 0);
            bullets[type].AddComponent<BulletHolder>().availableBulletTextures = bulletColours;
            for (int i = 0; i <= type; i++)
            {
                // Parts sit 0.25 apart, centred on the root. For type 3, i = 0 to 3 gives x
                // offsets -0.375, -0.125, 0.125 and 0.375; type 0 gives one part at 0.
                var part = Make("Bullet", (i - type / 2f) * 0.25f, 0, 0, bullets[type].transform, "Untagged", 0.15f, 0.3f, 1);
                part.AddComponent<BulletController>();
                part.AddComponent<Renderer>().material = bulletColours[0];
                // These are trigger boxes without a Rigidbody, so they meet only objects that have
                // a body, and they get OnTriggerEnter instead of being pushed.
                Box(part, true);
            }
        }

        enemies = new GameObject[4];
        for (int type = 0; type < 4; type++)
        {
            // Sizes run 0.8, 1.2, 1.6 and 2.0 for types 0 to 3, and the collider box follows the
            // same scale.
            float size = 0.8f + 0.4f * type;
            var enemy = enemies[type] = Make("Enemy", 0, 0, 0, null, "Enemy", size, size, size);
            var controller = enemy.AddComponent<EnemyController>();
            controller.enemyType = type;
            controller.coin = coin;
            controller.explosion = explosion;
            controller.allAvailableEnemies = enemies;
            // The painted Body and the LifeCounter label are children, so they move with the
            // enemy; the root has no Renderer of its own.
            controller.bodyGo = Make("Body", 0, 0, 0, enemy.transform);
            Paint(controller.bodyGo, "Enemy");
            controller.lifeCounterGo = Label("LifeCounter", 0, 0, enemy.transform);
            enemy.AddComponent<Rigidbody>();
            Box(enemy);
            enemy.AddComponent<AudioSource>();
        }
    }

    static void BuildScene()
    {
        // The MainCamera tag lets Camera.main, and so every press, find this camera; at z -10 its
        // rays start in front of everything else.
        var camera = Make("MainCamera", 0, 0, -10, null, "MainCamera").AddComponent<Camera>();
        // Size 5 gives a view 10 units high and 10 × 600 / 1000 = 6 wide, so pixel (300, 500) maps
        // to world (0, 0) and the 6 × 10 background fills the view.
        camera.orthographicSize = 5;
        camera.pixelWidth = 600;
        camera.pixelHeight = 1000;

        // Labels at z -1 are met first by a ray. For a label box 0.1 deep the distance is -1 -
        // 0.05 + 10 = 8.95, against 14.95 here, so a press that hits nothing nearer lands on this
        // InputReceiver.
        var background = Make("Background", 0, 0, 5, null, "Untagged", 6, 10, 0.1f);
        Box(background);
        background.AddComponent<InputReceiver>();
        Paint(background, "Background");
        // The side walls have inner edges at x -3 and 3, and the floor's top edge is at y -5, just
        // outside the view; at 30 tall the walls also catch objects above it.
        Box(Make("Border-Left", -3.5f, 0, 0, null, "Border-Left", 1, 30, 2));
        Box(Make("Border-Right", 3.5f, 0, 0, null, "Border-Right", 1, 30, 2));
        Box(Make("Border-Bottom", 0, -5.5f, 0, null, "Border-Bottom", 8, 1, 2));

        // A trigger with no Rigidbody: gravity leaves it in place, and coins and enemies that
        // enter it raise OnTriggerEnter.
        var player = Make("Player", 0, -4, 0, null, "Player", 1, 1.5f, 1);
        var playerController = player.AddComponent<PlayerController>();
        Paint(player, "Player");
        Box(player, true);
        player.AddComponent<AudioSource>();
        // Make sets world positions after parenting, so this point sits 0.8 above the player in
        // local terms.
        playerController.shootPosition = Make("ShootPosition", 0, -3.2f, 0, player.transform);
        playerController.bullet = bullets;
        playerController.explosion = explosion;
        playerController.coinSfx = new AudioClip { name = "Coin" };
        playerController.shootSfx = new AudioClip { name = "Shoot" };
        playerController.deathSfx = new AudioClip { name = "Death" };

        // The pet has no collider, so nothing touches it.
        var pet = Make("Pet", 1, -3, 0, null, "Pet", 0.6f, 0.6f, 0.6f);
        var petController = pet.AddComponent<PetController>();
        Paint(pet, "Pet");
        // This point is 0.4 above the pet.
        petController.shootPosition = Make("ShootPosition", 1, -2.6f, 0, pet.transform);
        petController.bullet = bullets;

        var gameController = Make("GameController", 0, 0, 0, null, "GameController").AddComponent<GameController>();
        // The labels are children of GameController, so through activeInHierarchy they share its
        // active state.
        var labels = gameController.transform;
        gameController.startGameLabel = Label("StartGameLabel", 0, -1, labels, "Tap to start");
        gameController.gameLogo = Label("GameLogo", 0, 3, labels, "SHOOTER");
        gameController.playerCoinsUI = Label("PlayerCoins", 2.5f, 4.6f, labels);
        gameController.debugPlayerBulletLevel = Label("DebugPlayerBulletLevel", -1.5f, 4.6f, labels);
        gameController.debugPlayerBulletType = Label("DebugPlayerBulletType", -1.5f, 4.3f, labels);
        gameController.debugPetBulletLevel = Label("DebugPetBulletLevel", -1.5f, 4, labels);
        gameController.debugPetBulletType = Label("DebugPetBulletType", -1.5f, 3.7f, labels);
        gameController.debugGameTimer = Label("Timer", -1.5f, 3.4f, labels);
        // A label made pressable: its 2 × 1 box and InputReceiver let a raycast hit it. While it
        // is inactive, show does not draw it and Raycast skips its collider.
        var reloadButton = gameController.reloadButton = Label("ReloadButton", 0, 0, labels, "Reload");
        reloadButton.transform.localScale = new Vector3(2, 1, 0.1f);
        Box(reloadButton);
        reloadButton.AddComponent<InputReceiver>();
        reloadButton.SetActive(false);

        Make("EnemySpawner", 0, 0).AddComponent<EnemySpawnerController>().availableEnemyObjects = enemies;

        var shopObject = Make("UpgradeShop", 0, 0);
        var shop = shopObject.AddComponent<UpgradeController>();
        shopObject.AddComponent<AudioSource>();
        var items = shopObject.transform;
        shop.pet = pet;
        shop.tapSfx = new AudioClip { name = "Tap" };
        shop.notEnoughCoinSfx = new AudioClip { name = "NotEnoughCoins" };
        // Six materials, named Level0 to Level5.
        shop.availableUpgradeCircleImages = Enumerable.Range(0, 6).Select(level => new Material { name = "Level" + level }).ToArray();
        shop.availableCoinsUI = Label("AvailableCoins", 0, 2.5f, items);
        // Each circle gets a Renderer with no material, so show prints it as [] until a material
        // is set.
        shop.playerBulletCircle = Circle("PlayerBulletCircleUpgradeButton", -1.5f, items);
        // Player items sit in the x -1.5 column, and pet items at 1.5.
        shop.playerBulletTypeInt = Label("PlayerBulletType", -1.5f, 1, items);
        shop.PlayerBulletUpgradeCost = Label("PlayerBulletUpgradeCost", -1.5f, 0, items);
        shop.playerPetCircle = Circle("PlayerPetCircleUpgradeButton", 1.5f, items);
        shop.playerPetTypeInt = Label("PlayerPetType", 1.5f, 1, items);
        shop.PlayerPetUpgradeCost = Label("PlayerPetUpgradeCost", 1.5f, 0, items);
    }

    // An object at world x, y, z, under the parent, with a tag and a scale.
    static GameObject Make(string name, float x, float y, float z = 0, Transform parent = null, string tag = "Untagged", float width = 1, float height = 1, float depth = 1)
    {
        // Parenting comes before the position, so x, y and z are read as world coordinates and
        // turned into a local offset; the scale stays local.
        var made = new GameObject(name) { tag = tag };
        made.transform.SetParent(parent);
        made.transform.position = new Vector3(x, y, z);
        made.transform.localScale = new Vector3(width, height, depth);
        return made;
    }

    static GameObject Label(string name, float x, float y, Transform parent, string text = "")
    {
        // Labels sit at z -1, in front of the scene objects at 0 and the background at 5.
        var label = Make(name, x, y, -1, parent);
        label.AddComponent<TextMesh>().text = text;
        return label;
    }

    static GameObject Circle(string name, float x, Transform parent)
    {
        var circle = Make(name, x, 1, -1, parent, "Untagged", 1.5f, 1.5f, 0.1f);
        circle.AddComponent<Renderer>();
        Box(circle);
        return circle;
    }

    /// <summary>
    /// Each call makes a new Material, so no two painted objects share an instance.
    /// </summary>
    static void Paint(GameObject gameObject, string material) => gameObject.AddComponent<Renderer>().material = new Material { name = material };

    /// <summary>
    /// The collider's box is the object's own scale. A trigger reports contacts without being
    /// pushed.
    /// </summary>
    static void Box(GameObject gameObject, bool trigger = false) => gameObject.AddComponent<BoxCollider>().isTrigger = trigger;
}
