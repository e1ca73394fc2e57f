/*
 * Records a furniture deletion so it can be undone. The object is deactivated rather than
 * destroyed, and Undo places it back at its stored position and rotation.
 */
using Placing;
using UnityEngine;

namespace GeneralSystems.Commands
{
    public class DeleteCommand : ICommand
    {
        private readonly GameObject _obj;
        private readonly Vector3 _startPosition;
        private readonly Vector3 _startRotation;

        public DeleteCommand(GameObject obj, Vector3 startPosition, Vector3 startRotation)
        {
            _obj = obj;
            _startPosition = startPosition;
            _startRotation = startRotation;
        }

        public void Execute()
        {
            PlacingObjects.instance.RemovePlacedObject(_obj);
            _obj.SetActive(false);
        }

        public void Undo()
        {
            // Skips an object destroyed in the meantime.
            if (_obj == null) return;
            PlacingObjects.instance.PlaceObjectFromCommand(_obj, _startPosition, _startRotation);
        }
    }
}
