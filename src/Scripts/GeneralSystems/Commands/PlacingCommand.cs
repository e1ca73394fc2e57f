/*
 * Records a furniture move or new placement. The start local position and rotation are captured at
 * construction, and the caller fills the end values before Execute. Undo of a newly created object
 * removes and destroys it; otherwise it moves the object back.
 */
using Placing;
using UnityEngine;

namespace GeneralSystems.Commands
{
    public class PlacingCommand : ICommand
    {
        public Vector3 EndPosition;
        public Vector3 EndRotationEuler;

        private readonly GameObject _obj;
        private readonly bool _isNewlyCreated;
        private readonly Vector3 _startPosition;
        private readonly Vector3 _startRotationEuler;

        public PlacingCommand(GameObject obj, bool isNewlyCreated)
        {
            _obj = obj;
            _isNewlyCreated = isNewlyCreated;
            _startPosition = obj.transform.localPosition;
            _startRotationEuler = obj.transform.localEulerAngles;
        }

        public void Execute()
        {
            PlacingObjects.instance.PlaceObjectFromCommand(_obj, EndPosition, EndRotationEuler);
        }

        public void Undo()
        {
            // Skips an object already destroyed.
            if (_obj == null) return;
            if (_isNewlyCreated)
            {
                PlacingObjects.instance.RemovePlacedObject(_obj);
                Object.Destroy(_obj);
                return;
            }
            PlacingObjects.instance.PlaceObjectFromCommand(_obj, _startPosition, _startRotationEuler);
        }
    }
}
