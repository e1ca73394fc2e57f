/*
 * Loads an image file onto a picture's material and remembers its path.
 */
using System.IO;
using Furniture;
using UnityEngine;

namespace ObjectsCustomization
{
    public class CustomImageUpload : MonoBehaviour
    {
        private static readonly int MainTex = Shader.PropertyToID("_BaseMap");

        [SerializeField] private int imageMaterialIndex;

        public string imagePath;

        public void SetImage(string path, bool fromSave)
        {
            // An empty or missing path changes nothing, keeping the previous image and path.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            imagePath = path;
            var texture = new Texture2D(2, 2);
            // LoadImage resizes the 2×2 placeholder to the file's own size.
            texture.LoadImage(File.ReadAllBytes(path));
            GetComponent<FurniturePiece>().materials[imageMaterialIndex].SetTexture(MainTex, texture);
        }
    }
}
