// Stand-in for the Unity engine: only the members that the plugin and its host call. There is no
// lifecycle; whoever does the host's part calls Awake as the engine would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        // The stand-in has no hierarchy, so the children are the object's own components.
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _engineShaders = new Dictionary<string, Shader>();

        internal Shader(string name)
        {
            this.name = name;
        }

        // The engine's one instance for a name; a bundle's shaders are other instances.
        public static Shader Find(string name)
        {
            if (!_engineShaders.TryGetValue(name, out var shader))
            {
                _engineShaders[name] = shader = new Shader(name);
            }
            return shader;
        }
    }

    /// <summary>
    /// Reads a bundle in plain text: one asset a line, its name, then the full names of its
    /// component types; a Renderer written as Type=ShaderName gets one material on a bundle shader
    /// of that name. As in the engine, each asset is read from the stream when it is first loaded,
    /// so the stream must stay open for the bundle's lifetime.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private Stream _stream;

        public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle { _stream = stream };

        public T LoadAsset<T>(string name) where T : Object
        {
            if (_assets.TryGetValue(name, out var asset))
            {
                return asset as T;
            }

            _stream.Position = 0;
            var reader = new StreamReader(_stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0] != name)
                {
                    continue;
                }

                var gameObject = new GameObject(words[0]);
                foreach (var word in words.Skip(1))
                {
                    var parts = word.Split('=');
                    var component = gameObject.AddComponent(typeof(AssetBundle).Assembly.GetType(parts[0], true));
                    if (parts.Length > 1)
                    {
                        ((Renderer)component).sharedMaterials = new[] { new Material(new Shader(parts[1])) };
                    }
                }
                _assets[name] = gameObject;
                return gameObject as T;
            }
            return null;
        }
    }
}
