/*
 * Packs a tiling Vector2 into eight bytes, x then y as BitConverter floats, and reads them back
 * from offsets 0 and 4; workshop floor .bin files are read this way.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Steam.Workshop
{
    public class MaterialConverter : MonoBehaviour
    {
        public static MaterialConverter instance;

        private void Awake()
        {
            instance = this;
        }

        public byte[] ConvertToBinary(Vector2 tiling, int version) => BitConverter.GetBytes(tiling.x).Concat(BitConverter.GetBytes(tiling.y)).ToArray();

        public Vector2 BytesToVector2(byte[] bytes) => new Vector2(BitConverter.ToSingle(bytes, 0), BitConverter.ToSingle(bytes, 4));
    }
}
