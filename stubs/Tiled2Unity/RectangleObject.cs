// Stand-in for Tiled2Unity: a rectangle object of a Tiled object layer, with its position and size in Tiled (TMX) pixels, y down.
using UnityEngine;

namespace Tiled2Unity
{
    public class RectangleObject : MonoBehaviour
    {
        public Vector2 TmxPosition;
        public Vector2 TmxSize;
    }
}
