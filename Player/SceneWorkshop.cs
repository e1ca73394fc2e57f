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
        public static GameObject UploadError;
        public static GameObject UploadNotification;

        static partial void BuildWorkshop()
        {
            var workshop = Obj("steamWorkshop");
            workshop.AddComponent<SteamWorkshop>();
            workshop.AddComponent<MaterialConverter>();
            workshop.AddComponent<FurnitureSoGenerator>();
            workshop.AddComponent<WorkshopDownloader>();
            var lit = new Material(Shader.Find("Standard")) { name = "workshopBase" };
            var loader = workshop.AddComponent<ModelLoader>();
            Set(loader, "transparentMaterial", new Material(lit) { name = "workshopTransparent" });
            Set(loader, "emissionMaterial", new Material(lit) { name = "workshopEmission" });
            Set(workshop.AddComponent<WallpaperSoGenerator>(), "baseMaterial", lit);
            var walls = workshop.AddComponent<WorkshopWallsHolder>();
            Set(Set(walls, "wallView", WorkshopWallsView), "menuItemWall", MenuItem<MenuItemWall>("workshopMenuItemWall", "workshopWallItem", 1));
            var floors = workshop.AddComponent<WorkshopFloorsHolder>();
            Set(Set(floors, "floorView", WorkshopFloorsView), "menuItemFloor", MenuItem<MenuItemFloor>("workshopMenuItemFloor", "workshopFloorItem", 1));

            var loading = Text("loadingWorkshopText", Ui);
            loading.enabled = false;
            Set(loading.gameObject.AddComponent<LoadingWorkshopItemsUI>(), "textField", loading);

            var messages = WorkshopPanel.gameObject.AddComponent<UploadMessagesManager>();
            UploadError = UploadMessage("uploadError");
            UploadNotification = UploadMessage("uploadNotification");
            Set(Set(messages, "errorCanvasGroup", UploadError.GetComponent<CanvasGroup>()), "notificationCanvasGroup", UploadNotification.GetComponent<CanvasGroup>());

            var tabs = new List<WorkshopTabButton> { UploadTab("wallpaper", "Wallpaper"), UploadTab("floor", "Floor") };
            Set(Set(WorkshopPanel.gameObject.AddComponent<WorkshopUI>(), "inactiveColor", Color.gray), "allButtons", tabs);
        }

        private static GameObject UploadMessage(string name)
        {
            var message = Image(name, WorkshopPanel);
            message.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            var text = Text(name + "Text", message.transform).gameObject.AddComponent<UploadMessageText>();
            Set(text, "notification", name == "uploadNotification");
            return message.gameObject;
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
            foreach (var axis in new[] { "x", "y" })
            {
                var slider = Slider(name + axis.ToUpperInvariant() + "Slider", view);
                slider.minValue = 1;
                slider.maxValue = 10;
                slider.value = 1;
                Set(upload, axis + "Slider", slider);
            }
            Set(upload, "previewMaterial", new Material(Shader.Find("Standard")) { name = name + "Preview" });
            Set(upload, "red", Color.red);
            Set(upload, "idPathImage", Image(name + "IdPathImage", view));
            Set(upload, "tags", new List<string> { tag });

            var button = Button(name + "TabButton", WorkshopPanel);
            var tab = button.gameObject.AddComponent<WorkshopTabButton>();
            var label = button.GetComponentInChildren<TextMeshProUGUI>(true);
            label.text = tag;
            Set(Set(Set(tab, "button", button), "text", label), "view", view.gameObject);
            return tab;
        }
    }
}
