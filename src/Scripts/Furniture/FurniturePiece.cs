/*
 * Holds per-piece placement state and controls visibility. When the hide-tall-objects option is on
 * and the camera is in its top view, pieces taller than 1.5 units are hidden unless they are being
 * hovered. It keeps a copy of the renderer's materials, which other components edit and which
 * placing puts back on the renderer.
 */
using System.Collections.Generic;
using CameraSystems;
using UI.MainMenu;
using UnityEngine;
using UnityEngine.Animations;

namespace Furniture
{
    public class FurniturePiece : MonoBehaviour
    {
        private const float TALL_OBJECT_HEIGHT = 1.5f;

        private static bool _cameraOnTop;

        public string type;
        public bool isHovering;
        public bool isLoaded;
        public bool collisionActive = true;
        public bool isMirrored;
        public int CurrentHoveringLayer { get; set; }
        public List<GameObject> childObjects = new List<GameObject>();
        public ParentConstraint constraint;
        public Vector3 parentOffset;
        public Material[] materials;

        private Renderer _renderer;

        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
            // Reading materials yields per-renderer instances; this array is the one other
            // components edit and the one OnObjectPlaced restores.
            materials = _renderer.materials;
            CameraController.OnCameraTopStateChanged += SetCameraOnTop;
            Options.OnHideTallObjectsPressed += SetHideTallObjects;
        }

        public void OnObjectPlaced()
        {
            isHovering = false;
            _renderer.materials = materials;
            SetHideTallObjects(Options.hideTallObjects);
        }

        public void MirrorObject()
        {
            isMirrored = !isMirrored;
            var scale = transform.localScale;
            // Using Abs sets the sign outright, so the result depends only on isMirrored, not on
            // the current sign of the scale.
            scale.x = isMirrored ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
            transform.localScale = scale;
        }

        private void SetCameraOnTop(bool onTop)
        {
            _cameraOnTop = onTop;
            SetHideTallObjects(Options.hideTallObjects);
        }

        private void SetHideTallObjects(bool hide)
        {
            // Example: height 2, option on, camera on top and not hovering gives a disabled
            // renderer; a hovering piece stays visible whatever its height.
            _renderer.enabled = isHovering || !(hide && _cameraOnTop && _renderer.bounds.size.y > TALL_OBJECT_HEIGHT);
        }

        private void OnDestroy()
        {
            CameraController.OnCameraTopStateChanged -= SetCameraOnTop;
            Options.OnHideTallObjectsPressed -= SetHideTallObjects;
        }
    }
}
