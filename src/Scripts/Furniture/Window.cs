using UnityEngine;

namespace Furniture
{
    public class Window : MonoBehaviour
    {
    }
}
