// Stand-in for Unity's UnityEngine.Screen (the engine is not on this machine): the host sets the size.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            fullScreen = true;
        }
    }
}
