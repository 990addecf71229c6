/*
 * Drives an Animation clip from the master scene's transition events. On Start it subscribes to
 * the three static events, turns off automatic playback, poses the object at clip time 0 and then
 * deactivates the object. The start event activates the object, each progress event samples the
 * clip at that value, and the finish event hides the object again. OnDestroy removes the handlers.
 */
using UnityEngine;
namespace Sollevik.MasterScene
{
    public class TransistionAnimation : MonoBehaviour
    {
        public Animation AnimationComponent;


        void Start()
        {
            AnimationComponent = GetComponent<Animation>();
            MasterScene_Manager._onTransistioning += MasterScene_Manager__onTransistioning;
            MasterScene_Manager._onStartTransistioning += MasterScene_Manager__onStartTransistioning;
            MasterScene_Manager._onFinishTransistioning += MasterScene_Manager__onFinishTransistioning;
            if (AnimationComponent)
            {
                // The clip should move only through SampleAnimation, never by playing on its own.
                AnimationComponent.playAutomatically = false;
                AnimationComponent.Stop();
                if (AnimationComponent && AnimationComponent.clip != null)
                    AnimationComponent.clip.SampleAnimation(gameObject, 0);
            }
            // The subscriptions made above stay active while the object is inactive, so the start
            // event can switch it back on.
            gameObject.SetActive(false);
        }



        private void MasterScene_Manager__onFinishTransistioning()
        {
            gameObject.SetActive(false);
        }

        private void MasterScene_Manager__onStartTransistioning()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The transition value is used directly as clip time in seconds; 0.5 poses the object half
        /// a second into the clip.
        /// </summary>
        private void MasterScene_Manager__onTransistioning(float Transistion)
        {
            if (AnimationComponent && AnimationComponent.clip != null)
                AnimationComponent.clip.SampleAnimation(gameObject, Transistion);
        }

        void OnDestroy()
        {
            MasterScene_Manager._onTransistioning -= MasterScene_Manager__onTransistioning;
            MasterScene_Manager._onStartTransistioning -= MasterScene_Manager__onStartTransistioning;
            MasterScene_Manager._onFinishTransistioning -= MasterScene_Manager__onFinishTransistioning;
        }
    }
}
