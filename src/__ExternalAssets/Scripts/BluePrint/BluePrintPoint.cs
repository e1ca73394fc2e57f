/*
 * Grid point on the blueprint UI that hands itself to the shared LineDrawer when pressed or when
 * the pointer enters it, so one press can add several points as the pointer moves across.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BluePrint
{
    public class BlueprintPoint : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
    {
        public Vector2 coords;

        private void Awake()
        {
            coords = GetComponent<RectTransform>().anchoredPosition;
        }

        public async void OnPointerDown(PointerEventData eventData)
        {
            // Task.Yield lets the pointer event finish before AddPoint runs; both handlers take
            // the same deferred path.
            await Task.Yield();
            LineDrawer.instance.AddPoint(this);
        }
        
        public async void OnPointerEnter(PointerEventData eventData)
        {
            await Task.Yield();
            LineDrawer.instance.AddPoint(this);
        }
    }
}
