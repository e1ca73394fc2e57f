/*
 * Shows one save entry: a name field, a date label and a preview image. SetImage reduces the
 * texture size to its smallest whole-number ratio and, when that ratio is narrower than the
 * 288x162 target, scales it up by a whole factor to size the image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MainMenu
{
    public class SaveSlot : MonoBehaviour
    {
        [SerializeField] private TMP_InputField saveName;
        [SerializeField] private TextMeshProUGUI date;
        [SerializeField] private Image saveImage;
        private const float TARGET_WIDTH = 288;
        private const float TARGET_HEIGHT = 162;
        private Vector2 _aspectRatio;
        

        public string GetDate()
        {
            return date.text;
        }
        
        public void SetDate(string newDate)
        {
            date.text = newDate;
        }
        
        public string GetSaveName()
        {
            return saveName.text;
        }
        
        public void SetSaveName(string newSaveName)
        {
            saveName.text = newSaveName;
        }

        public void SetImage(Texture2D tex)
        {
            GetAspectRatio(tex.width, tex.height);

            if (_aspectRatio.x < TARGET_WIDTH)
            {
                // Example: 1920x1080 reduces to 16x9, and the scale is max(18, 18) = 18, giving
                // 288x162. A 4:3 image gives max(72, 54) = 72, so 288x216, which is taller than
                // the target. A ratio already 288 or wider leaves the size unchanged.
                var scale = (int)Mathf.Max(TARGET_WIDTH / _aspectRatio.x, TARGET_HEIGHT / _aspectRatio.y);
                saveImage.rectTransform.sizeDelta = _aspectRatio * scale;
            }
  
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            saveImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        }
        
        private void GetAspectRatio(int width, int height)
        {
            var divisor = GetGreatestCommonDivisor(width,height);
            // The divisor divides both sides exactly, so integer division loses nothing here.
            _aspectRatio = new Vector2(width / divisor, height / divisor);
        }

        private int GetGreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm: gcd(1920,1080) goes to (1080,840), (840,240), (240,120) and
            // (120,0), which gives 120.
            return b == 0 ? a : GetGreatestCommonDivisor(b, a % b);
        }

        public Texture2D GetTexture()
        {
            return saveImage.sprite.texture;
        }
    }
}
