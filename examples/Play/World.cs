// The host's scenes: the boot scene (GlobalRes and its data, the boot script, the logo) and the placeholder maps.
using System;
using UnityEngine;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Effect;
using Assets.Game.Scripts.Item;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Map.BombObject;
using Assets.Game.Scripts.Map.FlyObject;
using Assets.Game.Scripts.Map.Group;
using Assets.Game.Scripts.Map.MapExtend;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.UI;

namespace Play
{
    /// <summary>
    /// Scene builders. Each scene object is made inactive, given its fields as the editor would have saved them, and
    /// activated last, so its Awake sees a filled object (as in a loaded scene).
    /// </summary>
    public static class World
    {
        /// <summary>
        /// Scene key under which RegisterScenes registers the boot builder with the logo shown.
        /// </summary>
        public const string BootScene = "boot";

        /// <summary>Cars: id, English name (a key of Config/language), stars, debris price.</summary>
        static readonly (int id, string name, int stars, int debris, Color color)[] Cars =
        {
            (1, "JEEP", 1, 10, new Color(0.2f, 0.6f, 0.2f)),
            (2, "TRUCK", 2, 20, new Color(0.2f, 0.3f, 0.8f)),
            (3, "RACER", 3, 30, new Color(0.8f, 0.2f, 0.2f)),
        };

        /// <summary>Maps: id, English name, scene, online scene, ground size.</summary>
        static readonly (int id, string name, string scene, string tnetScene, Vector3 ground)[] Maps =
        {
            (1, "PARK", "map1", "tnet-map1", new Vector3(60f, 2f, 60f)),
            (2, "DOCK", "map2", "tnet-map2", new Vector3(50f, 2f, 70f)),
        };

        /// <summary>The scene builders the player would have in its build settings.</summary>
        public static void RegisterScenes()
        {
            // The registered boot always shows the logo; BuildBoot(false) is left for callers that
            // build the boot objects inside another scene.
            Engine.RegisterScene(BootScene, () => BuildBoot(true));
            foreach (var m in Maps)
            {
                // Each lambda captures its own copy of the map tuple, so every scene name later
                // builds with its own ground size rather than the last entry's.
                var map = m;
                // Only the ground size reaches BuildMap; the other fields go into MapModel in
                // FillGlobalRes. For example, "map1" builds a 60 by 2 by 60 ground.
                Engine.RegisterScene(map.scene, () => BuildMap(map.ground));
            }
            // Online gets both tables, so a car or map added to Cars or Maps reaches the offline
            // models and the online scenes together.
            Lan.RegisterScenes();
            Online.RegisterScenes(Maps, Cars);
        }

        // ---------------------------------------------------------------- boot scene

        /// <summary>The boot scene: the boot script (data first), GlobalRes, and the logo unless another scene starts the game.</summary>
        public static void BuildBoot(bool withLogo)
        {
            // Assembly.GetType returns null for a missing name instead of throwing, so the boot
            // class can be absent; the error is logged and Main is still activated, empty.
            Type boot = Placeholders.GameAssembly.GetType("Assets.Game.Scripts.Main.Launcher");
            GameObject main = Inactive("Main");
            if (boot != null) main.AddComponent(boot);
            else Debug.LogError("[Play]: no boot class in Assets.Game.Scripts.Main");
            // Main is activated before GlobalRes is even created, so the boot component's Awake
            // runs ahead of GlobalRes's.
            main.SetActive(true);

            GameObject res = Inactive("GlobalRes");
            // GlobalRes gets all its models and prefabs while inactive, so its Awake, run by the
            // SetActive below, sees them filled.
            FillGlobalRes(res.AddComponent<GlobalRes>());
            res.SetActive(true);

            if (withLogo)
            {
                GameObject logo = Inactive("UILogo");
                UILogo ui = logo.AddComponent<UILogo>();
                ui.lifeTime = 2f;
                Placeholders.Fill(ui);
                Placeholders.Child(logo.transform, "spr_Logo").AddComponent<UISprite>().spriteName = "logo";
                logo.SetActive(true);
            }
        }

        /// <summary>
        /// Builds every model as a ScriptableObject from the Cars and Maps tables and fixed
        /// formulas, then the shared prefabs and buffs, calling Placeholders.Fill on g only after
        /// all explicit assignments.
        /// </summary>
        static void FillGlobalRes(GlobalRes g)
        {
            g.Show_GameVersion = "1.0";
            g.ProductID_Golds_500 = "gold500";
            g.ProductID_Golds_1000 = "gold1000";

            // Models are stored in table order, so index i follows the table row, not the id.
            g.CarModels = new CarModel[Cars.Length];
            for (int i = 0; i < Cars.Length; i++)
            {
                CarModel cm = ScriptableObject.CreateInstance<CarModel>();
                cm.name = Cars[i].name;
                cm.id = Cars[i].id;
                cm.name_EN = Cars[i].name;
                cm.starLevel = Cars[i].stars;
                cm.debris = Cars[i].debris;
                // Store product ids are "car" plus the id, so TRUCK gets "car2".
                cm.productID = "car" + Cars[i].id;
                // Each car gets an offline prefab from Car, a LAN prefab from Lan.Car with the
                // same name and color, and its bare name as the online path, such as "JEEP".
                cm.prefab = Car(Cars[i].name, Cars[i].color);
                cm.prefab_LAN = Lan.Car(Cars[i].name, Cars[i].color);
                cm.path_TNet = Cars[i].name;
                g.CarModels[i] = cm;
            }

            g.MapModels = new MapModel[Maps.Length];
            for (int i = 0; i < Maps.Length; i++)
            {
                MapModel mm = ScriptableObject.CreateInstance<MapModel>();
                mm.name = Maps[i].name;
                mm.id = Maps[i].id;
                mm.name_EN = Maps[i].name;
                // sceneName matches the key RegisterScenes gave this row's BuildMap builder.
                mm.sceneName = Maps[i].scene;
                mm.tnetSceneName = Maps[i].tnetScene;
                // The online match channel; channel 1 is the room.
                mm.channelID = Maps[i].id + 1;
                // With id + 1, PARK (id 1) uses channel 2 and DOCK (id 2) channel 3, so channel 1
                // stays free while ids are positive.
                g.MapModels[i] = mm;
            }

            // Four computer strengths, from the opening opponents to the strongest.
            g.AIModels = new AIModel[4];
            // Strength grows with i: index 0 has mass 1, waits 2 to 4, finds 6 to 10 and collides
            // 2 to 3; index 3 has mass 1.75, waits 0.8 to 1.6, finds 9 to 13 and collides 3.5 to
            // 4.5. Index 5 would give waits of 0 and 0, and any higher index negative ones.
            for (int i = 0; i < 4; i++)
            {
                AIModel ai = ScriptableObject.CreateInstance<AIModel>();
                ai.name = "AI" + i;
                ai.mass = 1f + 0.25f * i;
                // Only indices 2 and 3 need a discovery item.
                ai.isNeedDiscoveryItem = i >= 2;
                ai.waitMinTime = 2f - 0.4f * i;
                ai.waitMaxTime = 4f - 0.8f * i;
                ai.findMinTime = 6f + i;
                ai.findMaxTime = 10f + i;
                ai.collisionMinTime = 2f + 0.5f * i;
                ai.collisionMaxTime = 3f + 0.5f * i;
                g.AIModels[i] = ai;
            }

            g.GoldCarPoolModel = ScriptableObject.CreateInstance<RewardPoolModel>();
            g.GoldCarPoolModel.ids = new int[Cars.Length];
            // The gold car pool lists every car id in table order, here 1, 2 and 3.
            for (int i = 0; i < Cars.Length; i++) g.GoldCarPoolModel.ids[i] = Cars[i].id;

            // Shader.Find returns null for a shader it cannot find, and that null is stored as is.
            g.Shader_HighLight = Shader.Find("HighLight");
            g.Shader_Decoloration = Shader.Find("Decoloration");

            g.Prefab_Item = Placeholders.Prefab("Item", typeof(Item));
            // The trigger sphere of radius 1.5 is added to the prefab after it is made with its
            // Item script.
            SphereCollider itemTrigger = g.Prefab_Item.AddComponent<SphereCollider>();
            itemTrigger.isTrigger = true;
            itemTrigger.radius = 1.5f;
            g.Prefab_GoldJar = Placeholders.Prefab("GoldJar", typeof(GoldJar));
            g.Prefab_Gold = Placeholders.Prefab("Gold", typeof(Gold));
            // The dice is built by Car in white, so it carries the same body, Controller, sensor
            // and named children as a car.
            g.Prefab_Dice = Car("Dice", Color.white);
            g.Prefab_DirectionArrow = Placeholders.Prefab("DirectionArrow", typeof(DirectionArrow));

            g.Buff_Frozen = Placeholders.Prefab("Buff_Frozen", typeof(FrozenEntity));
            g.Buff_Frozen_Create = Placeholders.Effect("Buff_Frozen_Create");
            g.Buff_Frozen_Broken = Placeholders.Effect("Buff_Frozen_Broken");
            g.Buff_Power = Placeholders.Prefab("Buff_Power", typeof(PowerEntity));
            g.Buff_Reverse = Placeholders.Prefab("Buff_Reverse", typeof(ReverseEntity));
            g.Buff_Fan = Placeholders.Prefab("Buff_Fan", typeof(FanEntity));
            // The fan's trigger box is centered 4 units along local z and is 8 long, so it spans
            // local z 0 to 8, the same reach as maxForceDistance.
            FanEntity fan = g.Buff_Fan.GetComponent<FanEntity>();
            fan.force = 40f;
            fan.maxForceDistance = 8f;
            BoxCollider fanZone = g.Buff_Fan.AddComponent<BoxCollider>();
            fanZone.isTrigger = true;
            fanZone.center = new Vector3(0f, 0f, 4f);
            fanZone.size = new Vector3(3f, 2f, 8f);

            // The effects whose copies the code asks for a script: the debris burst and the big, tinted collision.
            g.Effect_Broken = Placeholders.Prefab("Effect_Broken", typeof(Broken));
            g.Effect_Broken.AddComponent<ELROREL.Component.LifeTimer>().time = 1f;
            g.Effect_CollisionBig = Placeholders.Prefab("Effect_CollisionBig", typeof(CarPart));
            g.Effect_CollisionBig.AddComponent<ELROREL.Component.LifeTimer>().time = 1f;

            // Online play's prefabs: they carry its scripts once those are in the build.
            const string tnet = "Assets.Game.Scripts.TNetGame.Game.Player.";
            // The prefix plus "Buff.PowerEntity" names
            // Assets.Game.Scripts.TNetGame.Game.Player.Buff.PowerEntity; GetType yields null when
            // that class is absent, so SharedPrefab then gets null, as the frozen and fan prefabs
            // always do.
            g.Buff_TNet_Power = Placeholders.SharedPrefab("Buff_TNet_Power", Placeholders.GameAssembly.GetType(tnet + "Buff.PowerEntity"));
            g.Buff_TNet_Reverse = Placeholders.SharedPrefab("Buff_TNet_Reverse", Placeholders.GameAssembly.GetType(tnet + "Buff.ReverseEntity"));
            g.Buff_TNet_Frozen = Placeholders.SharedPrefab("Buff_TNet_Frozen", null);
            g.Buff_TNet_Fan = Placeholders.SharedPrefab("Buff_TNet_Fan", null);
            g.prefab_TNet_DirectionArrow = Placeholders.SharedPrefab("TNet_DirectionArrow", Placeholders.GameAssembly.GetType(tnet + "TNetDirectionArrow"));

            // The rest (effects, sounds) are blank placeholders.
            Placeholders.Fill(g);
        }

        /// <summary>A car prefab as the car scripts need it: a body tagged Player (Rigidbody, box collider, Controller with its
        /// renderer, animation, hang point and exhausts) and the children the code finds by name: "collision", "effect" and
        /// "triggerpoint" (the ground and boundary sensor).</summary>
        public static GameObject Car(string name, Color color)
        {
            GameObject car = Engine.NewPrefab(name);
            car.tag = "Player";
            Rigidbody rb = car.AddComponent<Rigidbody>();
            rb.mass = 1f;
            rb.angularDrag = 2f;
            BoxCollider body = car.AddComponent<BoxCollider>();
            // The 2 by 1 by 3 box centered at y 0.5 puts the body's bottom at local y 0 and its
            // top at 1.
            body.center = new Vector3(0f, 0.5f, 0f);
            body.size = new Vector3(2f, 1f, 3f);
            Controller c = car.AddComponent<Controller>();
            // The center of mass at y 0.2 sits below the box's middle at 0.5.
            c.centerOfMass = new Vector3(0f, 0.2f, 0f);
            c.mainColor = color;

            GameObject model = Placeholders.Child(car.transform, "model");
            c.carRenderer = model.AddComponent<MeshRenderer>();
            // Each car gets its own material, named after the car and tinted with its table color,
            // set as the renderer's shared material.
            c.carRenderer.sharedMaterial = new Material(Shader.Find("Car")) { name = name, color = color };
            c.carAnimation = model.AddComponent<Animation>();
            c.carAnimation.AddClip(new AnimationClip("wait", 1f) { wrapMode = WrapMode.Loop }, "wait");

            c.itemHangPoint = Placeholders.Child(car.transform, "itemhangpoint").transform;
            // The hang point is 1.2 up, just over the 1-high body, and 1.5 forward, at the body's
            // front face.
            c.itemHangPoint.localPosition = new Vector3(0f, 1.2f, 1.5f);
            c.exhausts = new ParticleSystem[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject ex = Placeholders.Child(car.transform, "exhaust_" + i);
                // Exhaust 0 sits at x -0.5 and exhaust 1 at x 0.5, both at z -1.5, the rear face
                // of the 3-long body.
                ex.transform.localPosition = new Vector3(i == 0 ? -0.5f : 0.5f, 0.3f, -1.5f);
                c.exhausts[i] = ex.AddComponent<ParticleSystem>();
            }

            // "collision" and "effect" are empty children that carry only their names.
            Placeholders.Child(car.transform, "collision");
            Placeholders.Child(car.transform, "effect");
            GameObject tp = Placeholders.Child(car.transform, "triggerpoint");
            BoxCollider sensor = tp.AddComponent<BoxCollider>();
            sensor.isTrigger = true;
            // The sensor spans y -0.15 to 0.25, reaching just below the body's bottom at 0, and at
            // 1.8 by 2.8 it is a little smaller than the 2 by 3 body.
            sensor.center = new Vector3(0f, 0.05f, 0f);
            sensor.size = new Vector3(1.8f, 0.4f, 2.8f);
            tp.AddComponent<TriggerPoint>();
            return car;
        }

        // ---------------------------------------------------------------- maps

        /// <summary>The ground tagged Ground, its top at y 0, and the Boundary trigger below and around it.</summary>
        public static void GroundAndBoundary(Vector3 groundSize)
        {
            // The ground has no script, so it is made active at once rather than through Inactive.
            GameObject ground = new GameObject("Ground");
            ground.tag = "Ground";
            ground.isStatic = true;
            // Centering at minus half the height puts the top at y 0: a 2-high ground is centered
            // at y -1 and spans -2 to 0.
            ground.transform.position = new Vector3(0f, -groundSize.y * 0.5f, 0f);
            ground.AddComponent<BoxCollider>().size = groundSize;

            GameObject boundary = Inactive("Boundary");
            boundary.tag = "Boundary";
            // The 4-high trigger centered at y -12 spans y -14 to -10, below the ground, and
            // reaches 200 past each side: PARK's 60 by 60 ground gets a 460 by 460 box.
            boundary.transform.position = new Vector3(0f, -12f, 0f);
            BoxCollider kill = boundary.AddComponent<BoxCollider>();
            kill.isTrigger = true;
            kill.size = new Vector3(groundSize.x + 400f, 4f, groundSize.z + 400f);
            TriggerCollision tc = boundary.AddComponent<TriggerCollision>();
            // CollisionDelay is set before Placeholders.Fill, and the object is activated only
            // after both.
            tc.CollisionDelay = 0.5f;
            Placeholders.Fill(tc);
            boundary.SetActive(true);
        }

        /// <summary>A map: ground tagged Ground, a Boundary trigger below and around it, four weighted spawn points, item points,
        /// the camera rig, a flag, gems, bombs, flying stones, a group of birds, a force zone, a breakable crate, ambient loops,
        /// and the MapManager that starts the mode (activated last).</summary>
        public static void BuildMap(Vector3 groundSize)
        {
            // Half extents: PARK gives 30 and 30, DOCK 25 and 35; most positions below are
            // fractions of these.
            float hx = groundSize.x * 0.5f, hz = groundSize.z * 0.5f;

            GroundAndBoundary(groundSize);

            // Camera rig: the manager moves the rig; the main camera sits at its origin (Shake restores it there).
            GameObject rig = Inactive("CameraManager");
            // The rig sits 25 up and 30 back, pitched 40 degrees down toward the map center.
            rig.transform.position = new Vector3(0f, 25f, -30f);
            rig.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
            CameraManager cm = rig.AddComponent<CameraManager>();
            cm.mainCamera = MainCamera(rig);
            cm.center = Vector3.zero;
            cm.rotateSpeed = 10f;
            cm.cameraFollowHeightLimited = 5f;
            rig.SetActive(true);

            // Flag (Occupy): the person holds its circle to win.
            GameObject flagObj = Inactive("Flag");
            // The flag sits halfway from the center to the +z edge: z 15 on PARK, 17.5 on DOCK.
            flagObj.transform.position = new Vector3(0f, 0f, hz * 0.5f);
            Flag flag = flagObj.AddComponent<Flag>();
            flag.occupyTime = 10f;
            flag.decayRate = 0.5f;
            flag.radius = 4f;
            flag.progressbarMaxLength = 1f;
            Placeholders.Fill(flag);
            // progressbar and progressbar_Bar are only read after Placeholders.Fill, so that call
            // must have set them; the bar is reparented keeping its local position, rotation and
            // scale.
            flag.progressbar_Bar.SetParent(flag.progressbar.transform, false);
            // 44100 mono samples at 44100 Hz make a one-second clip.
            flag.audioSourceInRange.clip = AudioClip.Create("inrange", 44100, 1, 44100, false);
            flagObj.SetActive(true);

            // Gems (Collection), between the spawn points.
            GameObject gems = Inactive("Gems");
            for (int i = 0; i < 8; i++)
            {
                // The half-step offset puts the gems at 22.5, 67.5 degrees and so on every 45
                // degrees, on an ellipse at 0.6 of the half extents; on PARK that is a circle of
                // radius 18.
                float a = (i + 0.5f) * Mathf.PI * 2f / 8f;
                GameObject g = Placeholders.Child(gems.transform, "Gem_" + i);
                g.transform.position = new Vector3(Mathf.Cos(a) * hx * 0.6f, 1f, Mathf.Sin(a) * hz * 0.6f);
                SphereCollider sc = g.AddComponent<SphereCollider>();
                sc.isTrigger = true;
                sc.radius = 1f;
                Gem gem = g.AddComponent<Gem>();
                gem.score = 1;
                gem.speed = 20f;
                gem.gemCollider = sc;
                Placeholders.Fill(gem);
            }
            gems.SetActive(true);

            GameObject bombs = Inactive("BombManager");
            BombManager bm = bombs.AddComponent<BombManager>();
            bm.brushMinTime = 10f;
            bm.brushMaxTime = 20f;
            Placeholders.Fill(bm);
            // bm.bomb is read only after Placeholders.Fill; the Bomb and BombEffect components are
            // then looked up on what it and bomb.bombEffect hold.
            Bomb bomb = bm.bomb.GetComponent<Bomb>();
            bomb.lifeTime = 5f;
            bomb.flashTime = 3f;
            bomb.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            BombEffect be = bomb.bombEffect.GetComponent<BombEffect>();
            be.lifeTime = 2f;
            be.effectTime = 0.1f;
            be.effectRadius = 6f;
            be.explosionForce = 800f;
            bombs.SetActive(true);

            GameObject fly = Inactive("FlyManager");
            FlyManager fm = fly.AddComponent<FlyManager>();
            fm.worldCenter = Vector3.zero;
            // The boundary is squared and uses hx only: PARK gives (30 + 60)² = 8100, a radius of
            // 90 around worldCenter, and DOCK 85 although its z half extent is 35.
            fm.sqrDestroyBoundary = (hx + 60f) * (hx + 60f);
            fm.brushMinTime = 15f;
            fm.brushMaxTime = 30f;
            fm.brushPoints = new[]
            {
                new BrushPoint { position = new Vector3(-hx - 20f, 1f, 0f), eulerAngles = new Vector3(0f, 90f, 0f), radius = 2f, weight = 1 },
                new BrushPoint { position = new Vector3(hx + 20f, 1f, 0f), eulerAngles = new Vector3(0f, -90f, 0f), radius = 2f, weight = 1 },
            };
            Placeholders.Fill(fm);
            GameObject stone = fm.prefab_FlyObject;
            stone.tag = "MapObject";
            Rigidbody srb = stone.AddComponent<Rigidbody>();
            srb.useGravity = false;
            srb.mass = 3f;
            stone.AddComponent<SphereCollider>().radius = 0.8f;
            FlyStone fs = stone.GetComponent<FlyStone>();
            fs.force = new Vector3(0f, 0f, 30f);
            // A squared limit of 225 is a speed of 15.
            fs.sqrVelocityLimit = 225f;
            fly.SetActive(true);

            GameObject group = Inactive("GroupObjectManager");
            GroupObjectManager gm = group.AddComponent<GroupObjectManager>();
            gm.count = 5;
            gm.radius = 5f;
            // Birds start over the centers of the four quadrants, 15 units up.
            gm.points = new[]
            {
                new Vector3(-hx * 0.5f, 15f, -hz * 0.5f), new Vector3(hx * 0.5f, 15f, -hz * 0.5f),
                new Vector3(hx * 0.5f, 15f, hz * 0.5f), new Vector3(-hx * 0.5f, 15f, hz * 0.5f),
            };
            Placeholders.Fill(gm);
            GameObject bird = gm.prefabGroupObject;
            bird.AddComponent<SphereCollider>().isTrigger = true;
            Perception perception = bird.GetComponent<Perception>();
            perception.radius = 5f;
            // A mask value of -1 sets every bit, so perception covers all layers.
            perception.layerMask = new LayerMask { value = -1 };
            GroupObject go = bird.GetComponent<GroupObject>();
            go.maxVelocity = 5f;
            go.wander.wanderRadius = 2f;
            go.wander.wanderDistance = 4f;
            go.wander.wanderJitter = 1f;
            group.SetActive(true);

            GameObject force = Inactive("ForceZone");
            // The force zone sits at 0.6 of the half extents toward +x and -z: (18, 1, -18) on
            // PARK.
            force.transform.position = new Vector3(hx * 0.6f, 1f, -hz * 0.6f);
            BoxCollider zone = force.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(6f, 2f, 6f);
            ExternalForce ef = force.AddComponent<ExternalForce>();
            ef.isConstant = true;
            ef.force = new Vector3(0f, 0f, 30f);
            force.SetActive(true);

            GameObject crate = Inactive("Crate");
            crate.tag = "MapObject";
            // y 0.75 is half the crate's 1.5 height, so it rests on the ground top at 0.
            crate.transform.position = new Vector3(-hx * 0.6f, 0.75f, hz * 0.6f);
            crate.AddComponent<Rigidbody>().mass = 2f;
            crate.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
            Scenery scenery = crate.AddComponent<Scenery>();
            scenery.brokenForce = 25f;
            scenery.blockColor = new Color(0.6f, 0.4f, 0.2f);
            scenery.blockSize = 0.3f;
            scenery.blockCount = 6;
            Placeholders.Fill(scenery);
            crate.SetActive(true);

            GameObject loops = Inactive("LoopAudioManager");
            LoopAudioManager lam = loops.AddComponent<LoopAudioManager>();
            AudioSource birds = Placeholders.Child(loops.transform, "audio_Birds").AddComponent<AudioSource>();
            // 88200 mono samples at 44100 Hz make a two-second clip.
            birds.clip = AudioClip.Create("birds", 88200, 1, 44100, false);
            lam.loopAudios = new[] { new LoopAudio { minInterval = 3f, maxInterval = 8f, audioSource = birds } };
            loops.SetActive(true);

            // MapManager references the camera manager, gem parent and flag built above, so it has
            // to come after them.
            GameObject mapObj = Inactive("MapManager");
            MapManager mm = mapObj.AddComponent<MapManager>();
            mm.cameraManager = cm;
            mm.gems = gems;
            mm.flag = flagObj;
            mm.centerPosition = Vector3.zero;
            mm.brushPlayerPoints = new BrushPoint[4];
            for (int i = 0; i < 4; i++)
            {
                // i = 0 to 3 give the signs (-,-), (+,-), (-,+), (+,+) at 0.4 of the half extents,
                // ±12 on PARK. Yaw Atan2(-x, -z) turns each point toward the center: for (-12,
                // -12) it is 45 degrees, facing +x and +z. Weight 1 + i % 2 gives the +x points 2
                // and the -x points 1.
                float x = (i % 2 == 0 ? -1f : 1f) * hx * 0.4f, z = (i < 2 ? -1f : 1f) * hz * 0.4f;
                mm.brushPlayerPoints[i] = new BrushPoint
                {
                    position = new Vector3(x, 0.1f, z),
                    eulerAngles = new Vector3(0f, Mathf.Atan2(-x, -z) * Mathf.Rad2Deg, 0f),
                    radius = 3f,
                    weight = 1 + i % 2,
                };
            }
            // Item points: the center, halfway to each x edge and halfway toward -z, all 1 unit
            // up.
            mm.brushItemPoints = new[]
            {
                new Vector3(0f, 1f, 0f), new Vector3(-hx * 0.5f, 1f, 0f), new Vector3(hx * 0.5f, 1f, 0f), new Vector3(0f, 1f, -hz * 0.5f),
            };
            mapObj.SetActive(true);
        }

        /// <summary>A scene object made inactive, to be activated once filled.</summary>
        public static GameObject Inactive(string name)
        {
            GameObject go = new GameObject(name);
            // Deactivated before any component is added, so no Awake runs until the caller
            // activates it.
            go.SetActive(false);
            return go;
        }

        /// <summary>The tagged "Main Camera" child of a camera rig, as the camera managers of every map have it.</summary>
        public static Transform MainCamera(GameObject rig)
        {
            GameObject camObj = Placeholders.Child(rig.transform, "Main Camera");
            // The MainCamera tag is what Unity's Camera.main looks for.
            camObj.tag = "MainCamera";
            camObj.AddComponent<Camera>();
            return camObj.transform;
        }
    }
}
