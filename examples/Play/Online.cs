// The host's online-play part: the network scenes (lobby, room, one match scene per map), the network prefabs and the
// screen work the online screens need.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using TNet;
using ELROREL.UI;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Game;
using Assets.Game.Scripts.TNetGame.Game.Player;
using Assets.Game.Scripts.TNetGame.Room;
using Assets.Game.Scripts.UI.TNetGame;

namespace Play
{
    /// <summary>
    /// Online play as the editor would have set it up: the scene "tnet-lobby" (the lobby script with its lobby client, whose
    /// port is TNET_LOBBY_PORT or 5129), "tnet-room" (the room script, a scene network object), each map's tnetSceneName (ground,
    /// boundary, camera rig, spawn points and the match script), and the prefabs "TNetGame/roomplayer" and
    /// "TNetGame/Car/&lt;path_TNet&gt;" that TNManager.Instantiate loads.
    /// </summary>
    public static class Online
    {
        /// <summary>Script fields that point at the live scene objects the code hands them (never made by the fill).</summary>
        static readonly string[] LiveFields = { "lobby", "room", "game", "tnetPlayer", "uiRoom", "uiTNetGame", "showCar" };

        /// <summary>Registers the work of the online screens and prefabs (before they are made).</summary>
        public static void RegisterFixups()
        {
            foreach (Type t in new[] { typeof(UITNetLobby), typeof(UITNetJoinRoomButton), typeof(UITNetRoom), typeof(UITNetRoomPlayer),
                typeof(UITNetSelectCar), typeof(UITNetGame), typeof(UITNetGamePlayer), typeof(UITNetBuffTips), typeof(TNetDirectionArrow) })
                Placeholders.SetFixup(t, ClearLiveFields);

            // The lobby lists one join button per room.
            Placeholders.SetPrefill(typeof(UITNetLobby), c =>
                ((UITNetLobby)c).prefab_JoinRoomButton = Placeholders.Prefab("but_JoinRoom", typeof(UITNetJoinRoomButton)));
            // Four player places (slots 1 to 4) and the two menus, whose items are named by value: mode 0/1, map id.
            Placeholders.SetPrefill(typeof(UITNetRoom), c =>
            {
                UITNetRoom r = (UITNetRoom)c;
                r.ui_RoomPlayers = new UITNetRoomPlayer[4];
                for (int i = 0; i < 4; i++)
                {
                    r.ui_RoomPlayers[i] = Placeholders.Child(c.transform, "ui_RoomPlayer_" + (i + 1)).AddComponent<UITNetRoomPlayer>();
                    r.ui_RoomPlayers[i].slot = i + 1;
                    Placeholders.Fill(r.ui_RoomPlayers[i]);
                    // Side by side, clear of the buttons.
                    r.ui_RoomPlayers[i].showPoint.localPosition = new Vector3(-450f + 300f * i, -200f, 0f);
                }
                r.menu_GameMode = Menu(c.transform, "menu_GameMode", "0", "1");
                r.menu_GameScene = Menu(c.transform, "menu_GameScene", "1", "2");
            });
            // The match screen's tips are the online ones; its edges frame a 1280x720 screen.
            Placeholders.SetPrefill(typeof(UITNetGame), c =>
            {
                UITNetGame g = (UITNetGame)c;
                g.prefab_UIKillTips = Placeholders.SharedPrefab("UITNetKillTips", typeof(UITNetKillTips));
                g.prefab_UIBuffTips = Placeholders.SharedPrefab("UITNetBuffTips", typeof(UITNetBuffTips));
            });
            Placeholders.SetFixup(typeof(UITNetGame), c =>
            {
                ClearLiveFields(c);
                UITNetGame g = (UITNetGame)c;
                g.up.localPosition = new Vector3(0f, 360f, 0f);
                g.down.localPosition = new Vector3(0f, -360f, 0f);
                g.left.localPosition = new Vector3(-640f, 0f, 0f);
                g.right.localPosition = new Vector3(640f, 0f, 0f);
            });
            // "TIME OVER!" stays up for its tween before the results.
            Placeholders.SetFixup(typeof(UITNetTimeOver), c =>
            {
                UITNetTimeOver o = (UITNetTimeOver)c;
                o.playTween.tweenTarget = Placeholders.Child(c.transform, "tween");
                o.playTween.tweenTarget.AddComponent<TweenPosition>().duration = 2f;
            });
        }

        /// <summary>Registers the scenes and the network prefabs.</summary>
        public static void RegisterScenes((int id, string name, string scene, string tnetScene, Vector3 ground)[] maps,
            (int id, string name, int stars, int debris, Color color)[] cars)
        {
            Engine.RegisterScene("tnet-lobby", BuildLobby);
            Engine.RegisterScene("tnet-room", BuildRoom);
            foreach (var m in maps)
            {
                Vector3 ground = m.ground;
                Engine.RegisterScene(m.tnetScene, () => BuildMatch(ground));
            }

            GameObject roomPlayer = Engine.NewPrefab("roomplayer");
            roomPlayer.AddComponent<TNetRoomPlayer>();
            Resources.Register("TNetGame/roomplayer", roomPlayer);

            foreach (var c in cars)
                Resources.Register("TNetGame/Car/" + c.name, NetworkCar(c.name, c.color));
        }

        /// <summary>The online car: the car of the single-player game with the network player script and its ground and
        /// boundary sensor.</summary>
        static GameObject NetworkCar(string name, Color color)
        {
            GameObject car = World.Car(name, color);
            GameObject sensor = car.transform.Find("triggerpoint").gameObject;
            Object.DestroyImmediate(sensor.GetComponent<Assets.Game.Scripts.Player.TriggerPoint>());
            sensor.AddComponent<TNetTriggerPoint>();
            car.AddComponent<TNetPlayer>();
            return car;
        }

        static void BuildLobby()
        {
            GameObject lobby = World.Inactive("TNetLobbyManager");
            lobby.AddComponent<TNetLobbyManager>();
            lobby.AddComponent<TNTcpLobbyClient>().remotePort = TNLobbyClient.DefaultPort();
            lobby.SetActive(true);
        }

        static void BuildRoom()
        {
            GameObject room = World.Inactive("TNetRoomManager");
            room.AddComponent<TNetRoomManager>();
            room.SetActive(true);
        }

        /// <summary>A match scene: ground tagged Ground, a Boundary trigger below, the camera rig, and the map's points: spawn
        /// points 1 and 2 (and 3 and 4 mirrored) face each other on the x axis, the second near the edge.</summary>
        static void BuildMatch(Vector3 groundSize)
        {
            float hx = groundSize.x * 0.5f, hz = groundSize.z * 0.5f;

            World.GroundAndBoundary(groundSize);

            GameObject rig = World.Inactive("TNetCameraManager");
            TNetCameraManager cm = rig.AddComponent<TNetCameraManager>();
            cm.mainCamera = World.MainCamera(rig);
            cm.cameraFollowHeightLimited = 5f;
            rig.SetActive(true);

            GameObject mapObj = World.Inactive("TNetMapManager");
            TNetMapManager mm = mapObj.AddComponent<TNetMapManager>();
            mm.centerPoint = Point(Vector3.zero, 0f, 1);
            float near = hx * 0.2f, edge = hx - 4f;
            mm.playerBuildPoints = new[]
            {
                Point(new Vector3(near, 0f, 0f), 90f, 2), Point(new Vector3(edge, 0f, 0f), -90f, 1),
                Point(new Vector3(-near, 0f, 0f), -90f, 2), Point(new Vector3(-edge, 0f, 0f), 90f, 1),
            };
            mm.itemBuildPoints = new[]
            {
                Point(new Vector3(0f, 1f, hz * 0.5f), 0f, 1), Point(new Vector3(0f, 1f, -hz * 0.5f), 0f, 1),
                Point(new Vector3(hx * 0.5f, 1f, hz * 0.5f), 0f, 1), Point(new Vector3(-hx * 0.5f, 1f, -hz * 0.5f), 0f, 1),
            };
            mapObj.SetActive(true);

            GameObject game = World.Inactive("TNetGameManager");
            TNetGameManager gm = game.AddComponent<TNetGameManager>();
            gm.mapManager = mm;
            gm.cameraManager = cm;
            game.SetActive(true);
        }

        static PositionPoint Point(Vector3 position, float yaw, int weight)
        {
            return new PositionPoint { position = position, angle = new Vector3(0f, yaw, 0f), radius = 2f, weight = weight };
        }

        /// <summary>A drop-down menu whose items are named by their values.</summary>
        static MyMenu Menu(Transform parent, string name, params string[] values)
        {
            GameObject go = Placeholders.Child(parent, name);
            MyMenu menu = go.AddComponent<MyMenu>();
            menu.myLabel = Placeholders.Child(go.transform, "myLabel").AddComponent<UILabel>();
            menu.items = new MyMenuItem[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                menu.items[i] = Placeholders.Child(go.transform, values[i]).AddComponent<MyMenuItem>();
                menu.items[i].myLabel = Placeholders.Child(menu.items[i].transform, "myLabel").AddComponent<UILabel>();
            }
            return menu;
        }

        /// <summary>Drops what the fill made for the fields that the code sets to live objects.</summary>
        static void ClearLiveFields(Component c)
        {
            foreach (string name in LiveFields)
            {
                FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
                Component made = f == null ? null : f.GetValue(c) as Component;
                if (made == null || made.gameObject == c.gameObject) continue;
                if (made.transform.IsChildOf(c.transform)) Object.DestroyImmediate(made.gameObject);
                f.SetValue(c, null);
            }
        }
    }
}
