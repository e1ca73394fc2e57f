/*
 * Builds the furniture side of the scene: an AudioManager with a silent clip for each
 * AudioClipType, the command, placing, scaling and rotation managers, and the shop menu.
 * PlacingObjects and ObjectSelecting receive the game camera, room root and layer masks. The shop
 * gets eight tab buttons, each paired with a hidden scroll panel and view, and ItemsSelection
 * receives the tab and view lists in matching order. Four of those views and three workshop
 * sub-views go into static fields that BuildRoom and BuildWorkshop read, so this must run before
 * them. A hidden shop-item template goes to FurnitureHolder with five tab names and their views.
 */
using System;
using System.Collections.Generic;
using Audio;
using GeneralSystems;
using GeneralSystems.Commands;
using Placing;
using RoomCreation;
using Scaling;
using UI;
using UI.ThemeSwitch;
using UI.UIMenus;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scene
    {
        public static GameObject WallsView;
        public static GameObject FloorsView;
        public static GameObject WindowViewsView;
        public static GameObject WorkshopView;
        public static GameObject WorkshopWallsView;
        public static GameObject WorkshopFloorsView;
        public static GameObject WorkshopFurnitureView;

        static partial void BuildFurniture()
        {
            var audio = Add<AudioSource>("audioManager");
            var clips = new List<AudioClip>();
            // Each clip is one sample on one channel at 44100 Hz, that is, silence. The list holds
            // one clip per enum value, in the order Enum.GetValues returns.
            foreach (AudioClipType type in Enum.GetValues(typeof(AudioClipType)))
                clips.Add(AudioClip.Create(type.ToString(), 1, 1, 44100, false));
            Set(Set(audio.gameObject.AddComponent<AudioManager>(), "audioSource", audio), "clips", clips);

            Add<CommandInvoker>("commandInvoker");
            Add<ObjectPlacer>("objectPlacer");
            Add<ScaleToolManager>("scaleToolManager");
            Add<RoomRotation>("roomRotation");

            var placing = Add<PlacingObjects>("placingObjects");
            Set(placing, "roomViewCamera", GameCamera);
            Set(placing, "defaultParent", RoomRoot);
            Set(placing, "redMaterial", new Material(Shader.Find("Standard")) { name = "red", color = Color.red });
            Set(placing, "additionalSurface", Mask("AditionalSurface"));
            Set(placing, "wallSurface", Mask("WallSurface"));
            Set(placing, "wallsColliders", Mask("Walls"));
            Set(placing, "floorMask", Mask("Floor"));
            // A public field assigned directly. NoFurniture is also the layer that BuildRoom puts
            // the outside ground on.
            placing.noFurnitureMask = Mask("NoFurniture");

            var selecting = Add<ObjectSelecting>("objectSelecting");
            // ObjectSelecting's mask covers both the Furniture and the Carpets layers.
            Set(Set(selecting, "roomViewCamera", GameCamera), "furnitureMask", Mask("Furniture", "Carpets"));

            Button("deleteButton", Ui).onClick.AddListener(placing.RemoveCurrentHoveringObjectFromUI);

            var leftMenu = Panel("leftMenu");
            var shopButtons = Panel("shopButtons", leftMenu);
            var groups = Panel("itemsGroups");
            // Zero scale keeps the group panel invisible even while active, and it is also
            // deactivated once the tabs are built.
            groups.localScale = Vector3.zero;
            var darkTab = new Color(0.3f, 0.3f, 0.35f, 1f);
            var tabs = new List<Button>();
            var views = new List<GameObject>();
            foreach (var name in new[] { "furniture", "decorations", "wallItems", "pets", "walls", "floors", "windowViews", "workshop" })
            {
                var tab = Button(name + "TabButton", shopButtons);
                // Three tabs per row, 80 units apart. tabs.Count is the index before this tab is
                // added, so tab 0 sits at (-280, 0), tab 2 at (-120, 0) and the last, tab 7, at
                // (-200, -160).
                tab.transform.localPosition = new Vector3(-280 + 80 * (tabs.Count % 3), -80 * (tabs.Count / 3), 0);
                Set(Set(tab.gameObject.AddComponent<ImageThemeColorSwitch>(), "defaultColor", Color.white), "darkThemeColor", darkTab);
                tabs.Add(tab);
                var scroll = Panel(name + "Scroll", groups);
                var view = Panel(name + "View", scroll).gameObject;
                // Scroll and view both start inactive.
                scroll.gameObject.SetActive(false);
                view.SetActive(false);
                views.Add(view);
            }
            groups.gameObject.SetActive(false);
            // These indices follow the name array above: 4 walls, 5 floors, 6 windowViews, 7
            // workshop. Reordering the array moves them.
            WallsView = views[4];
            FloorsView = views[5];
            WindowViewsView = views[6];
            WorkshopView = views[7];
            WorkshopWallsView = Panel("workshopWallsView", WorkshopView.transform).gameObject;
            WorkshopFloorsView = Panel("workshopFloorsView", WorkshopView.transform).gameObject;
            WorkshopFurnitureView = Panel("workshopFurnitureView", WorkshopView.transform).gameObject;

            var menu = leftMenu.gameObject.AddComponent<LeftUIMenu>();
            Set(menu, "shopButton", Button("shopButton", leftMenu));
            Set(menu, "bluePrintButton", Button("bluePrintButton", leftMenu));
            Set(menu, "buttonsParent", shopButtons);

            var selection = Add<ItemsSelection>("itemsSelection");
            // Tabs and views are parallel lists filled in the same loop, so tab i pairs with view
            // i.
            Set(Set(Set(selection, "buttons", tabs), "views", views), "groupsParent", groups.gameObject);
            Set(Set(selection, "normalButtonColor", Color.white), "activeButtonColor", new Color(0.6f, 0.8f, 1f, 1f));
            Set(Set(selection, "darkNormalButtonColor", darkTab), "darkActiveButtonColor", new Color(0.2f, 0.4f, 0.6f, 1f));

            var prefabs = Obj("furniturePrefabsUi", Ui);
            // The holder is deactivated so the item template below it isn't shown as a real shop
            // entry.
            prefabs.SetActive(false);
            var item = Button("menuItemFurniture", prefabs.transform);
            var itemScript = item.gameObject.AddComponent<MenuItemFurniture>();
            Set(Set(Set(itemScript, "rectTransform", item.transform), "itemButton", item), "icon", Image("furnitureIcon", item.transform));
            // Each badge starts inactive and is stored under a field with the same name as its
            // object.
            foreach (var name in new[] { "newIcon", "updatedIcon", "lockIcon" })
            {
                var mark = Image(name, item.transform).gameObject;
                mark.SetActive(false);
                Set(itemScript, name, mark);
            }

            var holder = Add<FurnitureHolder>("furnitureHolder");
            Set(holder, "tabs", new List<string> { "furniture", "decorations", "wallItems", "pets", "workshop" });
            // Paired by position with the tab names above. The workshop tab gets the workshop
            // furniture sub-view, not the workshop view itself.
            Set(holder, "views", new List<GameObject> { views[0], views[1], views[2], views[3], WorkshopFurnitureView });
            Set(holder, "menuItemFurniture", item.gameObject);
        }
    }
}
