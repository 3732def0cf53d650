/*
 * Builds the game's content in code: Register makes every prefab once, then gives the engine one
 * builder per scene to call by name when that scene loads. MakePrefabs has an order to keep. The
 * character model and ragdoll come first because Body wires both into each character, and the
 * GameManager's PrefabManager is filled in only after the other prefabs exist. Each scene builder
 * starts by instantiating a new GameManager from its prefab, then places its own objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the editor would hold: the prefabs and the three scenes, built through the engine stand-in.
    /// Art that is missing here is a blank named placeholder.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Layer 2 is Unity's built-in Ignore Raycast layer, so default raycasts pass through the
        /// trigger volumes put there.
        /// </summary>
        public const int IgnoreRaycastLayer = 2;

        /// <summary>
        /// This is null until Register runs. Every scene builder instantiates it, so Register must
        /// come before the first LoadScene.
        /// </summary>
        public static GameObject GameManagerPrefab { get; private set; }

        /// <summary>
        /// Set by MakePrefabs and read later by Body, MakeGuard and BuildChapter1Scene1.
        /// </summary>
        static GameObject guardPrefab, characterModelPrefab, ragdollPrefab;

        /// <summary>Makes the prefabs and registers the scenes.</summary>
        public static void Register()
        {
            GameManagerPrefab = MakePrefabs();
            Engine.RegisterScene("MainMenu", BuildMainMenu);
            Engine.RegisterScene("Chapter1Scene1", BuildChapter1Scene1);
            Engine.RegisterScene("EndScreen", BuildEndScreen);
        }

        static GameObject MakePrefabs()
        {
            // The model carries the skeleton its SkinnedMeshRenderer is bound to. The bones array
            // is root, left knee, right knee, weapon point, and the root is the rootBone.
            characterModelPrefab = Engine.CreatePrefab("CharacterModel", m =>
            {
                m.AddComponent<Animator>().avatar = new Avatar();
                m.AddComponent<CharacterModel>().Equipment = new List<GameObject>();
                // With ragdoll false the knees get no Rigidbody, so the model's skeleton is not
                // simulated.
                Transform[] bones = Bones(new GameObject("jntRootCH3P"), false);
                bones[0].parent = m.transform;
                SkinnedMeshRenderer skin = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
                skin.transform.parent = m.transform;
                skin.bones = bones;
                skin.rootBone = bones[0];
            });
            // Here the prefab object itself is the skeleton root, and only its two knees get a
            // Rigidbody.
            ragdollPrefab = Engine.CreatePrefab("Ragdoll", r => Bones(r, true));
            GameObject player = Engine.CreatePrefab("Player", p =>
            {
                p.AddComponent<Rigidbody>();
                // Centred at y 1 with height 2, the box spans y 0 to 2, so the character stands on
                // its origin.
                Box(p, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), false);
                p.AddComponent<Character>().Team = Team.PlayerTeam;
                p.AddComponent<Player>();
                p.AddComponent<CharacterAudio>();
                p.AddComponent<AudioSource>();
                Body(p);
            });
            GameObject playerCamera = Engine.CreatePrefab("PlayerCamera", c =>
            {
                c.AddComponent<Camera>();
                c.AddComponent<CameraDarkener>().DarkenerMaterial = new Material("Darkener");
                // Tilted 49 degrees about x, so the camera looks down.
                c.transform.rotation = Quaternion.Euler(49f, 0f, 0f);
            });
            GameObject bullet = Engine.CreatePrefab("Bullet", b =>
            {
                b.AddComponent<Rigidbody>();
                Box(b, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), false);
                b.AddComponent<Bullet>();
            });
            // The GameManager builder captures this variable. The assignments after that call need
            // CreatePrefab to have run the builder before returning; otherwise prefabs would still
            // be null.
            PrefabManager prefabs = null;
            GameObject gameManager = Engine.CreatePrefab("GameManager", g =>
            {
                g.AddComponent<GameManager>();
                prefabs = g.AddComponent<PrefabManager>();
                AudioManager audio = g.AddComponent<AudioManager>();
                audio.PistolFire1Audio = new AudioClip("PistolFire1");
                audio.PistolFire2Audio = new AudioClip("PistolFire2");
                audio.PistolFire3Audio = new AudioClip("PistolFire3");
                audio.ShotgunFire1Audio = new AudioClip("ShotgunFire1");
                audio.ShotgunFire2Audio = new AudioClip("ShotgunFire2");
                audio.ShotgunFire3Audio = new AudioClip("ShotgunFire3");
                audio.Run1Audio = new AudioClip("Run1");
                audio.Run2Audio = new AudioClip("Run2");
                audio.WeaponChangeAudio = new AudioClip("WeaponChange");
                audio.Death1Audio = new AudioClip("Death1");
                audio.Death2Audio = new AudioClip("Death2");
                audio.Death3Audio = new AudioClip("Death3");
                audio.AlarmAudio = new AudioClip("Alarm");
                // The manager's own AudioSource loops the clip it plays.
                g.AddComponent<AudioSource>().loop = true;
                g.AddComponent<PlayerStatsGUI>();
            });
            prefabs.PlayerPrefab = player;
            prefabs.PlayerCameraPrefab = playerCamera;
            prefabs.BulletPrefab = bullet;
            // Weapon prefabs are empty objects that carry only their names.
            prefabs.PistolPrefab = Engine.CreatePrefab("Pistol", w => { });
            prefabs.SmgPrefab = Engine.CreatePrefab("Smg", w => { });
            prefabs.ShotgunPrefab = Engine.CreatePrefab("Shotgun", w => { });
            prefabs.SniperPrefab = Engine.CreatePrefab("Sniper", w => { });
            // One prefab fills both PrefabManager.NPCPrefab and guardPrefab, so the guard placed
            // in Chapter1Scene1 comes from the same prefab the manager holds.
            prefabs.NPCPrefab = guardPrefab = Engine.CreatePrefab("NPC", MakeGuard);
            return gameManager;
        }

        /// <summary>
        /// Gets the same collider, rigidbody and body as the player, but on EnemyTeam and with the
        /// guard behaviours in place of Player.
        /// </summary>
        static void MakeGuard(GameObject g)
        {
            g.AddComponent<Rigidbody>();
            Box(g, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), false);
            g.AddComponent<Character>().Team = Team.EnemyTeam;
            g.AddComponent<NPC>();
            new GameObject("Circle").transform.parent = g.transform;
            g.AddComponent<PatrolAround>();
            g.AddComponent<RunToEnemy>();
            g.AddComponent<FireToEnemy>();
            g.AddComponent<StartAlarm>();
            g.AddComponent<OnAlarmRunToEnemy>();
            g.AddComponent<OnSeeCorpseStartAlarm>();
            g.AddComponent<CharacterAudio>();
            g.AddComponent<AudioSource>();
            Body(g);
        }

        /// <summary>What the editor's character prefabs hold beside the scripts: an animator, the blank model and its blank ragdoll.</summary>
        static void Body(GameObject character)
        {
            character.AddComponent<Animator>();
            // Points at the component on the model prefab itself, so characterModelPrefab must be
            // made before any Body call.
            character.AddComponent<CharacterGraphicsPlacer>().CharacterModel = characterModelPrefab.GetComponent<CharacterModel>();
            character.AddComponent<CharacterDeathController>().RagdollPrefab = ragdollPrefab;
        }

        /// <summary>Puts the knees (with a Rigidbody in the ragdoll) and the weapon point under the skeleton root; returns the root and the three.</summary>
        static Transform[] Bones(GameObject root, bool ragdoll)
        {
            // The root goes in first, so index 0 is always the root and the three bones follow in
            // the listed order.
            List<Transform> bones = new List<Transform> { root.transform };
            foreach (string name in new[] { "jntKneeL", "jntKneeR", "jntWeaponR" })
            {
                GameObject bone = new GameObject(name);
                bone.transform.parent = root.transform;
                // The weapon point never gets a Rigidbody, so in the ragdoll only the knees are
                // simulated.
                if (ragdoll && name != "jntWeaponR") bone.AddComponent<Rigidbody>();
                bones.Add(bone.transform);
            }
            return bones.ToArray();
        }

        public static BoxCollider Box(GameObject gameObject, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = gameObject.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static GameObject Place(string name, Vector3 position)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.transform.position = position;
            return gameObject;
        }

        /// <summary>
        /// Makes a trigger box centred on the object, on the Ignore Raycast layer. The caller adds
        /// the script that reacts to it.
        /// </summary>
        static GameObject TriggerBox(string name, Vector3 position, Vector3 size)
        {
            GameObject gameObject = Place(name, position);
            gameObject.layer = IgnoreRaycastLayer;
            Box(gameObject, Vector3.zero, size, true);
            return gameObject;
        }

        static Texture Blank(string name, int width, int height)
        {
            return new Texture(name, width, height);
        }

        /// <summary>
        /// 1024 by 768 is the UIManager's default size, which the full-screen start and menu
        /// textures match. Each button and label texture is 303 by 67.
        /// </summary>
        public static void BuildMainMenu()
        {
            Object.Instantiate(GameManagerPrefab);
            UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
            ui.defaultWidth = 1024;
            ui.defaultHeight = 768;
            ui.defaultSkin = new GUISkin();
            MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            menu.StartScreenTexture = Blank("StartScreen", 1024, 768);
            menu.MenuTexture = Blank("Menu", 1024, 768);
            menu.ButtonNormalTexture = Blank("ButtonNormal", 303, 67);
            menu.ButtonMouseOverTexture = Blank("ButtonMouseOver", 303, 67);
            menu.ButtonMouseClickTexture = Blank("ButtonMouseClick", 303, 67);
            menu.StarGameLabelTexture = Blank("StartGameLabel", 303, 67);
            menu.LoadGameLabelTexture = Blank("LoadGameLabel", 303, 67);
            menu.OptionsLabelTexture = Blank("OptionsLabel", 303, 67);
            menu.ExitLabelTexture = Blank("ExitLabel", 303, 67);
        }

        /// <summary>
        /// Layout along z: the player spawns at the origin with the pistol pickup 3 units ahead.
        /// The guard at z 14 is turned to face the spawn and patrols between x -4 and 4. The alarm
        /// switch sits 10 units to the guard's side, and the end-game trigger is 8 units behind the
        /// spawn.
        /// </summary>
        public static void BuildChapter1Scene1()
        {
            Object.Instantiate(GameManagerPrefab);
            Place("SceneCamera", new Vector3(0f, 10f, -10f)).AddComponent<Camera>();
            Place("PlayerSpawnPoint", Vector3.zero).AddComponent<PlayerSpawnPoint>();

            GameObject pistol = TriggerBox("PistolPickup", new Vector3(0f, 0f, 3f), new Vector3(1f, 1f, 1f));
            pistol.AddComponent<PickableObject>();
            pistol.AddComponent<PickableWeapon>();

            // Instantiate returns an Object, hence the cast.
            GameObject guard = (GameObject)Object.Instantiate(guardPrefab, new Vector3(0f, 0f, 14f), Quaternion.Euler(0f, 180f, 0f));
            guard.GetComponent<PatrolAround>().PatrolPoints = new Transform[]
            {
                Place("PatrolPoint1", new Vector3(-4f, 0f, 14f)).transform,
                Place("PatrolPoint2", new Vector3(4f, 0f, 14f)).transform,
            };

            GameObject alarm = TriggerBox("AlarmSwitch", new Vector3(10f, 0f, 14f), new Vector3(3f, 2f, 3f));
            alarm.AddComponent<AlarmTrigger>();

            // SceneToLoad names this same scene, so entering the loader at x -10 reloads
            // Chapter1Scene1.
            TriggerBox("SceneLoader", new Vector3(-10f, 0f, 0f), new Vector3(2f, 2f, 2f)).AddComponent<SceneLoader>().SceneToLoad = "Chapter1Scene1";
            TriggerBox("EndGame", new Vector3(0f, 0f, -8f), new Vector3(2f, 2f, 2f)).AddComponent<EndGame>();
        }

        public static void BuildEndScreen()
        {
            // Like the other scenes, it starts from a new GameManager; the EndScreen object is its
            // only other object.
            Object.Instantiate(GameManagerPrefab);
            new GameObject("EndScreen").AddComponent<EndScreen>();
        }
    }
}
