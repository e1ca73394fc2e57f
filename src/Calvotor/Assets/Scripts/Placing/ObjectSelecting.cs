/*
 * Lets a left click in placing mode pick up an already placed furniture piece. It raycasts against
 * furniture, opens an undoable move command for that piece and hands the piece to PlacingObjects
 * as the hovering object. The static objectSelected flag stays true until PlacingObjects reports
 * the hovering object removed.
 */
using System;
using Furniture;
using GeneralSystems;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Placing
{
    public class ObjectSelecting : MonoBehaviour
    {
        public static bool objectSelected;
        public static event Action OnObjectSelected;

        [SerializeField] private Camera roomViewCamera;
        [SerializeField] private LayerMask furnitureMask;

        private void Awake()
        {
            // Statics outlive a scene, so the flag is reset here.
            objectSelected = false;
            PlacingObjects.OnHoveringObjectRemoved += EndSelection;
        }

        private void LateUpdate()
        {
            if (GameManager.CurrentState != GameState.Placing) return;
            if (!Input.GetMouseButtonDown(0) || !PlacingObjects.canSelectObject || PlacingObjects.isHoveringObject) return;
            if (EventSystem.current.IsPointerOverGameObject()) return;

            var ray = roomViewCamera.ScreenPointToRay(Input.mousePosition);
            if (!Physics.Raycast(ray, out var hit, int.MaxValue, furnitureMask)) return;
            // Searching the parents lets a hit on a child collider, such as a top surface, select
            // the whole piece.
            var piece = hit.collider.GetComponentInParent<FurniturePiece>();
            if (piece == null) return;

            objectSelected = true;
            // The command is built first so it records the piece's position before hovering moves
            // it; false makes Undo move the piece back rather than destroy it.
            PlacingObjects.instance.CreatePlacingCommand(piece.gameObject, false);
            PlacingObjects.instance.SetHoveringObject(piece.gameObject, piece.type);
            OnObjectSelected?.Invoke();
        }

        private void EndSelection()
        {
            objectSelected = false;
        }

        private void OnDestroy()
        {
            PlacingObjects.OnHoveringObjectRemoved -= EndSelection;
        }
    }
}
