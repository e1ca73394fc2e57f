/*
 * Puts the current view material into a window's last material slot, both on spawn and when a view
 * command changes the view.
 */
using GeneralSystems;
using GeneralSystems.Commands;
using UnityEngine;

namespace Furniture
{
    public class Window : MonoBehaviour
    {
        private void Awake()
        {
            ShowView(WindowViewCommand.CurrentView);
        }

        public void ShowView(int id)
        {
            Renderer rend = GetComponent<Renderer>();
            Material[] materials = rend.materials;
            materials[^1] = Storage.GetViewMaterial(id);
            rend.materials = materials;
            // The null check covers a piece whose Awake has not filled its cached materials yet;
            // otherwise the cache gets the same material, so placing keeps it.
            if (TryGetComponent(out FurniturePiece piece) && piece.materials != null) piece.materials[^1] = rend.materials[^1];
        }
    }
}
