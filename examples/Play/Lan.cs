// The host's LAN part: each car's prefab_LAN, the LAN screens' placeholders, and the scenes "lobby" and "lan-map1".
using System;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Assets.Game.Scripts;
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.LANGame.Hook;
using Assets.Game.Scripts.LANGame.LANMap;
using Assets.Game.Scripts.LANGame.LANMap.LANMapExtend;
using Assets.Game.Scripts.LANGame.LANPlayer;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.Moudel;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.UI;

namespace Play
{
    /// <summary>
    /// LAN play as the editor would have set it up. "lobby" holds the network manager (LANNetwork, with its discovery)
    /// and the lobby module; "lan-map1" is the play scene: ground, boundary, camera rig, spawn points, a breakable crate,
    /// a force zone and the game manager. The TCP port is LAN_PORT (default 7777), the match length in seconds
    /// LAN_GAME_TIME (default 180).
    /// </summary>
    public static class Lan
    {
        public const string LobbyScene = "lobby";
        public const string PlayScene = "lan-map1";

        /// <summary>The LAN twin of a car: the same body, networked (owner-driven), with the LAN trigger point.</summary>
        public static GameObject Car(string name, Color color)
        {
            GameObject car = World.Car(name + "_LAN", color);
            Transform sensor = car.transform.Find("triggerpoint");
            Object.DestroyImmediate(sensor.GetComponent<TriggerPoint>());
            car.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
            LANPlayerObject player = car.AddComponent<LANPlayerObject>();
            sensor.gameObject.AddComponent<LANTriggerPoint>().playerObject = player;
            return car;
        }

        /// <summary>The LAN screens: four lobby slots and result rows, a list block that is a UILANBlock, edge anchors.</summary>
        public static void RegisterFixups()
        {
            Placeholders.SetPrefill(typeof(UILAN), c =>
            {
                ((UILAN)c).pre_Block = Placeholders.SharedPrefab("UILANBlock", typeof(UILANBlock));
            });
            Placeholders.SetPrefill(typeof(UILANLobby), c =>
            {
                UILANLobby l = (UILANLobby)c;
                l.players = Rows<UILANLobbyPlayer>(c, "players");
                foreach (UILANLobbyPlayer p in l.players) Placeholders.Fill(p);
            });
            Placeholders.SetPrefill(typeof(UILANGame), c =>
            {
                UILANGame g = (UILANGame)c;
                g.lab_Numbers = Rows<UILabel>(c, "lab_Number");
                g.lab_Nicknames = Rows<UILabel>(c, "lab_Nickname");
                g.lab_Scores = Rows<UILabel>(c, "lab_Score");
                for (int i = 0; i < 4; i++) g.lab_Numbers[i].text = (i + 1).ToString();
            });
            Placeholders.SetFixup(typeof(UILANGame), c =>
            {
                UILANGame g = (UILANGame)c;
                g.left.localPosition = new Vector3(-600f, 0f, 0f);
                g.right.localPosition = new Vector3(600f, 0f, 0f);
                g.up.localPosition = new Vector3(0f, 320f, 0f);
                g.bottom.localPosition = new Vector3(0f, -320f, 0f);
            });
            // A marker's screen and player are given by UILANGame.CreateUILANPlayer, not made with it.
            Placeholders.SetFixup(typeof(UILANPlayer), c =>
            {
                UILANPlayer m = (UILANPlayer)c;
                Object.DestroyImmediate(m.uiLANGame.gameObject);
                Object.DestroyImmediate(m.playerObject.gameObject);
            });
            Placeholders.SetPrefill(typeof(UILANResult), c =>
            {
                UILANResult r = (UILANResult)c;
                r.gam_Arrows = new GameObject[4];
                for (int i = 0; i < 4; i++) r.gam_Arrows[i] = Placeholders.Child(c.transform, "gam_Arrow_" + i);
                r.lab_Nicknames = Rows<UILabel>(c, "lab_Nickname");
                r.lab_Scores = Rows<UILabel>(c, "lab_Score");
            });
        }

        static T[] Rows<T>(Component screen, string name) where T : Component
        {
            T[] rows = new T[4];
            for (int i = 0; i < rows.Length; i++) rows[i] = Placeholders.Child(screen.transform, name + "_" + i).AddComponent<T>();
            return rows;
        }

        public static void RegisterScenes()
        {
            Engine.RegisterScene(LobbyScene, BuildLobby);
            Engine.RegisterScene(PlayScene, BuildPlay);
        }

        static int Setting(string name, int value)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out v) && v > 0 ? v : value;
        }

        /// <summary>The network manager first (a later lobby keeps the first one), then the lobby module that opens UILAN.</summary>
        static void BuildLobby()
        {
            GameObject net = World.Inactive("LANNetwork");
            net.AddComponent<DiscoveryHook>();
            LANNetwork n = net.AddComponent<LANNetwork>();
            n.discovery = net.AddComponent<LANDiscovery>();
            n.networkPort = Setting("LAN_PORT", 7777);
            n.lobbyScene = LobbyScene;
            n.playScene = PlayScene;
            n.minPlayers = 2;
            n.lobbyPlayerPrefab = LobbyPlayer();
            foreach (CarModel cm in GlobalRes.Instance.CarModels) n.spawnPrefabs.Add(cm.prefab_LAN);
            net.SetActive(true);

            GameObject lobby = World.Inactive("LobbyMoudel");
            lobby.AddComponent<LobbyMoudel>();
            lobby.SetActive(true);
        }

        static LANLobbyPlayer _lobbyPlayer;

        /// <summary>The lobby player prefab, made once (its copies find it by its name on every peer).</summary>
        static LANLobbyPlayer LobbyPlayer()
        {
            if (_lobbyPlayer == null) _lobbyPlayer = Engine.NewPrefab("LANLobbyPlayer").AddComponent<LANLobbyPlayer>();
            return _lobbyPlayer;
        }

        static void BuildPlay()
        {
            Vector3 size = new Vector3(20f, 2f, 20f);
            World.GroundAndBoundary(size);

            GameObject rig = World.Inactive("LANMainCamera");
            rig.transform.position = new Vector3(0f, 25f, -15f);
            LANMainCamera lmc = rig.AddComponent<LANMainCamera>();
            lmc.mainCamera = World.MainCamera(rig);
            lmc.cameraFollowHeightLimited = 5f;
            rig.SetActive(true);

            GameObject crate = World.Inactive("Crate");
            crate.tag = "MapObject";
            crate.transform.position = new Vector3(-6f, 0.75f, 6f);
            crate.AddComponent<Rigidbody>().mass = 2f;
            crate.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
            LANSceneObject scenery = crate.AddComponent<LANSceneObject>();
            scenery.brokenForce = 25f;
            scenery.blockColor = new Color(0.6f, 0.4f, 0.2f);
            scenery.blockSize = 0.3f;
            scenery.blockCount = 6;
            Placeholders.Fill(scenery);
            crate.SetActive(true);

            GameObject force = World.Inactive("ForceZone");
            force.transform.position = new Vector3(6f, 1f, -6f);
            BoxCollider zone = force.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(6f, 2f, 6f);
            LANExternalForce ef = force.AddComponent<LANExternalForce>();
            ef.force = new Vector3(0f, 0f, 30f);
            force.SetActive(true);

            GameObject gm = World.Inactive("LANGameManager");
            gm.AddComponent<LANGameManager>().gameTime = Setting("LAN_GAME_TIME", 180);
            gm.SetActive(true);

            GameObject mapObj = World.Inactive("LANMapManager");
            LANMapManager mm = mapObj.AddComponent<LANMapManager>();
            mm.lanMainCamera = lmc;
            mm.brushPlayerPoints = new BrushPoint[4];
            // Facing the centre: slots 0 and 1 face each other along z, slots 2 and 3 along x.
            for (int i = 0; i < 4; i++)
            {
                float d = i % 2 == 0 ? -6f : 6f, x = i < 2 ? 0f : d, z = i < 2 ? d : 0f;
                mm.brushPlayerPoints[i] = new BrushPoint { position = new Vector3(x, 0.1f, z), eulerAngles = new Vector3(0f, Mathf.Atan2(-x, -z) * Mathf.Rad2Deg, 0f) };
            }
            mapObj.SetActive(true);
        }
    }
}
