/*
 * Builds the blueprint editor and the room itself. The editor is an 11 by 11 grid of
 * BlueprintPoint images centred on the blueprint panel, plus a hidden message popup with its
 * logger, a line drawer with a hidden line template, and the blueprint buttons. Wall, column and
 * floor-tile templates under a hidden holder go to RoomCreationManager with the room root and a
 * floor material. Then come the cameras, wall and floor painting, colour selection with RGB
 * sliders, and holders for wall, floor and window-view shop items, which use views stored by
 * BuildFurniture. MenuItem makes the hidden shop-item templates, and ItemName names each copy
 * after its place among its siblings.
 */
using BluePrint;
using CameraSystems;
using ColorSelection;
using Localization;
using RoomCreation;
using RoomCreation.Walls;
using RoomCreation.Walls.Coloring;
using RoomCustomization;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scene
    {
        public static RectTransform BlueprintPanel;
        public static RoomCreationManager Room;

        private const int BLUEPRINT_POINTS = 11;

        static partial void BuildRoom()
        {
            var blueprintUi = Panel("blueprintUI");
            BlueprintPanel = Panel("blueprintPanel", blueprintUi);
            BlueprintPanel.gameObject.SetActive(false);
            for (var x = 0; x < BLUEPRINT_POINTS; x++)
            {
                for (var y = 0; y < BLUEPRINT_POINTS; y++)
                {
                    var point = Image($"bpPoint_{x}_{y}", BlueprintPanel);
                    // Centres the grid: BLUEPRINT_POINTS / 2 is 5 in integer division, so indices
                    // 0 to 10 become offsets -5 to 5 metres, scaled by
                    // LineDrawer.PIXELS_PER_METER. bpPoint_5_5 sits at the centre.
                    point.rectTransform.anchoredPosition = new Vector2(x - BLUEPRINT_POINTS / 2, y - BLUEPRINT_POINTS / 2) * LineDrawer.PIXELS_PER_METER;
                    point.gameObject.AddComponent<BlueprintPoint>();
                }
            }
            var message = Image("blueprintMessage", BlueprintPanel);
            // The popup starts hidden by zero scale.
            message.transform.localScale = Vector3.zero;
            var logger = blueprintUi.gameObject.AddComponent<BlueprintMessageLogger>();
            Set(logger, "localization", blueprintUi.gameObject.AddComponent<BlueprintLocalization>());
            Set(logger, "popUpMessage", message);
            Set(logger, "text", Text("blueprintMessageText", message.transform));
            var linePrefab = Image("blueprintLinePrefab", BlueprintPanel);
            // Inactive, so the template line itself is never drawn.
            linePrefab.gameObject.SetActive(false);
            var drawer = blueprintUi.gameObject.AddComponent<LineDrawer>();
            Set(drawer, "messageLogger", logger);
            Set(drawer, "linePrefab", linePrefab);
            Set(drawer, "linesParent", Panel("blueprintLines", BlueprintPanel));
            var blueprint = blueprintUi.gameObject.AddComponent<BlueprintUI>();
            Set(blueprint, "blueprintPanel", BlueprintPanel.gameObject);
            Set(blueprint, "messageLogger", logger);
            foreach (var name in new[] { "buildButton", "deleteAllButton", "deleteFurnitureButton", "closeButton" })
                Set(blueprint, name, Button("blueprint" + char.ToUpper(name[0]) + name.Substring(1), BlueprintPanel));

            var prefabs = Obj("roomPrefabs");
            // An inactive holder, so the wall, column and floor templates never appear in the room
            // themselves.
            prefabs.SetActive(false);
            // The wall has two materials and one surface at index 0, which gets no
            // WallColorSurface. The column has three materials with colourable surfaces at 1 and
            // 2, and the floor tile has a single material.
            var wall = RoomPart("wallPrefab", prefabs.transform, "Walls", 2);
            RoomSurface("wallSurface", wall.transform, 0);
            var column = RoomPart("columnPrefab", prefabs.transform, "Walls", 3);
            RoomSurface("columnSurface1", column.transform, 1);
            RoomSurface("columnSurface2", column.transform, 2);
            var floorTile = RoomPart("floorTilePrefab", prefabs.transform, "Floor", 1);
            floorTile.AddComponent<BoxCollider>();
            // A thin box at the top of the tile's local space: centred at y 0.45 with height 0.1,
            // so it spans 0.4 to 0.5.
            Box("floorSurface", floorTile.transform, "FloorSurface", new Vector3(0, 0.45f, 0), new Vector3(1, 0.1f, 1));
            Room = Add<RoomCreationManager>("roomCreationManager");
            Set(Room, "wallPrefab", wall);
            Set(Room, "columnPrefab", column);
            Set(Room, "floorPrefab", floorTile);
            Set(Room, "roomParent", RoomRoot);
            Set(Room, "floorMaterial", Colored(new Color(0.8f, 0.7f, 0.55f)));
            Room.gameObject.AddComponent<WallsCollidersCreation>();
            // A 100 by 100 slab just below the room on the NoFurniture layer, the layer that
            // PlacingObjects receives as noFurnitureMask.
            Box("outsideGround", RoomRoot, "NoFurniture", new Vector3(0, -0.2f, 0), new Vector3(100, 0.1f, 100));

            // Only the game camera starts active; CameraManager gets both camera objects.
            BlueprintCamera.gameObject.SetActive(false);
            var cameras = Add<CameraManager>("cameraManager");
            Set(cameras, "blueprintCamera", BlueprintCamera.gameObject);
            Set(cameras, "gameCamera", GameCamera.gameObject);
            var cameraController = GameCamera.gameObject.AddComponent<CameraController>();
            Set(cameraController, "cam", GameCamera);
            Set(cameraController, "worldCanvasOverlayCam", OverlayCamera);
            Set(cameraController, "target", RoomRoot);

            Set(Set(Add<WallsPainting>("wallsPainting"), "cam", GameCamera), "walls", Mask("Walls"));
            Set(Set(Add<FloorPainting>("floorPainting"), "cam", GameCamera), "floor", Mask("Floor"));
            var colorSelection = Add<WallsColorSelection>("wallsColorSelection");
            Set(colorSelection, "walls", Mask("Walls"));
            Set(colorSelection, "furniture", Mask("Furniture"));
            Set(colorSelection, "wallSurfaceLayer", Mask("WallSurface"));
            var picker = Panel("colorPicker");
            picker.gameObject.SetActive(false);
            var colors = Add<ColorSelectionManager>("colorSelectionManager");
            Set(colors, "colorPicker", picker.gameObject);
            foreach (var name in new[] { "red", "green", "blue" })
                Set(colors, name + "Slider", Slider(name + "ColorSlider", picker));

            var holders = Add<WallsFloorsHolder>("wallsFloorsHolder");
            Set(holders, "wallView", WallsView);
            Set(holders, "floorView", FloorsView);
            // Wall and floor items are numbered from 1 and window views from 0, through ItemName.
            Set(holders, "menuItemWall", MenuItem<MenuItemWall>("menuItemWall", "wallItem", 1));
            Set(holders, "menuItemFloor", MenuItem<MenuItemFloor>("menuItemFloor", "floorItem", 1));
            var views = Add<WindowViewsHolder>("windowViewsHolder");
            Set(views, "windowsViewsView", WindowViewsView);
            Set(views, "menuItemWindowView", MenuItem<MenuItemWindowView>("menuItemWindowView", "windowView", 0));
        }

        /// <summary>
        /// Makes a mesh object on the given layer with the given number of material slots: slot 0
        /// is gray and the rest are white. A count below 1 fails at the first slot. Objects on the
        /// Walls layer also get a BaseWall pointed at their renderer.
        /// </summary>
        private static GameObject RoomPart(string name, Transform parent, string layer, int materials)
        {
            var part = Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
            part.layer = LayerMask.NameToLayer(layer);
            var rend = part.GetComponent<MeshRenderer>();
            var paint = new Material[materials];
            paint[0] = Colored(Color.gray);
            for (var i = 1; i < materials; i++) paint[i] = Colored(Color.white);
            rend.materials = paint;
            if (layer == "Walls") part.AddComponent<BaseWall>().rend = rend;
            return part;
        }

        /// <summary>
        /// Adds a WallSurface-layer collider box just past the part's -x side, spanning local x
        /// from -0.6 to -0.5. Only surfaces with an index above 0 get a WallColorSurface holding
        /// that index.
        /// </summary>
        private static void RoomSurface(string name, Transform wall, int materialIndex)
        {
            var surface = Box(name, wall, "WallSurface", new Vector3(-0.55f, 0, 0), new Vector3(0.1f, 1, 1));
            if (materialIndex > 0) Set(surface.AddComponent<WallColorSurface>(), "materialIndex", materialIndex);
        }

        /// <summary>
        /// Creates an object with only a collider, on the named layer, at the given local position
        /// and scale.
        /// </summary>
        private static GameObject Box(string name, Transform parent, string layer, Vector3 position, Vector3 scale)
        {
            var box = Obj(name, parent, typeof(BoxCollider));
            box.layer = LayerMask.NameToLayer(layer);
            box.transform.localPosition = position;
            box.transform.localScale = scale;
            return box;
        }

        /// <summary>
        /// Returns a new Standard-shader material in a solid colour on each call.
        /// </summary>
        private static Material Colored(Color color) => new Material(Shader.Find("Standard")) { color = color };

        /// <summary>
        /// Builds a shop-item template under its own inactive holder on the UI, wires it into T's
        /// fields, and gives it an ItemName with the given prefix and first id. Window-view items
        /// get no new-item badge; the other types get one that starts inactive. Returns the button
        /// object, which stays under the inactive holder.
        /// </summary>
        private static GameObject MenuItem<T>(string name, string itemName, int firstId) where T : Component
        {
            var prefabs = Obj(name + "Prefab", Ui);
            prefabs.SetActive(false);
            var item = Button(name, prefabs.transform);
            var naming = item.gameObject.AddComponent<ItemName>();
            naming.prefix = itemName;
            naming.firstId = firstId;
            var script = item.gameObject.AddComponent<T>();
            Set(script, "rectTransform", item.transform);
            Set(script, "itemButton", item);
            Set(script, "icon", Image(name + "Icon", item.transform));
            if (typeof(T) != typeof(MenuItemWindowView))
            {
                var newIcon = Image(name + "NewIcon", item.transform);
                newIcon.gameObject.SetActive(false);
                Set(script, "newIcon", newIcon.gameObject);
            }
            return item.gameObject;
        }

        /// <summary>
        /// Names each shop item after its id, so that the player can click it by name.
        /// </summary>
        private class ItemName : MonoBehaviour
        {
            public string prefix;
            public int firstId;

            /// <summary>
            /// Awake runs only once the object is active, so the template under its inactive holder
            /// keeps its name. An active copy is named from its sibling index: the third child with
            /// prefix wallItem and firstId 1 becomes wallItem3. The name is not updated if siblings
            /// move later.
            /// </summary>
            private void Awake()
            {
                for (var i = 0; i < transform.parent.childCount; i++)
                    if (transform.parent.GetChild(i) == transform) name = prefix + (i + firstId);
            }
        }
    }
}
