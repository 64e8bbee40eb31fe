/*
 * Lazily built singleton that gives a reference size with a fixed height of 1536 and a width
 * scaled to the screen's aspect ratio, plus two public scale constants.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class ScreenUtils
    {
        public static float PLAYGROUND_SCALE  = 0.00625f;
        public static float MINIGAME_SCALE    = 0.001302083f;
        private float _baseWidth              = 0;
        private float _baseHeight             = 0;
        private static ScreenUtils _instance;

        public ScreenUtils()
        {
            _baseHeight = 1536.0f;
            // Example: 1920 × 1080 gives 1920 × 1536 / 1080 ≈ 2730.7. This runs once, at the first
            // use of Instance, so later resolution changes aren't reflected.
            _baseWidth = (Screen.width * _baseHeight) / Screen.height;
        }

        public float BaseWidth
        {
            get { return _baseWidth; }
        }

        public float BaseHeight
        {
            get { return _baseHeight; }
        }

        public static ScreenUtils Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ScreenUtils();

                return _instance;
            }
        }
    }
}
