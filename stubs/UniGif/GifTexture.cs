// Stand-in for UniGif: one decoded frame of a GIF animation, its texture and how long it shows.
using UnityEngine;

namespace UniGif
{
    public class GifTexture
    {
        public Texture2D texture2d;
        public float m_delaySec;

        public GifTexture(Texture2D texture2d, float delaySec)
        {
            this.texture2d = texture2d;
            m_delaySec = delaySec;
        }
    }
}
