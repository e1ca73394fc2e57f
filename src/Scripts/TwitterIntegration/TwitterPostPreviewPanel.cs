using System.Collections;
using Screenshot;
using UnityEngine;
using UnityEngine.UI;

namespace TwitterAPI
{
    public class TwitterPostPreviewPanel : MonoBehaviour
    {
        [SerializeField] private Image previewTweetImage;
        
        private void OnEnable() => StartCoroutine(SetPreviewImage());

        private IEnumerator SetPreviewImage()
        {
            // Take a screenshot
            ScreenshotTaker.instance.InvokeTakeScreenShot(false);
            
            //wait for the end of the frame for the screenshot to process
            yield return new WaitForEndOfFrame();
            
            // Create a new rectangle for the screenshot up to the screen size
            var rect = new Rect(0, 0, Screen.width, Screen.height);
            
            //set the Tweet image as the newly captured texture
            previewTweetImage.sprite = Sprite.Create(ScreenshotTaker.texture2D, rect, Vector2.zero);
        }
    }
}
