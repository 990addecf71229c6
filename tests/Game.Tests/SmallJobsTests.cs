/*
 * Covers several small components: RandomPosition and RandomRotation with their ranges, spaces and
 * CleanUp, VibrateDevice with its stored switch and static DisableVibrations flag, and
 * StringCompare's exact match. The randomisers sit under a parent moved to x = 100 and turned 90
 * degrees about y. Local and world results therefore differ, and each check shows which space was
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SmallJobsTests : EngineTest
    {
        [Fact]
        public void Randomisers_apply_within_their_ranges_in_their_space_and_clean_up_as_coded()
        {
            RandomPosition localPosition = null, worldPosition = null, untouched = null;
            RandomRotation localRotation = null, worldRotation = null;
            LoadScene("Field", () =>
            {
                var parent = new GameObject("Parent").transform;
                // The parent's offset and turn make a local result differ from a world one.
                parent.position = new Vector3(100, 0, 0);
                parent.rotation = Quaternion.Euler(0, 90, 0);
                // Every position randomiser starts at (5, 5, 5) and may move by up to ±1, ±2 and
                // ±3 on x, y and z.
                RandomPosition Position(string name, Space space, bool applyOnStart)
                {
                    var random = Add<RandomPosition>(name, parent);
                    random.InitialPosition = new Vector3(5, 5, 5);
                    random.PositionMin = new Vector3(-1, -2, -3);
                    random.PositionMax = new Vector3(1, 2, 3);
                    random.PositionSpace = space;
                    random.ApplyOnStart = applyOnStart;
                    return random;
                }
                RandomRotation Rotation(string name, Space space)
                {
                    var random = Add<RandomRotation>(name, parent);
                    random.RotationMin = new Vector3(0, 10, 0);
                    random.RotationMax = new Vector3(0, 60, 0);
                    random.RotationSpace = space;
                    random.ApplyOnStart = true;
                    return random;
                }
                localPosition = Position("LocalPosition", Space.Self, true);
                worldPosition = Position("WorldPosition", Space.World, true);
                // With ApplyOnStart off, this one stays at a local position of zero.
                untouched = Position("Untouched", Space.Self, false);
                localRotation = Rotation("LocalRotation", Space.Self);
                worldRotation = Rotation("WorldRotation", Space.World);
            });

            // Checks each axis of an offset against its own range.
            void InRange(Vector3 offset)
            {
                Assert.InRange(offset.x, -1f, 1f);
                Assert.InRange(offset.y, -2f, 2f);
                Assert.InRange(offset.z, -3f, 3f);
            }
            // The up axis must stay within 0.01 degrees of world up, so only a turn about y is
            // allowed, and the y angle must fall in the range.
            void TurnedAboutY(Quaternion rotation, float min, float max)
            {
                Assert.True(Vector3.Angle(rotation * Vector3.up, Vector3.up) < 0.01f);
                Assert.InRange(rotation.eulerAngles.y, min, max);
            }
            InRange(localPosition.transform.localPosition - localPosition.InitialPosition);
            // The world offset is measured from the world position, and the world rotation must
            // stay within 10 to 60 even though the parent is turned 90.
            InRange(worldPosition.transform.position - worldPosition.InitialPosition);
            Assert.Equal(Vector3.zero, untouched.transform.localPosition);
            TurnedAboutY(localRotation.transform.localRotation, 10f, 60f);
            TurnedAboutY(worldRotation.transform.rotation, 10f, 60f);

            localPosition.CleanUp();
            worldPosition.CleanUp();
            localRotation.CleanUp();
            worldRotation.CleanUp();

            // CleanUp puts the position back at InitialPosition and sets the rotation to 35
            // degrees, the middle of 10 and 60, in each one's own space.
            Assert.True(Vector3.Distance(localPosition.transform.localPosition, new Vector3(5, 5, 5)) < 1e-4f);
            Assert.True(Vector3.Distance(worldPosition.transform.position, new Vector3(5, 5, 5)) < 1e-4f);
            TurnedAboutY(localRotation.transform.localRotation, 34.99f, 35.01f);
            TurnedAboutY(worldRotation.transform.rotation, 34.99f, 35.01f);
        }

        [Fact]
        public void The_vibration_setting_is_stored_read_back_on_the_next_start_and_silences_vibrate()
        {
            // Logged when a vibration is attempted on a platform without support, so counting it
            // shows whether a _Vibrate call got through.
            const string line = "Vibration not supported on this platform.";
            VibrateDevice device = null;
            Toggle toggle = null;
            void StartSettings() => LoadScene("Settings", () =>
            {
                device = Add<VibrateDevice>("Vibration");
                toggle = Add<Toggle>("VibrateToggle", device.transform);
                device.VibrateToggle = toggle;
                toggle.onValueChanged.AddListener(device._AllowVibrations);
            });

            StartSettings();
            // With nothing stored, the toggle starts on and a call vibrates.
            Assert.True(toggle.isOn);
            device._Vibrate(0.2f);
            Assert.Single(Log, l => l.text == line);

            // Turning the toggle off stores the choice. The static flag is cleared before the
            // restart, so its true value afterwards must come from the stored setting.
            toggle.isOn = false;
            EngineLoop.Reset();
            VibrateDevice.DisableVibrations = false;
            StartSettings();

            Assert.False(toggle.isOn);
            Assert.True(VibrateDevice.DisableVibrations);
            device._Vibrate(0.2f);
            // Still one line: the call made while vibrations were disabled logged nothing.
            Assert.Single(Log, l => l.text == line);

            // Turning the toggle on clears the flag, yet the disabled component's call logs
            // nothing new.
            toggle.isOn = true;
            device.enabled = false;
            device._Vibrate(0.2f);
            Assert.False(VibrateDevice.DisableVibrations);
            Assert.Single(Log, l => l.text == line);
        }

        [Fact]
        public void CheckString_fires_OnCorrect_only_for_the_exact_target_text()
        {
            var fired = new List<string>();
            StringCompare riddle = null;
            LoadScene("Riddle", () =>
            {
                riddle = Add<StringCompare>("Riddle");
                riddle.TargetText = "Ave Maria";
                riddle.OnCorrect.AddListener(() => fired.Add("correct"));
                riddle.OnNotCorrect.AddListener(() => fired.Add("not correct"));
            });

            // The comparison is case sensitive: the lowercase text fires OnNotCorrect, and only
            // the exact text fires OnCorrect.
            riddle.CheckString("ave maria");
            riddle.CheckString("Ave Maria");

            Assert.Equal(new[] { "not correct", "correct" }, fired);
        }
    }
}
