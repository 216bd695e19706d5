// Stand-in for UnityEngine.Resources: Load returns what the host registered (Host.RegisterResource), or a
// TextAsset read from the repository's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        // Asked for a type that is neither registered nor a file (a Sprite, a Texture2D), Load hands the path
        // and type to this hook when another part of the stand-in has set it (from the type's static constructor).
        internal static Func<string, Type, Object> fallback;

        static readonly Dictionary<string, TextAsset> files = new Dictionary<string, TextAsset>();
        static string folder;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered = Host.RegisteredResource(path);
            if (registered != null)
            {
                if (systemTypeInstance.IsInstanceOfType(registered)) return registered;
                var go = registered as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadFile(path);
                if (text != null) return text;
            }
            RuntimeHelpers.RunClassConstructor(systemTypeInstance.TypeHandle);
            return fallback != null ? fallback(path, systemTypeInstance) : null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { m_Asset = Load(path, type) };
            request.Complete();
            return request;
        }
        // Every loaded object of the type: the scene's, the registered resources and the assets made
        // (textures, clips, meshes, materials), while something references them.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.Loaded().FindAll(type.IsInstanceOfType).ToArray();
        }

        // Nothing is held that is not referenced: there is nothing to unload.
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static void UnloadAsset(Object assetToUnload) { }

        static TextAsset LoadFile(string path)
        {
            TextAsset asset;
            if (files.TryGetValue(path, out asset)) return asset;
            string dir = Folder();
            if (dir == null) return null;
            string full = Path.Combine(dir, path.Replace('/', Path.DirectorySeparatorChar));
            string parent = Path.GetDirectoryName(full);
            if (!Directory.Exists(parent)) return null;
            foreach (string file in Directory.GetFiles(parent, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full)) continue;
                asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(full) };
                files[path] = asset;
                return asset;
            }
            return null;
        }

        // The repository's Resources/ folder: found beside Game.csproj, up from the working or program directory.
        static string Folder()
        {
            if (folder != null) return folder;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.csproj")))
                        return folder = Path.Combine(d.FullName, "Resources");
            return null;
        }

        internal static void ClearCache() { files.Clear(); }
    }
}
