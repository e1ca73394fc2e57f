/*
 * Shows one contextual hint at a time in response to static gameplay events. These are painting
 * walls or floors, placing or removing a hovering object, selecting an object and entering the
 * Placing state. Each shown tip pops in with a scale tween and is hidden by a 20 second coroutine
 * timer, which a newer tip cancels and restarts. The static TipsAllowed switch gates every new
 * tip, and turning it off raises OnTipsOffed, which hides every tip in allTips. Subscriptions made
 * in Awake are removed in OnDestroy, so the two lists must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GeneralSystems;
using Placing;
using RoomCustomization;
using UnityEngine;

namespace UI.Tips
{
    public class TipsManager: MonoBehaviour
    {
        public static event Action OnTipsOffed;

        /// <summary>
        /// Static, so the setting is shared by every instance. Assigning false raises OnTipsOffed
        /// each time, even when it is already false, while assigning true shows nothing until the
        /// next triggering event.
        /// </summary>
        public static bool TipsAllowed
        {
            get => _tipsAllowed;
            set
            {
                _tipsAllowed = value;
                if (!_tipsAllowed)
                    OnTipsOffed?.Invoke();
            }
        }

        [SerializeField] private GameObject cameraTip;
        [SerializeField] private GameObject placingTip;
        [SerializeField] private GameObject paintTip;
        [SerializeField] private GameObject interactionTip;

        [SerializeField] private List<GameObject> allTips = new List<GameObject>();

        private static bool _tipsAllowed = true;
        private GameObject _currentTip;
        private const float TIP_DURATION = 20f;
        private const float OPENED_SCALE = 1;
        private const float TWEEN_TIME = 0.5f;

        private void Awake()
        {
            WallsPainting.OnWallCustomizationPressed += ShowPaintTip;
            WallsPainting.OnWallCustomizationOffed += ShowCameraTip;
            
            FloorPainting.OnFloorCustomizationPressed += ShowPaintTip;
            FloorPainting.OnFloorCustomizationOffed += ShowCameraTip;
            
            PlacingObjects.OnNewObjectSet += ShowPlacingTip;
            PlacingObjects.OnHoveringObjectRemoved += ShowCameraTip;
            
            ObjectSelecting.OnObjectSelected += ShowInteractionTip;
            
            GameManager.OnGameStateChanged += ShowTipOnStateChanged;
            
            OnTipsOffed += HideAllTips;
        }

        private void Start()
        {
            // The camera tip is not activated or scaled here, so it keeps its state in the scene
            // until the timer hides it after TIP_DURATION.
            _currentTip = cameraTip;
            StartCoroutine(RemoveCurrentTip());
        }

        private void ShowPaintTip()
        {
            ShowTip(paintTip);
        }

        private void ShowCameraTip()
        {
            ShowTip(cameraTip);
        }

        private void ShowPlacingTip()
        {
            ShowTip(placingTip);
        }

        private void ShowInteractionTip()
        {
            ShowTip(interactionTip);
        }

        private void ShowTip(GameObject tip)
        {
            if(!TipsAllowed)
                return;
            
            // Only objects listed in allTips are deactivated here.
            HideAllTips();
            
            // Cancels the pending hide timer so the old tip's countdown cannot close the new one
            // early.
            StopAllCoroutines();
            // Kills the old tip's tweens, including a hide tween whose OnComplete reads the
            // _currentTip field when it finishes and would otherwise deactivate the newly shown
            // tip.
            _currentTip.transform.DOKill();
            _currentTip = tip;
            _currentTip.SetActive(true);
            // Starting from zero scale makes a repeated request for the same tip replay the
            // pop-in.
            _currentTip.transform.localScale = Vector3.zero;
            _currentTip.transform.DOScale(OPENED_SCALE, TWEEN_TIME);
            StartCoroutine(RemoveCurrentTip());
        }

        private IEnumerator RemoveCurrentTip()
        {
            yield return new WaitForSeconds(TIP_DURATION);
            _currentTip.transform.DOScale(Vector3.zero, TWEEN_TIME).OnComplete(() => _currentTip.SetActive(false));
        }

        private void ShowTipOnStateChanged(GameState state)
        {
            // Only the Placing state shows a tip; other states leave the current tip alone.
            if(state == GameState.Placing)
                ShowTip(cameraTip);
        }

        private void HideAllTips()
        {
            foreach (GameObject tips in allTips)
            {
                tips.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            WallsPainting.OnWallCustomizationPressed -= ShowPaintTip;
            WallsPainting.OnWallCustomizationOffed -= ShowCameraTip;
            
            FloorPainting.OnFloorCustomizationPressed -= ShowPaintTip;
            FloorPainting.OnFloorCustomizationOffed -= ShowCameraTip;
            
            PlacingObjects.OnNewObjectSet -= ShowPlacingTip;
            PlacingObjects.OnHoveringObjectRemoved -= ShowCameraTip;
            
            ObjectSelecting.OnObjectSelected -= ShowInteractionTip;
            
            GameManager.OnGameStateChanged -= ShowTipOnStateChanged;
            
            OnTipsOffed -= HideAllTips;
        }
    }
}
