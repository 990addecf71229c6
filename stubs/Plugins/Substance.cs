// Stand-in for the author's wrapper around the Adobe Substance renderer (not its code): a renderer is not rebuilt here.
// A Substance material entry renders nothing: its result holds no texture, so the material engine falls back to the
// target material's own textures, as its code does when a render gives no valid texture.
namespace Adobe.Substance
{
    public class SubstanceMaterialEntry : UnityEngine.ScriptableObject
    {
        /// <summary>Renders the graph with the given input overrides (null: the graph's own) into textures named after name.</summary>
        public SubstanceGenerationResult GenerateTexture(object inputOverrides, string name) =>
            new SubstanceGenerationResult();
    }

    public class SubstanceGenerationResult
    {
        public UnityEngine.RenderTexture targetRenderTexture_AO, targetRenderTexture_MainTex, targetRenderTexture_Emission,
            targetRenderTexture_Height, targetRenderTexture_Metallic, targetRenderTexture_NormalMap;

        public bool HasAnyValidTexture =>
            targetRenderTexture_AO || targetRenderTexture_MainTex || targetRenderTexture_Emission ||
            targetRenderTexture_Height || targetRenderTexture_Metallic || targetRenderTexture_NormalMap;
    }
}
