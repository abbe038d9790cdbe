using UnityEngine;


#if NETFX_CORE
using Windows.Graphics.Display;
#endif

namespace PrideLin
{
    public static class KoScreen
    {
        static bool _isTablet;

        static KoScreen()
        {
            _isTablet = (GetScreenSize() >= 6f);
        }

        public static bool IsTablet
        {
            get
            {
                return _isTablet;
            }
        }

        public static bool IsPhone
        {
            get
            {
                return !_isTablet;
            }
        }

        public static float GetScreenSize()
        {
            float dpi = Screen.dpi;

            if (dpi == 0)
                dpi = 96;

            float width = Screen.width;
            float height = Screen.height;

            return Mathf.Sqrt(width * width + height * height) / dpi;
        }

        public static void DisableSleepTimeout()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public static void EnableSleepTimeout()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static Vector2 WorldSpaceToCanvasSpace(Vector3 pWorldSpacePosition, RectTransform pRoot)
        {
            Vector3 canvasSpacePosition = Camera.main.WorldToViewportPoint(pWorldSpacePosition);
            canvasSpacePosition.x *= pRoot.rect.width;
            canvasSpacePosition.y *= pRoot.rect.height;

            return canvasSpacePosition;
        }
    }
}
