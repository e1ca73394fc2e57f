/*
 * Builds the workshop side of the scene. One root object carries SteamWorkshop, MaterialConverter,
 * FurnitureSoGenerator and WorkshopDownloader, then a ModelLoader, a wallpaper generator, and the
 * workshop wall and floor holders. Those holders use the sub-views from BuildFurniture and their
 * own hidden item templates. A disabled loading text, two upload messages at zero alpha, and
 * wallpaper and floor upload tabs are added to the workshop panel made by BuildMenu. UploadTab
 * builds each tab's view with inputs, buttons, a preview image and X and Y sliders, and returns
 * the tab that WorkshopUI gets in its list.
 */
using System.Collections.Generic;
using Steam.Workshop;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scene
    {
        static partial void BuildWorkshop()
        {
            // A root object with no parent, created with four components at once.
            var workshop = Obj("steamWorkshop", null, typeof(SteamWorkshop), typeof(MaterialConverter), typeof(FurnitureSoGenerator), typeof(WorkshopDownloader));
            var lit = new Material(Shader.Find("Standard"));
            var loader = workshop.AddComponent<ModelLoader>();
            // Material(Material) copies the lit material, so the transparent and emission
            // materials are separate named copies, and the original serves as the wallpaper base.
            Set(loader, "transparentMaterial", new Material(lit) { name = "workshopTransparent" });
            Set(loader, "emissionMaterial", new Material(lit) { name = "workshopEmission" });
            Set(workshop.AddComponent<WallpaperSoGenerator>(), "baseMaterial", lit);
            Set(Set(workshop.AddComponent<WorkshopWallsHolder>(), "wallView", WorkshopWallsView), "menuItemWall", MenuItem<MenuItemWall>("workshopMenuItemWall", "workshopWallItem", 1));
            Set(Set(workshop.AddComponent<WorkshopFloorsHolder>(), "floorView", WorkshopFloorsView), "menuItemFloor", MenuItem<MenuItemFloor>("workshopMenuItemFloor", "workshopFloorItem", 1));

            var loading = Text("loadingWorkshopText", Ui);
            // The text component starts disabled, and LoadingWorkshopItemsUI gets it as its text
            // field.
            loading.enabled = false;
            Set(loading.gameObject.AddComponent<LoadingWorkshopItemsUI>(), "textField", loading);

            var messages = WorkshopPanel.gameObject.AddComponent<UploadMessagesManager>();
            // The flag passed to UploadMessage is false for the error message and true for the
            // notification.
            Set(Set(messages, "errorCanvasGroup", UploadMessage("uploadError", false)), "notificationCanvasGroup", UploadMessage("uploadNotification", true));

            var tabs = new List<WorkshopTabButton> { UploadTab("wallpaper", "Wallpaper"), UploadTab("floor", "Floor") };
            Set(Set(WorkshopPanel.gameObject.AddComponent<WorkshopUI>(), "inactiveColor", Color.gray), "allButtons", tabs);
        }

        /// <summary>
        /// Makes an image with a child text carrying the notification flag, under a CanvasGroup at
        /// alpha 0 so it starts invisible, and returns the group.
        /// </summary>
        private static CanvasGroup UploadMessage(string name, bool notification)
        {
            var message = Image(name, WorkshopPanel);
            Set(Text(name + "Text", message.transform).gameObject.AddComponent<UploadMessageText>(), "notification", notification);
            var group = message.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0;
            return group;
        }

        private static WorkshopTabButton UploadTab(string name, string tag)
        {
            var view = Panel(name + "UploadView", WorkshopPanel);
            var upload = view.gameObject.AddComponent<MaterialsUploadUI>();
            Set(upload, "workshopTitle", Input(name + "TitleInput", view));
            Set(upload, "workshopDescription", Input(name + "DescriptionInput", view));
            Set(upload, "uploadImage", Button(name + "ImageButton", view));
            Set(upload, "uploadToWorkshop", Button(name + "UploadButton", view));
            Set(upload, "textureImages", new List<Image> { Image(name + "PreviewImage", view) });
            // Creates the X and Y sliders, such as wallpaperXSlider, each ranging 1 to 10 and
            // starting at 1, stored in fields xSlider and ySlider.
            foreach (var axis in new[] { "x", "y" })
            {
                var slider = Slider(name + axis.ToUpperInvariant() + "Slider", view);
                slider.minValue = 1;
                slider.maxValue = 10;
                slider.value = 1;
                Set(upload, axis + "Slider", slider);
            }
            Set(upload, "previewMaterial", new Material(Shader.Find("Standard")));
            Set(upload, "red", Color.red);
            Set(upload, "idPathImage", Image(name + "IdPathImage", view));
            // The tag is both the upload's only tag and the tab's label text.
            Set(upload, "tags", new List<string> { tag });

            var button = Button(name + "TabButton", WorkshopPanel);
            var tab = button.gameObject.AddComponent<WorkshopTabButton>();
            // Searches inactive children too when picking up the button's label.
            var label = button.GetComponentInChildren<TextMeshProUGUI>(true);
            label.text = tag;
            Set(Set(Set(tab, "button", button), "text", label), "view", view.gameObject);
            return tab;
        }
    }
}
