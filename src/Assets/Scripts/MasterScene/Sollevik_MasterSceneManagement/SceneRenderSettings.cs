using UnityEngine;
using UnityEngine.Rendering;
namespace Sollevik.MasterScene
{
    /// <summary>
    /// A static snapshot of RenderSettings: FetchRenderSettings copies every field out and
    /// ApplyRenderSettings writes them back. Only one snapshot exists at a time, and each fetch
    /// overwrites it.
    /// </summary>
    public static class SceneRenderSettings
    {
		#region RendererSettings
			// Ambient light intensity.
			public static float ambientIntensity;

			// Background skylight color.
			public static Color ambientLight;

			// Ambient lighting mode.
			public static AmbientMode ambientMode;
			
			// Equatorial color when Ambient Source is set to Three Color.
			public static Color ambientEquatorColor;

			// Ground color when Ambient Source is set to Three Color.
			public static Color ambientGroundColor;
			
			// Spherical harmonics coefficients for ambient lighting derived from skybox (valid when in realtime GI mode).
			public static SphericalHarmonicsL2 ambientProbe;
			
			// Default Skybox amount (valid only when skybox based ambient lighting is used)
			public static float ambientSkyboxAmount;

            // Sky color when Ambient Source is set to Color.
            public static Color ambientSkyColor;

			// Cubemap used for all reflections.
			public static Texture customReflection;
			
			// Defines what sources Unity uses for reflections.
			public static DefaultReflectionMode defaultReflectionMode;

			// Cubemap resolution for default reflection.
			public static int defaultReflectionResolution;

			// How fast the flares fade in and out.
			public static float flareFadeSpeed;

			// The global flare strength for the current scene.
			public static float flareStrength;

			// Is fog enabled?
			public static bool fog;

			// The color of the fog.
			public static Color fogColor;

			// The density of the exponential fog.
			public static float fogDensity;

			// The ending distance of linear fog.
			public static float fogEndDistance;

			// Fog mode to use.
			public static FogMode fogMode;

			// The starting distance of linear fog.
			public static float fogStartDistance;

			//How strong the halo is.
 			public static float haloStrength;

			//The number of times a reflection includes other reflections.
			public static int reflectionBounces;

			//Intensity of reflected color
			public static float reflectionIntensity;

			// Default Skybox to use.
			public static Material skybox;

			// The color used for occluded shadows.
			public static Color subtractiveShadowColor;

			//Default sun light.
			public static Light sun;
		#endregion
		

        public static void FetchRenderSettings()
        {
            ambientEquatorColor = RenderSettings.ambientEquatorColor;
            ambientGroundColor = RenderSettings.ambientGroundColor;
            ambientIntensity = RenderSettings.ambientIntensity;
            ambientLight = RenderSettings.ambientLight;
            ambientMode = RenderSettings.ambientMode;
            // SphericalHarmonicsL2 is a struct, so the snapshot holds its own copy of the probe.
            ambientProbe = RenderSettings.ambientProbe;
            ambientSkyColor = RenderSettings.ambientSkyColor;
            customReflection = RenderSettings.customReflectionTexture;
            defaultReflectionMode = RenderSettings.defaultReflectionMode;
            defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
            flareFadeSpeed = RenderSettings.flareFadeSpeed;
            flareStrength = RenderSettings.flareStrength;
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogDensity = RenderSettings.fogDensity;
            fogEndDistance = RenderSettings.fogEndDistance;
            fogMode = RenderSettings.fogMode;
            fogStartDistance = RenderSettings.fogStartDistance;
            haloStrength = RenderSettings.haloStrength;
            reflectionBounces = RenderSettings.reflectionBounces;
            reflectionIntensity = RenderSettings.reflectionIntensity;
            // skybox, customReflection and sun are held by reference, so changes made to those
            // objects after the fetch are what get applied.
            skybox = RenderSettings.skybox;
            subtractiveShadowColor = RenderSettings.subtractiveShadowColor;
            sun = RenderSettings.sun;
        }

        /// <summary>
        /// Calling this before any fetch writes default values: zero numbers, all-zero colours, and
        /// a null skybox, reflection texture and sun.
        /// </summary>
        public static void ApplyRenderSettings()
        {
            RenderSettings.ambientEquatorColor = ambientEquatorColor;
            RenderSettings.ambientGroundColor = ambientGroundColor;
            RenderSettings.ambientIntensity = ambientIntensity;
            RenderSettings.ambientLight = ambientLight;
            RenderSettings.ambientMode = ambientMode;
            RenderSettings.ambientProbe = ambientProbe;
            RenderSettings.ambientSkyColor = ambientSkyColor;
            RenderSettings.customReflectionTexture = customReflection;
            RenderSettings.defaultReflectionMode = defaultReflectionMode;
            RenderSettings.defaultReflectionResolution = defaultReflectionResolution;
            RenderSettings.flareFadeSpeed = flareFadeSpeed;
            RenderSettings.flareStrength = flareStrength;
            RenderSettings.fog = fog;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.haloStrength = haloStrength;
            RenderSettings.reflectionBounces = reflectionBounces;
            RenderSettings.reflectionIntensity = reflectionIntensity;
            RenderSettings.skybox = skybox;
            RenderSettings.subtractiveShadowColor = subtractiveShadowColor;
            RenderSettings.sun = sun;
        }

        
    }



}
