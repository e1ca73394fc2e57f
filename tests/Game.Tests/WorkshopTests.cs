/*
 * Tests Workshop uploads and subscriptions through the game's UI and the folders under the test's
 * temporary root. Png writes a real 2 by 2 PNG, optionally padded with zero bytes to enlarge the
 * file. WriteItem lays out a subscribed item as an item.json with its tags, an icon and content
 * files. The subscription test builds the scene only after writing the items, because the game
 * reads the workshop folder while it builds.
 */
using System.IO;
using System.Linq;
using Furniture;
using GeneralSystems;
using Placing;
using Player;
using RoomCustomization;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WorkshopTests
    {
        private static string Png(string folder, string name, int padding = 0)
        {
            var path = Path.Combine(folder, name);
            // The padding appends zero bytes after the encoded image, so only the file size
            // changes.
            File.WriteAllBytes(path, new Texture2D(2, 2).EncodeToPNG().Concat(new byte[padding]).ToArray());
            return path;
        }

        private static string Text(TestGame game, string name) => game.Find(name).GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void TabsSwitchTheUploadViews()
        {
            using var game = new TestGame();
            game.Click("openWorkshopButton");
            game.Click("floorTabButton");
            Assert.Null(game.Find("wallpaperUploadView"));
            game.Click("wallpaperTabButton");
            Assert.Null(game.Find("floorUploadView"));
            // The label of the inactive tab turns gray.
            Assert.Equal(Color.gray, game.Find("floorTabButtonText").GetComponent<TextMeshProUGUI>().color);
        }

        [Fact]
        public void UploadNeedsATitleAndAnImageUnder1MbThenMakesAWorkshopItem()
        {
            using var game = new TestGame();
            game.Click("wallpaperTabButton");
            game.Click("wallpaperUploadButton");
            Assert.Equal("Enter a title", Text(game, "uploadErrorText"));
            EngineHost.Type("wallpaperTitleInput", "Tiles");
            // With no file queued, clicking the image button chooses nothing, so the next check
            // reports a missing image.
            game.Click("wallpaperImageButton");
            game.Click("wallpaperUploadButton");
            Assert.Equal("Upload an image", Text(game, "uploadErrorText"));
            // 1048576 bytes of padding push the file past 1 MB and trigger the size limit.
            EngineHost.QueueFile(Png(game.Folder, "big.png", 1048576));
            game.Click("wallpaperImageButton");
            game.Click("wallpaperUploadButton");
            Assert.Equal("The image must be less than 1 MB", Text(game, "uploadErrorText"));

            EngineHost.QueueFile(Png(game.Folder, "tiles.png"));
            game.Click("wallpaperImageButton");
            // The sliders set the tiling, which is read back from the item's .bin file as (2, 3).
            EngineHost.Slide("wallpaperXSlider", 2);
            EngineHost.Slide("wallpaperYSlider", 3);
            game.Click("wallpaperUploadButton");
            // The upload button stays disabled until the upload finishes a few frames later.
            Assert.False(game.Find("wallpaperUploadButton").GetComponent<Button>().interactable);
            game.Step(3);
            Assert.True(game.Find("wallpaperUploadButton").GetComponent<Button>().interactable);
            Assert.Equal("Item uploaded to the Workshop", Text(game, "uploadNotificationText"));
            var item = Path.Combine(game.Folder, "workshop", "1001");
            Assert.Contains("\"Wallpaper\"", File.ReadAllText(Path.Combine(item, "item.json")));
            var data = Directory.GetFiles(Path.Combine(item, "content"), "*.bin").Single();
            Assert.Equal(new Vector2(2, 3), Steam.Workshop.MaterialConverter.instance.BytesToVector2(File.ReadAllBytes(data)));
            Assert.True(SteamRemoteStorage.FileExists(Path.GetFileName(data)));
        }

        private static void WriteItem(TestGame game, int id, string tags, params (string name, string text)[] files)
        {
            var content = Directory.CreateDirectory(Path.Combine(game.Folder, "workshop", id.ToString(), "content")).FullName;
            // Comma-separated tags become a JSON string array, so "furniture,Carpet/Mouse pad"
            // gives two tags.
            File.WriteAllText(Path.Combine(content, "..", "item.json"), "{\"tags\":[\"" + tags.Replace(",", "\",\"") + "\"]}");
            Png(content, "icon.png");
            foreach (var (name, text) in files) File.WriteAllText(Path.Combine(content, name), text);
        }

        [Fact]
        public void SubscribedItemsJoinTheShopAndUnsubscribedOnesAreRemoved()
        {
            using var game = new TestGame(false);
            var tiling = "\0\0\0@\0\0@@"; // the floats 2 and 3
            WriteItem(game, 1, "Wallpaper", ("paper.bin", tiling));
            WriteItem(game, 2, "Floor", ("parquet.bin", tiling));
            // The rug mesh has three objects, each with its own material name. They are checked
            // below as a material named workshopEmission and as alphas of 0.5 and 0.05.
            WriteItem(game, 3, "furniture,Carpet/Mouse pad", ("rug.bin", ""),
                ("rug.obj", "v 0 0 0\nv 0.01 0 0\nv 0 0.01 0.01\no base\nusemtl EMISSION\nf 1 2 3\no glass\nusemtl TRANSPARENT_050\nf 3 2 1\no tint\nusemtl TRANSPARENT_5\nf 1 3 2\n"));
            // This item's mesh has a vertex but no face, and it is expected to be left out of the
            // shop.
            WriteItem(game, 4, "furniture", ("broken.bin", ""), ("broken.obj", "v 0 0 0\n"));
            WriteItem(game, 5, "Floor", ("bare.bin", tiling));
            // Item 5 keeps its tiling but loses its icon, and it still counts toward the 5/5
            // total.
            File.Delete(Path.Combine(game.Folder, "workshop", "5", "content", "icon.png"));
            Scene.Build();
            game.Wait(0.5f);

            Assert.Equal("Loading workshop items... 5/5", Text(game, "loadingWorkshopText"));
            // The Carpet category tag makes the rug placeable on the Floor layer alone.
            Assert.Equal(LayerMask.GetMask("Floor"), (int)Storage.GetObjectPlaceableSurfaces("rug"));
            var materials = Storage.GetObjectDefaultPrefab("rug").GetComponent<Renderer>().sharedMaterials;
            Assert.Equal("workshopEmission", materials[0].name);
            Assert.Equal(0.5f, materials[1].color.a);
            Assert.Equal(0.05f, materials[2].color.a);

            game.Click("playButton");
            game.Wait(0.5f);
            game.Click("workshopTabButton");
            game.Click("workshopWallItem1");
            game.ClickAt(new Vector3(0, 2, 1.9f));
            game.Click("workshopFloorItem1");
            Assert.True(FloorPainting.PaintingFloorsActive);
            // Two Floor items are written, so a second floor entry must be listed.
            Assert.NotNull(game.Find("workshopFloorItem2"));
            game.ClickAt(Vector3.zero);
            EngineHost.PressKey(KeyCode.Escape);
            game.Step();
            Assert.Null(game.Find("brokenItem"));
            Assert.Equal("rug", game.Take("workshop", "rug", Vector3.zero).GetComponent<FurniturePiece>().type);
            Assert.False(PlacingObjects.isHoveringObject);

            // Removing item 1's folder stands for unsubscribing. After the restart its copied
            // wallpaper files are gone, while the parquet floor paint and the placed rug come back
            // from the save.
            Directory.Delete(Path.Combine(game.Folder, "workshop", "1"), true);
            game.Restart();
            game.Wait(0.5f);
            Assert.False(Directory.Exists(Path.Combine(Application.dataPath, "Wallpapers", "Workshop", "paper")));
            Assert.False(File.Exists("WorkshopWallpapers/paper.bin"));
            Assert.True(File.Exists("WorkshopFloors/parquet.bin"));
            Assert.Equal("parquet", Scene.Room.Floors[0].GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal("rug", PlacingObjects.instance.SpawnedFurniture.Single().GetComponent<FurniturePiece>().type);
        }
    }
}
