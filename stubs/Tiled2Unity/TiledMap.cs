// Stand-in for Tiled2Unity: the component on the root of an imported Tiled map, giving its size in pixels.
using UnityEngine;

namespace Tiled2Unity
{
    public class TiledMap : MonoBehaviour
    {
        public int MapWidthInPixels;
        public int MapHeightInPixels;
    }
}
