// Stands in for the engine's input, screen, system and web modules: a machine with no key down, a screen of a fixed
// default size, the host's own system figures, and web requests made with .NET's HTTP client.
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127, KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    // No device is attached: no key or button is down and the pointer rests at the origin.
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static float GetAxisRaw(string axisName) => 0f;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions => new[] { new Resolution { width = width, height = height, refreshRate = 60 } };
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        // No graphics device: the engine's names for running without one.
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
    }

    public static class Caching
    {
        public static bool enabled { get; set; } = true;
        public static bool compressionEnabled { get; set; } = true;
        // Nothing is cached between runs, so there is nothing to clean.
        public static bool CleanCache() => true;
    }

    // A download: a file:// address is read at once, anything else is fetched in the background.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly Task<byte[]> m_task;
        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { m_task = Task.FromResult(File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7)))); }
                catch (Exception e) { m_task = Task.FromException<byte[]>(e); }
            }
            else m_task = s_client.GetByteArrayAsync(url);
        }
        public string url { get; }
        public bool isDone => m_task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : m_task.IsCanceled ? "canceled" : null;
        public byte[] bytes => m_task.IsCompletedSuccessfully ? m_task.Result : new byte[0];
        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);
        public void Dispose() { }
    }
}
