/*
 * Tests the equipment screen's orbit camera and the space camera's aspect fitting. LoadOrbitCamera
 * builds a FreeLook rig carrying FreeLockController and FreeLockZoom. The tests set mouse axes,
 * buttons and touches, step frames, and read what Cinemachine's input axes return or how the
 * orbits scale. The last test changes the screen resolution and compares the camera rect with the
 * global shader vector _CameraRect.
 */
using Cinemachine;
using EvbeZo.StarTrek;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CameraTests : EngineTest
    {
        // The orbit camera of the equipment screen: a FreeLook rig with the touch/mouse controller and the zoom.
        static (CinemachineFreeLook rig, FreeLockZoom zoom) LoadOrbitCamera()
        {
            FreeLockZoom zoom = null;
            LoadScene("Equipment", () =>
            {
                var rig = Add<CinemachineFreeLook>("FreeLook");
                rig.gameObject.AddComponent<FreeLockController>().MouseButton = 1;
                zoom = rig.gameObject.AddComponent<FreeLockZoom>();
            });
            // The rig is a local of the scene callback, so it is fetched back from the zoom's own
            // object.
            return (zoom.GetComponent<CinemachineFreeLook>(), zoom);
        }

        /// <summary>
        /// deltaPosition is the movement this frame, so the finger was at position minus delta on
        /// the frame before.
        /// </summary>
        static Touch Finger(float x, float y, float dx, float dy) => new Touch { position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy) };

        [Fact]
        public void The_orbit_camera_turns_only_while_the_mouse_button_is_held_or_one_finger_drags()
        {
            LoadOrbitCamera();
            float X() => CinemachineCore.GetInputAxis("Mouse X");
            float Y() => CinemachineCore.GetInputAxis("Mouse Y");

            Input.SetAxis("Mouse X", 0.4f);
            Input.SetAxis("Mouse Y", -0.2f);
            EngineLoop.Step(Frame);
            // Without the right mouse button (button 1), the axes set on Input do not reach
            // Cinemachine, which reads 0.
            Assert.Equal((0f, 0f), (X(), Y()));
            Input.SetMouseButton(1, true);
            EngineLoop.Step(Frame);
            Assert.Equal((0.4f, -0.2f), (X(), Y()));
            Input.SetMouseButton(1, false);

            Input.SetTouches(Finger(500, 500, 50, 20));
            EngineLoop.Step(Frame);
            EngineLoop.Step(Frame);
            // A one-finger drag still reads 0 on its first two frames and only comes through on
            // the third, as the delta times -0.1: (50, 20) gives (-5, -2).
            Assert.Equal((0f, 0f), (X(), Y()));
            EngineLoop.Step(Frame);
            Assert.Equal((-5f, -2f), (X(), Y()));

            Input.SetTouches(Finger(500, 500, 0.02f, 0.02f));
            EngineLoop.Step(Frame);
            // A drag of 0.02 pixels is too small and yields no turning.
            Assert.Equal((0f, 0f), (X(), Y()));

            Input.SetMouseButton(1, true);
            Input.SetTouches(Finger(500, 500, 50, 20), Finger(700, 500, 10, 0));
            EngineLoop.Step(Frame);
            // Two fingers block turning even while the mouse button is held, because two fingers
            // are the pinch gesture.
            Assert.Equal((0f, 0f), (X(), Y()));
        }

        [Fact]
        public void Scrolling_and_SetZoom_ease_the_orbits_between_their_min_and_max_scale()
        {
            var (rig, zoom) = LoadOrbitCamera();
            // At the starting scale 0.5, each orbit's height and radius equal the base values,
            // since they are scaled by 0.5 + scale.
            Assert.Equal((4.5f, 1.75f), (rig.m_Orbits[0].m_Height, rig.m_Orbits[0].m_Radius));

            zoom.SetZoom(1f);
            EngineLoop.Step(Frame);
            // Eases from 0.5 toward the target 1: one frame moves it only 0.005, and 10 s brings
            // it within 0.01.
            Assert.Equal(0.505f, zoom.currentScale, 4);
            EngineLoop.Run(10f);
            Assert.InRange(zoom.currentScale, 0.99f, 1f);
            // Orbit values follow base × (0.5 + scale), for example 4.5 × 1.5 = 6.75 in height for
            // the top orbit at full scale.
            Assert.Equal(4.5f * (0.5f + zoom.currentScale), rig.m_Orbits[0].m_Height, 4);
            Assert.Equal(1.3f * (0.5f + zoom.currentScale), rig.m_Orbits[2].m_Radius, 4);

            Input.SetAxis("Mouse ScrollWheel", -1f);
            EngineLoop.Run(1f);
            Input.SetAxis("Mouse ScrollWheel", 0f);
            EngineLoop.Run(10f);
            // A second of negative scrolling drives the target to 0, and the scale eases down to
            // it.
            Assert.InRange(zoom.currentScale, 0f, 0.01f);
            Assert.InRange(rig.m_Orbits[1].m_Radius, 1.5f, 1.53f);

            zoom.SetZoomInverted(0.25f);
            EngineLoop.Run(10f);
            // The inverted setter targets 1 - 0.25 = 0.75.
            Assert.InRange(zoom.currentScale, 0.74f, 0.75f);
        }

        [Fact]
        public void A_pinch_zoom_keeps_its_scale_after_the_fingers_lift()
        {
            var (rig, zoom) = LoadOrbitCamera();

            // Each finger moved 100 px outward from x = 500, so the fingers spread from 0 to 200
            // px apart in one frame.
            Input.SetTouches(Finger(400, 500, -100, 0), Finger(600, 500, 100, 0));
            EngineLoop.Step(Frame);
            Input.SetTouches();
            float pinched = zoom.currentScale;
            // The pinch sets the scale to about 0.7 at once, with no easing.
            Assert.InRange(pinched, 0.69f, 0.71f);

            EngineLoop.Run(5f);
            // After the fingers lift, 5 s of frames must not ease the scale away from the pinched
            // value.
            Assert.Equal(pinched, zoom.currentScale, 3);
            Assert.Equal(4.5f * (0.5f + pinched), rig.m_Orbits[0].m_Height, 2);
        }

        [Fact]
        public void The_camera_is_letterboxed_or_pillarboxed_to_16_by_9_and_the_shaders_get_its_rect()
        {
            Camera camera = null;
            LoadScene("Space", () =>
            {
                camera = Add<Camera>("Main Camera");
                camera.tag = "MainCamera";
                camera.gameObject.AddComponent<KeepAspectRatio>();
                Add<GrabPassDistortionFix>("Distortion");
            });
            // The rect is packed as (x, y, width, height).
            Vector4 Global() => Shader.GetGlobalVector("_CameraRect");
            void Near(Vector4 expected, Vector4 actual) => Assert.True((expected - actual).sqrMagnitude < 1e-10f, expected + " != " + actual);
            Vector4 View() => new Vector4(camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height);
            void ShowsOnScreen(int width, int height, Vector4 view)
            {
                Screen.SetResolution(width, height, true);
                // Two frames pass before the check, so the resized screen reaches both the camera
                // rect and the shader global.
                EngineLoop.Step(Frame);
                EngineLoop.Step(Frame);
                Near(view, View());
                Near(view, Global());
            }

            // Before any resize, the global already holds the full-screen rect.
            Near(new Vector4(0, 0, 1, 1), Global());
            // 1024×768 is taller than 16:9: the view is 1024 / (16/9) = 576 px high, 576 / 768 =
            // 0.75, with (1 - 0.75) / 2 = 0.125 of bars above and below.
            ShowsOnScreen(1024, 768, new Vector4(0, 0.125f, 1, 0.75f));
            // 2560×1080 is wider: 1080 × 16/9 = 1920 px, 1920 / 2560 = 0.75 of the width, with
            // 0.125 pillars on each side.
            ShowsOnScreen(2560, 1080, new Vector4(0.125f, 0, 0.75f, 1));

            camera.tag = "Untagged";
            Screen.SetResolution(1920, 1080, true);
            EngineLoop.Step(Frame);
            Near(new Vector4(0, 0, 1, 1), View());
            // Once the camera is untagged, the global keeps the last pillarbox rect instead of
            // following the camera.
            Near(new Vector4(0.125f, 0, 0.75f, 1), Global());
        }
    }
}
