/*
 * Keeps one static undo stack shared by all commands and, on Ctrl+Z, pops and undoes the latest
 * one while placing with no hovering object. The stack is cleared when the save slot changes, on
 * either of the blueprint's two delete events, and when this component is destroyed. Undone
 * commands are discarded, so nothing can be redone.
 */
using System.Collections.Generic;
using BluePrint;
using Placing;
using Saving;
using UnityEngine;

namespace GeneralSystems.Commands
{
    public class CommandInvoker : MonoBehaviour
    {
        private static readonly Stack<ICommand> _commands = new Stack<ICommand>();

        private void Awake()
        {
            SaveManager.OnSaveSlotChanged += Clear;
            BlueprintUI.OnDeleteAllPressed += Clear;
            BlueprintUI.OnDeleteFurniturePressed += Clear;
        }

        private static void Clear() => _commands.Clear();

        public static void ExecuteCommand(ICommand command, bool execute = false)
        {
            // Pass false when the action has already happened, so only its record is kept.
            if (execute) command.Execute();
            _commands.Push(command);
        }

        private void Update()
        {
            if (GameManager.CurrentState != GameState.Placing || PlacingObjects.isHoveringObject) return;
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z) && _commands.Count > 0)
                _commands.Pop().Undo();
        }

        private void OnDestroy()
        {
            SaveManager.OnSaveSlotChanged -= Clear;
            BlueprintUI.OnDeleteAllPressed -= Clear;
            BlueprintUI.OnDeleteFurniturePressed -= Clear;
            Clear();
        }
    }
}
