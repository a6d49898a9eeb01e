// Stand-in for the Unity engine (UnityEngine): only the members the stat tracking system calls, no engine.
using System;
using System.IO;

namespace UnityEngine
{
    public class Object
    {
    }

    public class MonoBehaviour : Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    // Blank placeholder for the engine's sprite art.
    public class Sprite : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string _strTooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute
    {
        public MinAttribute(float _fMin)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to the process's standard error, which the tests capture; Unity's version writes
        /// to its own log instead.
        /// </summary>
        public static void LogError(object _message, Object _context = null)
        {
            Console.Error.WriteLine($"Error: {_message}");
        }

        public static void LogException(Exception _exception)
        {
            Console.Error.WriteLine($"Exception: {_exception}");
        }
    }

    public static class Application
    {
        // The host's setting: the environment variable UNITY_PERSISTENT_DATA_PATH points the save folder anywhere.
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ELLEDEX", "Project0");
    }
}
