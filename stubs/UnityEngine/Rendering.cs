// Stand-in for Unity's renderers, materials and shaders: values set are kept so they can be read
// back, and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            _block._values = new Dictionary<int, float>(properties._values);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest._values = new Dictionary<int, float>(_block._values);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, float> _values = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value) { _values[nameID] = value; }
        public float GetFloat(int nameID) { return _values.TryGetValue(nameID, out var v) ? v : 0; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { _values[name] = value; }
        public float GetFloat(string name) { return _values.TryGetValue(name, out var v) ? v : 0; }
    }

    public class Shader : Object
    {
        static readonly List<string> _ids = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!_ids.Contains(name))
            {
                _ids.Add(name);
            }
            return _ids.IndexOf(name);
        }
    }

    public class RenderTexture : Object
    {
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads do nothing here, unlike Unity, which copies source into dest, through
        /// mat's shader when one is given.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture dest)
        {
        }

        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
        }
    }
}
