/*
 * Captures the current screen as a PNG, keeps the texture and its bytes in static fields for other
 * code, and can also write the file to the desktop. The button or InvokeTakeScreenShot starts a
 * coroutine. It hides the screenshot canvas, waits for the end of the frame, reads the pixels and
 * restores the canvas. When saving, it then plays a sound, writes the file, flashes the label and
 * raises OnScreenShotSaved.
 */
using System.Collections;
using System.IO;
using Audio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Screenshot
{
    public class ScreenshotTaker : MonoBehaviour
    {
        public static ScreenshotTaker instance;
        public static byte[] lastScreen;
        public static Texture2D texture2D;
        
        [SerializeField] private Canvas screenshotCanvas;
        [SerializeField] private Button takeScreenshot;
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private Color labelFadeColor;
        
        /// <summary>
        /// Built from local time down to milliseconds. The leading slash lets it be appended
        /// straight to the desktop folder path.
        /// </summary>
        private static string GetScreenshotName => "/MDS_" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".png";
        private readonly string _screenShotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

        private const float TWEEN_TIME = 1.5f;
        
        public static event System.Action OnScreenShotSaved;
        
        private void Awake()
        {
            instance = this;
            takeScreenshot.onClick.AddListener(() => InvokeTakeScreenShot(true));
        }

        public void InvokeTakeScreenShot(bool save) => StartCoroutine(TakeScreenShot(save));

        IEnumerator TakeScreenShot(bool save)
        {
            // The canvas state is remembered so it is turned back on only if it was on before the
            // capture.
            var shouldEnableCanvas = screenshotCanvas.enabled;

            screenshotCanvas.enabled = false;
            // ReadPixels needs the frame to be fully rendered. Waiting also keeps the hidden
            // canvas out of the image.
            yield return new WaitForEndOfFrame();

            var width = Screen.width;
            var height = Screen.height;

            var newTexture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
            var rect = new Rect(0, 0, width, height);
            newTexture2D.ReadPixels(rect, 0, 0);
            newTexture2D.Apply();
            texture2D = newTexture2D;
            
            byte[] bytes = newTexture2D.EncodeToPNG();
            lastScreen = bytes;
            
            if (shouldEnableCanvas) screenshotCanvas.enabled = true;

            // With save false, the capture only refreshes lastScreen and texture2D.
            if (!save) yield break;

            AudioManager.instance.PlaySound(AudioClipType.Screenshot);
            File.WriteAllBytes(_screenShotPath + GetScreenshotName, bytes);
            ShowLabel();
            
            OnScreenShotSaved?.Invoke();
        }

        private void ShowLabel()
        {
            // Running tweens are killed so that each save restarts the flash from the fade colour.
            label.DOKill();
            label.color = labelFadeColor;
            label.DOColor(Color.white, TWEEN_TIME)
                .OnComplete(() => label.DOColor(labelFadeColor, TWEEN_TIME));
        }
    }
}
