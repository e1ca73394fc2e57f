/*
 * Loads the first png, jpg or jpeg image in a folder into a texture and returns a blank 1×1
 * texture when the folder has none.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steam.Workshop
{
    public class WorkshopUtilities : MonoBehaviour
    {
        public static Texture2D GetImageFromFolder(string path)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            var files = new List<FileInfo>();
            
            files.AddRange(directoryInfo.GetFiles("*.png"));
            files.AddRange(directoryInfo.GetFiles("*.jpg"));
            files.AddRange(directoryInfo.GetFiles("*.jpeg"));
            // PNG files are added first, so a PNG is picked whenever one exists.
            if (files.Count == 0) return new Texture2D(1, 1);
            
            string fileName = files[0].Name;
            byte[] bytes = File.ReadAllBytes(path + "/" + fileName);
            Texture2D texture = new Texture2D(1, 1);
            // LoadImage resizes the 1×1 placeholder to the image's real size.
            texture.LoadImage(bytes);
            return texture;
        }
    }
}
