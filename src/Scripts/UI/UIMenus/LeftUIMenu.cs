/*
 * Runs the left side menu, where one button enters the blueprint state and the other slides the
 * shop buttons in or out. A coroutine moves each child in turn, with a short stagger, and blocks
 * further toggles while it runs. Closing raises OnShopClosed as soon as the slide starts.
 */
using System;
using System.Collections;
using DG.Tweening;
using GeneralSystems;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIMenus
{
    public class LeftUIMenu : MonoBehaviour
    {
        public static event Action OnShopClosed;
        
        [SerializeField] private Button shopButton;
        [SerializeField] private Button bluePrintButton;
        [SerializeField] private Transform buttonsParent;
        
        private int _shopChildCount;
        private bool _shopOpened;
        private bool _openingBlocked;

        private const float BUTTONS_CLOSED_POSITION = -280;
        private const float BUTTONS_OPENED_POSITION = 0;
        private const float BUTTONS_OFFSET = 80;
        private const int BUTTONS_IN_ROW = 3;
        
        private const float TWEEN_TIME = 0.25f;
        private const float DELAY_BETWEEN_BUTTONS = 0.025f;

        private void Awake()
        {
            shopButton.onClick.AddListener(ToggleShop);
            bluePrintButton.onClick.AddListener(OpenBlueprint);

            // The child count is read once, so buttons added under the parent later are not
            // animated.
            _shopChildCount = buttonsParent.transform.childCount;
        }

        private void OpenBlueprint()
        {
            GameManager.UpdateGameState(GameState.BluePrint);
        }

        private void ToggleShop()
        {
            if (_openingBlocked)
            {
                return;
            }

            StartCoroutine(TweenButtons(_shopOpened ? BUTTONS_CLOSED_POSITION : BUTTONS_OPENED_POSITION));
        }

        private IEnumerator TweenButtons(float endValue)
        {
            _shopOpened = !_shopOpened;
            _openingBlocked = true;
            if(!_shopOpened)
                OnShopClosed?.Invoke();

            int counter = 0;
            for (int i = 0; i < _shopChildCount; i++)
            {
                // Children fill rows of three, so x is the end value plus 0, 80 or 160. For
                // example, opening puts the fourth child back at 0, and closing puts it at -280.
                float newOffsetValue = endValue + BUTTONS_OFFSET * counter;
                counter++;
                if (counter == BUTTONS_IN_ROW)
                    counter = 0;

                buttonsParent.GetChild(i).DOLocalMoveX(newOffsetValue, TWEEN_TIME);
                yield return new WaitForSeconds(DELAY_BETWEEN_BUTTONS);
            }

            // The block is released once the last tween has started, not when it has finished, so
            // a new toggle can begin while the final buttons are still moving.
            _openingBlocked = false;
        }
    }
}
