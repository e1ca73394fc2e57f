/*
 * Lets the player turn a local image into a Steam Workshop material: pick a file, preview it with
 * adjustable tiling, then upload it with a title, description and tags. Picking an image stores
 * its path and loads it into the upload button's sprite and into previewMaterial, which each
 * listed preview Image then uses. The X and Y sliders write into _textureScale and push it to the
 * preview. UploadToWorkshop checks the title, the image and its size, then hands the scale as
 * bytes plus the image path to SteamWorkshop and disables the upload button until UnlockButton is
 * called.
 */
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Steamworks;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Steam.Workshop
{
    public class MaterialsUploadUI : MonoBehaviour
    {
        public static MaterialsUploadUI instance;

        [SerializeField] private TMPro.TMP_InputField workshopDescription, workshopTitle;
        [SerializeField] private Button uploadImage, uploadToWorkshop;
        [SerializeField] private List<Image> textureImages;
        [SerializeField] private Slider xSlider, ySlider;
        [SerializeField] private Material previewMaterial;
        [SerializeField] private Color red;
        [SerializeField] private Image idPathImage;
        [SerializeField] private List<string> tags = new List<string>();
        
        /// <summary>
        /// Tiling shared by both slider handlers and sent with the upload; it starts at (1, 1),
        /// which shows the texture once in each direction.
        /// </summary>
        private Vector2 _textureScale = Vector2.one;
        
        private const float TWEEN_TIME = 0.75f;
        /// <summary>
        /// 1,048,576 is 1024 × 1024 bytes; the check uses &gt;=, so a file of exactly this size is
        /// already rejected.
        /// </summary>
        private const long IMAGE_SIZE_LIMIT_BYTES = 1048576;
        private string _imagePath;
        /// <summary>
        /// Cached ID of the _BaseMap shader property, used for both the preview texture and its
        /// tiling scale.
        /// </summary>
        private static readonly int MainTex = Shader.PropertyToID("_BaseMap");

        private void Awake()
        {
            instance = this;
            uploadImage.onClick.AddListener(SelectImageFromPC);
            uploadToWorkshop.onClick.AddListener(UploadToWorkshop);
            xSlider.onValueChanged.AddListener(ChangeXTiling);
            ySlider.onValueChanged.AddListener(ChangeYTiling);
            // The panel starts hidden; the listeners added above remain registered while it is
            // inactive and work once it is shown.
            gameObject.SetActive(false);
        }

        private void SelectImageFromPC()
        {
            var extensions = new List<ExtensionFilter>
            {
                new("Images", "jpg", "png", "jpeg")
            };
            StandaloneFileBrowser.OpenFilePanelAsync("Select a File", null, extensions.ToArray(), false, OnImageSelected);
        }

        private void OnImageSelected(IList<ItemWithStream> itemsWithStream)
        {
            // Only the first selected item is used; the path is stored before the empty check, so
            // a blank selection also clears any earlier path and a later upload is refused.
            _imagePath = itemsWithStream[0].Name;
            
            if (string.IsNullOrEmpty(_imagePath)) return;

            var byteArray = File.ReadAllBytes(_imagePath);
            // The 2×2 size is only a starting size; LoadImage resizes the texture to the decoded
            // image's dimensions.
            Texture2D sampleTexture = new Texture2D(2, 2);
            sampleTexture.LoadImage(byteArray);

            Sprite sprite = Sprite.Create(sampleTexture, new Rect(0.0f, 0.0f, sampleTexture.width, sampleTexture.height), new Vector2(0.5f, 0.5f));
            uploadImage.image.sprite = sprite;
            
            // previewMaterial is one shared material reference, so every Image assigned to it
            // below shows the new texture and later tiling changes.
            previewMaterial.SetTexture(MainTex, sampleTexture);

            foreach (var image in textureImages)
            {
                image.material = previewMaterial;
            }
        }

        

        /// <summary>
        /// Checks run as title, image, then size; the first failure shows its message and returns,
        /// so one click shows at most one error.
        /// </summary>
        private void UploadToWorkshop()
        {
            if (string.IsNullOrEmpty(workshopTitle.text))
            {
                UploadMessagesManager.instance.ShowErrorMessage(Localization.WorkshopMessagesFields.WorkshopTitle);
                return;
            }

            if (string.IsNullOrEmpty(_imagePath))
            {
                UploadMessagesManager.instance.ShowErrorMessage(Localization.WorkshopMessagesFields.UploadImage);
                return;
            }

            FileInfo imageFileInfo = new FileInfo(_imagePath);
            if (imageFileInfo.Length >= IMAGE_SIZE_LIMIT_BYTES)
            {
                UploadMessagesManager.instance.ShowErrorMessage(Localization.WorkshopMessagesFields.Less1Mb);
                return;
            }
                
            // A fresh GUID gives each upload its own remote file name ending in .bin; the
            // existence check below stops the upload if that name is already in Steam Remote
            // Storage.
            var pathFileName = System.Guid.NewGuid() + ".bin";
            
            if (SteamRemoteStorage.FileExists(pathFileName))
            {
                ShowItemExistError();
                return;
            }
                
            instance = this;
            // The binary payload is built only from the tiling scale; the image goes along as its
            // file path in a separate argument.
            SteamWorkshop.singleton.SaveToWorkshop(pathFileName, MaterialConverter.instance.ConvertToBinary(_textureScale, 0), workshopTitle.text, workshopDescription.text, tags.ToArray(), _imagePath);
            // Disabled to block repeat uploads while one is in progress; only UnlockButton turns
            // it back on.
            uploadToWorkshop.interactable = false;
        }

        public void UnlockButton()
        {
            uploadToWorkshop.interactable = true;
        }

        private void ShowItemExistError()
        {
            UploadMessagesManager.instance.ShowErrorMessage(Localization.WorkshopMessagesFields.ItemExists);
            
            // Flashes the ID image to red and then back to white, each step lasting TWEEN_TIME,
            // 0.75 s, so 1.5 s in total.
            idPathImage.DOColor(red, TWEEN_TIME).OnComplete(
                () => { idPathImage.DOColor(Color.white, TWEEN_TIME); });
        }
        
        /// <summary>
        /// Each slider sets one axis; for example X at 2 with Y untouched gives a scale of (2, 1),
        /// repeating the texture twice across.
        /// </summary>
        private void ChangeXTiling(float newValue)
        {
            _textureScale.x = newValue;
            previewMaterial.SetTextureScale(MainTex, _textureScale);
        }

        private void ChangeYTiling(float newValue)
        {
            _textureScale.y = newValue;
            previewMaterial.SetTextureScale(MainTex, _textureScale);
        }
    }
}
