/*
 * Start instantiates prefab on a staggered grid in two passes, even row and column indices first
 * and then odd ones. Each index is offset from -6, by width along x and by height along z, and
 * each copy is parented under this object.
 */
using UnityEngine;

namespace MyGame
{
    public class GridSpawner : MonoBehaviour
    {
        public GameObject prefab;
        public int rows = 10;
        public int cols = 10;
        public float width = 0.866f;
        public float height = 1.5f;

        void Start()
        {
            Transform anchor = transform;
            Vector3 pos = Vector3.zero;
            pos.y = 0;
            for (int i = 0; i < rows; i+=2)
            {
                pos.x = -6 + i * width;
                for (int j = 0; j < cols; j +=2)
                {
                    pos.z = -6 + j * height;
                    Instantiate(prefab, pos, Quaternion.identity).transform.parent = anchor;
                }
            }

            // Only cells where both indices share parity are filled: with 10 by 10, 25 copies come
            // from each pass, 50 in all, and i = 1 puts x at -5.134.
            for (int i = 1; i < rows; i += 2)
            {
                pos.x = -6 + i * width;
                for (int j = 1; j < cols; j += 2)
                {
                    pos.z = -6 + j * height;
                    Instantiate(prefab, pos, Quaternion.identity).transform.parent = anchor;
                }
            }
        }
    }
}
