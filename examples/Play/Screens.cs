// The host's screen placeholders: how the blank children of a screen are arranged, and the few screens whose code needs more.
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.UI;

namespace Play
{
    /// <summary>
    /// Arranges a filled screen the way its names say it was built: lab_A_x, but_A_x, spr_A_x… go into the panel pan_A, con_A
    /// or gam_A; lab_X goes onto the button but_X; a few screens list the rest. Then the screens whose code needs more than
    /// blank children (tween lengths, animation events, tab names, shop items) get it.
    /// </summary>
    public static class Screens
    {
        static readonly string[] PanelPrefixes = { "pan_", "con_", "gam_" };

        /// <summary>Screen type → (panel, children) placed by hand where the names do not tell.</summary>
        static readonly Dictionary<Type, string[][]> Nesting = new Dictionary<Type, string[][]>
        {
            { typeof(UIGame), new[]
                {
                    new[] { "pan_Menu_Buttons", "but_Continue", "but_Control", "but_Exit" },
                    new[] { "pan_Menu_Countdown", "lab_Countdown" },
                    new[] { "pan_Guid", "but_Start" },
                    new[] { "but_Start", "lab_Guid_Button_Start" },
                    new[] { "gam_Time", "lab_Time" },
                    new[] { "gam_BestScore", "lab_BestScore" },
                } },
            { typeof(UIAngrySystem), new[]
                {
                    new[] { "pan_AngryOperation", "but_LeftClick", "but_RightClick", "lab_ClickNumber", "lab_Time", "lab_Tips",
                            "pb_CountdownProgressBar", "tran_AngryBox", "par_Click" },
                } },
            { typeof(UIResult), new[]
                {
                    new[] { "pan_GetGoldBox", "but_PlayAd" },
                    new[] { "pan_BuyCarBox", "but_CarBox" },
                    new[] { "pan_NewBestScore", "but_Back" },
                } },
            { typeof(UISettings), new[]
                {
                    new[] { "con_Settings", "but_Sound", "but_Help", "but_Shadow", "but_Control", "but_About", "but_GiftCode",
                            "pop_Language", "lab_Language", "lab_PopList" },
                } },
            { typeof(UIStart), new[] { new[] { "con_Rewards", "but_Rewards" } } },
            { typeof(UICarBox), new[]
                {
                    new[] { "pan_Main", "but_Buy", "but_BuyHide", "lab_Price" },
                    new[] { "pan_Get", "lab_CarName" },
                } },
            { typeof(UIShopCar), new[] { new[] { "gam_Get", "lab_Get" } } },
        };

        /// <summary>Registers the work of the screens that need more than the generic fill.</summary>
        public static void RegisterFixups()
        {
            Online.RegisterFixups();
            // The title stays up for its tween before the match starts.
            Placeholders.SetFixup(typeof(UITitle), c =>
            {
                UITitle t = (UITitle)c;
                t.tween.gameObject.AddComponent<TweenPosition>().duration = 1.5f;
            });
            // A kill tip flies to the score for its tween, then counts.
            Placeholders.SetFixup(typeof(UIKillTips), c =>
            {
                UIKillTips k = (UIKillTips)c;
                k.playTween.tweenTarget = k.tween.gameObject;
                k.tween.duration = 0.8f;
            });
            // Expression bubbles and item tips stay up over the car for their tween, then go.
            Placeholders.SetFixup(typeof(UIBubble), c => ((UIBubble)c).playTween.gameObject.AddComponent<TweenPosition>().duration = 1.5f);
            Placeholders.SetFixup(typeof(UIItemTips), c => ((UIItemTips)c).playTween.gameObject.AddComponent<TweenPosition>().duration = 1.5f);
            // The ranking tabs are told apart by their object names, and each has a sprite and a button.
            Placeholders.SetPrefill(typeof(UIRanklist), c =>
            {
                UIRanklist r = (UIRanklist)c;
                string[] tabs = { "but_endlessmode", "but_destroymode", "but_collectionmode", "but_occupymode" };
                r.but_GameModes = new GameObject[tabs.Length];
                for (int i = 0; i < tabs.Length; i++)
                {
                    r.but_GameModes[i] = Placeholders.Child(c.transform, tabs[i]);
                    r.but_GameModes[i].AddComponent<UISprite>();
                    r.but_GameModes[i].AddComponent<UIButton>();
                }
            });
            // Shop rows: the two gold packs and one row per car.
            Placeholders.SetPrefill(typeof(UIShop), c =>
            {
                UIShop s = (UIShop)c;
                string[] golds = { "gold500", "gold1000" };
                s.ui_ShopGolds = new UIShopGold[golds.Length];
                for (int i = 0; i < golds.Length; i++)
                {
                    s.ui_ShopGolds[i] = Placeholders.Child(c.transform, "ui_ShopGold_" + i).AddComponent<UIShopGold>();
                    s.ui_ShopGolds[i].productID = golds[i];
                    Placeholders.Fill(s.ui_ShopGolds[i]);
                }
                s.ui_ShopCars = new UIShopCar[3];
                for (int i = 0; i < 3; i++)
                {
                    s.ui_ShopCars[i] = Placeholders.Child(c.transform, "ui_ShopCar_" + (i + 1)).AddComponent<UIShopCar>();
                    s.ui_ShopCars[i].id = i + 1;
                    Placeholders.Fill(s.ui_ShopCars[i]);
                    Layout(s.ui_ShopCars[i].gameObject, typeof(UIShopCar));
                }
                // The store's catalog, as the publisher set it up: gold packs are used up, cars kept.
                Services.StoreService.SetProduct(golds[0], "$0.99", true);
                Services.StoreService.SetProduct(golds[1], "$1.99", true);
                for (int i = 1; i <= 3; i++) Services.StoreService.SetProduct("car" + i, "$2.99", false);
            });
            // Each tab shows its own rows.
            Placeholders.SetFixup(typeof(UIShop), c =>
            {
                UIShop s = (UIShop)c;
                foreach (UIShopGold g in s.ui_ShopGolds) g.transform.SetParent(s.panel_Gold.transform, false);
                foreach (UIShopCar r in s.ui_ShopCars) r.transform.SetParent(s.panel_Car.transform, false);
            });
            // A duplicate's fragment flies to the counter for its tween before it counts.
            Placeholders.SetFixup(typeof(UIDebris), c =>
            {
                UIDebris d = (UIDebris)c;
                d.playTween.tweenTarget = d.tweenPosition.gameObject;
                d.tweenPosition.duration = 0.8f;
            });
            // The boxes open by an animation whose last frame sends OpenAnimationFinished to the object's event script.
            Placeholders.SetFixup(typeof(UIGoldBox), c =>
            {
                UIGoldBox b = (UIGoldBox)c;
                AddBoxClips(b.ani_GoldBox);
                b.ani_GoldBox.gameObject.AddComponent<AnimationEventGoldBox>().uiGoldBox = b;
            });
            Placeholders.SetFixup(typeof(UICarBox), c =>
            {
                UICarBox b = (UICarBox)c;
                AddBoxClips(b.ani_CarBox);
                b.ani_CarBox.gameObject.AddComponent<AnimationEventCarBox>().uiCarBox = b;
            });
            // The car carousel shows the three cars.
            Placeholders.SetFixup(typeof(ScrollView3D), c =>
            {
                ScrollView3D v = (ScrollView3D)c;
                v.showCarIdListModel.ids = new[] { 1, 2, 3 };
                v.width = 4f;
                v.rotateSpeed = 30f;
                v.smoothDrag = 5f;
                v.smoothRebound = 5f;
                v.smoothScale = 5f;
                v.scale = new Vector3(1.5f, 1.5f, 1.5f);
                // The NGUI 3D camera is orthographic: 16 world units across the screen, so a car slot is 320 pixels.
                v.viewCamera.orthographic = true;
                v.viewCamera.orthographicSize = 4.5f;
            });
            Placeholders.SetFixup(typeof(UISettings), c =>
            {
                ((UISettings)c).pop_Language.items = new List<string> { "ENGLISH", "中文" };
            });
            Lan.RegisterFixups();
        }

        static void AddBoxClips(Animator animator)
        {
            animator.AddClip("create", 0.5f);
            animator.AddClip("open", 1f, (1f, "OpenAnimationFinished"));
        }

        /// <summary>Puts the blank children of a filled screen into the panels and buttons their names point at.</summary>
        public static void Layout(GameObject screen, Type type)
        {
            Transform root = screen.transform;
            List<Transform> children = new List<Transform>();
            for (int i = 0; i < root.childCount; i++) children.Add(root.GetChild(i));

            foreach (Transform c in children)
            {
                string[] parts = c.name.Split('_');
                if (parts.Length < 3) continue;
                foreach (string prefix in PanelPrefixes)
                {
                    Transform panel = root.Find(prefix + parts[1]);
                    if (panel != null && panel != c)
                    {
                        c.SetParent(panel, false);
                        break;
                    }
                }
            }

            string[][] table;
            if (Nesting.TryGetValue(type, out table))
                foreach (string[] row in table)
                {
                    Transform parent = Deep(root, row[0]);
                    if (parent == null) continue;
                    for (int i = 1; i < row.Length; i++)
                    {
                        Transform c = Deep(root, row[i]);
                        if (c != null && c != parent) c.SetParent(parent, false);
                    }
                }

            foreach (Transform c in children)
            {
                if (!c.name.StartsWith("lab_") || c.parent != root) continue;
                Transform button = Deep(root, "but_" + c.name.Substring(4));
                if (button != null) c.SetParent(button, false);
            }
        }

        /// <summary>The first object of that name under t (depth first).</summary>
        static Transform Deep(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c.name == name) return c;
                Transform d = Deep(c, name);
                if (d != null) return d;
            }
            return null;
        }
    }
}
