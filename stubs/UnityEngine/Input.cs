// Stand-in for the Unity engine's input, cursor, screen and camera: Input answers from the FrameInput
// that the host gave FrameRunner for this frame.
namespace UnityEngine
{
    public enum KeyCode { None, Escape, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, E, LeftShift, RightShift, LeftAlt }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => FrameRunner.Input.Held.Contains(key) || FrameRunner.Input.Pressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => FrameRunner.Input.Pressed.Contains(key);
        public static float GetAxisRaw(string axisName) => axisName == "Mouse X" ? FrameRunner.Input.MouseX : axisName == "Mouse Y" ? FrameRunner.Input.MouseY : 0f;
        public static bool GetMouseButtonDown(int button) => button == 0 && FrameRunner.Input.ButtonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && FrameRunner.Input.ButtonUp;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.Locked;
        public static bool visible { get; set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera in the scene.</summary>
        public static Camera main { get { foreach (Camera camera in FindObjectsOfType<Camera>()) if (camera.isActiveAndEnabled) return camera; return null; } }
    }
}
