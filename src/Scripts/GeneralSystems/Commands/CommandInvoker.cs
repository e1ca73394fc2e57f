using System.Collections.Generic;
using Placing;
using UnityEngine;

namespace GeneralSystems.Commands
{
    public class CommandInvoker : MonoBehaviour
    {
        private static readonly Stack<ICommand> _commands = new Stack<ICommand>();

        public static void ExecuteCommand(ICommand command, bool execute = false)
        {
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
            _commands.Clear();
        }
    }
}
