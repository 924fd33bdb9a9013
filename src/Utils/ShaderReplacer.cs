using UnityEngine;

namespace HalloweenHeim.Utils
{
    /// <summary>
    /// Shaders in a bundle built outside the game don't draw in it, so each material takes the
    /// game's shader of the same name in place of the bundle's copy.
    /// </summary>
    public static class ShaderReplacer
    {
        public static void Replace(GameObject gameObject)
        {
            foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    // Where the game has no shader of that name, the bundle's copy stays.
                    var shader = Shader.Find(material.shader.name);
                    if (shader != null)
                    {
                        material.shader = shader;
                    }
                }
            }
        } //End Replace
    }
}
