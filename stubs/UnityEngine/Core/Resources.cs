// Stand-in for Unity's UnityEngine.Resources: assets the host registers by path, and every object of a type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host-facing: registers an asset that Resources.Load finds by its path.</summary>
        public static void Add(string path, Object asset) { assets[path] = asset; }

        public static Object Load(string path) { return assets.TryGetValue(path, out var a) ? a : null; }
        public static Object Load(string path, Type type) { var a = Load(path); return type.IsInstanceOfType(a) ? a : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.SceneObjects(typeof(T), true).Cast<T>().ToArray();
        }
    }
}
