/*
 * Changes the view shown in every spawned window and remembers the previous view for undo. The
 * static CurrentView is also read by windows created later.
 */
using Furniture;
using Placing;
using UnityEngine;

namespace GeneralSystems.Commands
{
    public class WindowViewCommand : ICommand
    {
        public static int CurrentView { get; private set; }

        private readonly int _id;
        private int _previousId;

        public WindowViewCommand(int id)
        {
            _id = id;
        }

        public void Execute()
        {
            // Read before the change, so Undo restores what was shown when Execute ran.
            _previousId = CurrentView;
            ShowView(_id);
        }

        public void Undo() => ShowView(_previousId);

        private static void ShowView(int id)
        {
            CurrentView = id;
            foreach (GameObject piece in PlacingObjects.instance.SpawnedFurniture)
            {
                if (piece != null && piece.TryGetComponent(out Window window)) window.ShowView(id);
            }
        }
    }
}
