using System.IO;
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

        public byte[] ConvertToBinary(Vector2 tiling, int version)
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(tiling.x);
                writer.Write(tiling.y);
                writer.Write(version);
            }
            return stream.ToArray();
        }

        public Vector2 BytesToVector2(byte[] bytes)
        {
            using var reader = new BinaryReader(new MemoryStream(bytes));
            return new Vector2(reader.ReadSingle(), reader.ReadSingle());
        }
    }
}
