// Stand-in for the Unity engine's services and components that the scripts use: time, input, application,
// logging, camera, audio, particles, JSON, and the attributes and yield instructions.
using System;
using System.Linq;
using System.Text.Json;
using Stubs;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork,
    }

    public static class Time
    {
        // a frame is 1/30 s (Application.targetFrameRate)
        public static float deltaTime => 1f / 30;

        public static float time { get; internal set; }

        internal static int frameCount;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        public static int targetFrameRate;

        public static NetworkReachability internetReachability => Phone.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        // the app closes: its connection drops
        public static void Quit()
        {
            Phone.Closed = true;
            PhotonNetwork.Lose(false);
        }

        internal static void Logged(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        static bool logging;

        public static void Log(object message) => Write(message, "", LogType.Log);

        public static void LogError(object message) => Write(message, "", LogType.Error);

        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);

        static void Write(object message, string stackTrace, LogType type)
        {
            Phone.Say(type + ": " + message);
            if (logging)
            {
                return;
            }
            logging = true;
            try
            {
                Application.Logged(message?.ToString(), stackTrace, type);
            }
            catch (Exception e)
            {
                Phone.Say("Exception: " + e.Message);
            }
            logging = false;
        }
    }

    public static class Input
    {
        static bool held;
        static float mouseX, mouseY;

        public static bool simulateMouseWithTouches;

        /// <summary>
        /// Every button number reads the one held state here, whereas Unity reports buttons 0, 1
        /// and 2 separately.
        /// </summary>
        public static bool GetMouseButton(int button) => held;

        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0;

        // the host's finger on the screen
        public static void Touch(bool down, float x, float y)
        {
            held = down;
            mouseX = x;
            mouseY = y;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// This stub writes public fields and properties, whereas Unity's JsonUtility writes public
        /// fields and [SerializeField] private ones, but not properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Canvas : Component
    {
    }

    public class Rigidbody : Component
    {
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// This stub only prints the object's name to the phone's output, and no sound plays.
        /// </summary>
        public void Play() => Phone.Say("sound " + name);
    }

    public class ParticleSystem : Component
    {
        public void Play() => Phone.Say("effect " + name);
    }
}
