// Stands in for UnityEngine.Assertions (Assert), UnityEngine.Events (UnityAction, UnityEvent) and UnityEngine.Windows (Directory).
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage)
        {
        }
    }

    public static class Assert
    {
        private static void Fail(string message, string userMessage) => throw new AssertionException(message, userMessage);

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Fail("Value was False", message);
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition) Fail("Value was True", message);
        }

        public static void IsNull(object value, string message = null)
        {
            if (value is Object o ? o : value != null) Fail("Value was not Null", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value is Object o ? !o : value == null) Fail("Value was Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEngine.Windows
{
    public static class Directory
    {
        public static bool Exists(string path) => !string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path);

        public static void CreateDirectory(string path) => System.IO.Directory.CreateDirectory(path);

        public static void Delete(string path) => System.IO.Directory.Delete(path, true);

        /// <summary>
        /// This stub gives the system's user temp folder from System.IO.Path.GetTempPath, while
        /// Unity gives the current application's temporary folder.
        /// </summary>
        public static string temporaryFolder => System.IO.Path.GetTempPath();
    }

    public static class File
    {
        public static bool Exists(string path) => System.IO.File.Exists(path);

        public static byte[] ReadAllBytes(string path) => System.IO.File.ReadAllBytes(path);

        public static void WriteAllBytes(string path, byte[] bytes) => System.IO.File.WriteAllBytes(path, bytes);

        public static void Delete(string path) => System.IO.File.Delete(path);
    }
}
