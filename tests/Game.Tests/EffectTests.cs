/*
 * Checks visual effect components: line connectors that draw polylines through marker points, and
 * a thruster scaler driven by a ship's movement. The connector tests build points under a root and
 * let the connector collect them. They then toggle points and compare each drawn line's positions
 * with the beads' positions. The thruster tests feed movement through Pilot each frame and read
 * the flame's local scale after the engine has run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EffectTests : EngineTest
    {
        [Fact]
        public void Lines_chain_the_active_points_and_an_inactive_point_breaks_the_chain()
        {
            LineConnector connector = null;
            LineRenderer template = null;
            GameObject[] beads = null;
            LoadScene("Rosary", () =>
            {
                template = Add<LineRenderer>("LineTemplate");
                template.positionCount = 2;
                var root = new GameObject("Beads").transform;
                // Six beads zigzag between y 0 and y 1 (at x 0 to 5), so every segment of a drawn
                // line is distinguishable.
                beads = Enumerable.Range(0, 6).Select(i =>
                {
                    var bead = Add<LineConnectorPoint>("Bead" + i, root).gameObject;
                    bead.transform.position = new Vector3(i, i % 2, 0);
                    return bead;
                }).ToArray();
                connector = Add<LineConnector>("Chain");
                connector.LineTemplate = template;
                connector.FillPointsFromRoot(root);
            });
            // Reads all positions of a line in order, for comparison with a bead list.
            Vector3[] Line(LineRenderer line) => Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray();
            Vector3[] Beads(params int[] indices) => indices.Select(i => beads[i].transform.position).ToArray();
            // GetComponentsInChildren skips inactive objects by default, so this returns only the
            // lines currently shown.
            LineRenderer[] Drawn() => connector.GetComponentsInChildren<LineRenderer>();

            // The template's positions are cleared once the connector has used it, so it draws
            // nothing itself.
            Assert.Equal(0, template.positionCount);
            var whole = Assert.Single(Drawn());
            Assert.Equal(Beads(0, 1, 2, 3, 4, 5), Line(whole));
            Assert.False(whole.loop);

            // Hiding bead 2 splits the chain into 0–1 and 3–5.
            beads[2].SetActive(false);
            EngineLoop.Step(Frame);
            Assert.Equal(new[] { Beads(0, 1), Beads(3, 4, 5) }, Drawn().Select(Line));

            // Hiding bead 4 as well leaves runs 0–1, 3 and 5; the single-bead runs draw nothing,
            // so only one line remains.
            beads[4].SetActive(false);
            EngineLoop.Step(Frame);
            Assert.Equal(new[] { Beads(0, 1) }, Drawn().Select(Line));

            beads[2].SetActive(true);
            beads[4].SetActive(true);
            EngineLoop.Step(Frame);
            Assert.Equal(new[] { Beads(0, 1, 2, 3, 4, 5) }, Drawn().Select(Line));
            // Two line children remain although only one is drawn: the spare line stays as an
            // inactive child.
            Assert.Equal(2, connector.transform.childCount);
        }

        [Fact]
        public void A_connector_without_a_template_or_two_points_draws_nothing_and_a_missing_template_is_logged()
        {
            LineConnector untemplated = null, single = null;
            LoadScene("Rosary", () =>
            {
                var a = new GameObject("A").transform;
                var b = new GameObject("B").transform;
                untemplated = Add<LineConnector>("Untemplated");
                untemplated.Points.AddRange(new[] { a, b });
                single = Add<LineConnector>("Single");
                single.LineTemplate = Add<LineRenderer>("LineTemplate");
                single.Points.Add(a);
            });
            EngineLoop.Step(Frame);

            // The missing template is reported exactly once, even though the scene ran a frame,
            // and the connector with one point adds no line either.
            Assert.Single(Log, l => l.type == LogType.Error && l.text == "LineTemplate is not assigned in LineConnector.");
            Assert.Equal(0, untemplated.transform.childCount);
            Assert.Equal(0, single.transform.childCount);
            Assert.DoesNotContain(Log, l => l.type == LogType.Exception);
        }

        /// <summary>
        /// Writes Stick into the ship controller's movement each frame, standing in for player
        /// input.
        /// </summary>
        class Pilot : MonoBehaviour
        {
            public Vector3 Stick;
            void Update() => GetComponent<ShipController>().movement = Stick;
        }

        [Fact]
        public void The_thruster_stretches_as_the_ship_moves_forward_and_shrinks_back_when_it_stops()
        {
            Pilot pilot = null;
            Transform flame = null;
            LoadScene("Level", () =>
            {
                var ship = Add<ShipController>("Ship", null, typeof(Rigidbody));
                ship.GetComponent<Rigidbody>().isKinematic = true;
                pilot = ship.gameObject.AddComponent<Pilot>();
                var scaler = Add<DirectionalMovementScaler>("Thruster", ship.transform);
                scaler.shipController = ship;
                scaler.minScale = Vector3.one;
                scaler.maxScale = new Vector3(3, 1, 1);
                scaler.maxSpeed = 1;
                flame = scaler.transform;
            });

            // Full forward movement: after one frame the flame is already past a third of its
            // stretch, and after a second it is almost fully stretched to 3.
            pilot.Stick = new Vector3(1, 0, 0);
            EngineLoop.Step(Frame);
            Assert.InRange(flame.localScale.x, 1.3f, 1.4f);
            EngineLoop.Run(1f);
            Assert.InRange(flame.localScale.x, 2.99f, 3f);
            // Only the x axis differs between minScale and maxScale, so y stays at 1.
            Assert.Equal(1f, flame.localScale.y, 4);

            // When movement stops, the scale shrinks back to 1 within a second.
            pilot.Stick = Vector3.zero;
            EngineLoop.Run(1f);
            Assert.InRange(flame.localScale.x, 1f, 1.01f);
        }

        [Fact]
        public void Only_movement_along_the_thruster_stretches_it_scaled_by_the_speed()
        {
            Pilot pilot = null;
            Transform ship = null, flame = null;
            LoadScene("Level", () =>
            {
                var controller = Add<ShipController>("Ship", null, typeof(Rigidbody));
                controller.GetComponent<Rigidbody>().isKinematic = true;
                ship = controller.transform;
                pilot = controller.gameObject.AddComponent<Pilot>();
                var scaler = Add<DirectionalMovementScaler>("Engine", ship);
                scaler.shipController = controller;
                // The scale goes to a separate flame object rather than the scaler's own
                // transform.
                scaler.targetTransform = flame = new GameObject("Flame").transform;
                flame.SetParent(ship, false);
                scaler.maxScale = new Vector3(3, 1, 1);
                scaler.maxSpeed = 1;
            });
            float StretchAfter(Vector3 stick)
            {
                pilot.Stick = stick;
                EngineLoop.Run(2f);
                return flame.localScale.x;
            }

            // Half speed along the thruster gives halfway between 1 and 3, that is 2; moving
            // sideways or backwards leaves the scale at 1.
            Assert.Equal(2f, StretchAfter(new Vector3(0.5f, 0, 0)), 3);
            Assert.Equal(1f + Mathf.Sqrt(2f), StretchAfter(new Vector3(1, 1, 0)), 3);
            Assert.Equal(1f, StretchAfter(new Vector3(0, 1, 0)), 3);
            Assert.Equal(1f, StretchAfter(new Vector3(-1, 0, 0)), 3);
            // After a 180 degree turn, moving in negative x is forward for the thruster, so it
            // stretches fully to 3.
            ship.rotation = Quaternion.Euler(0, 0, 180);
            Assert.Equal(3f, StretchAfter(new Vector3(-1, 0, 0)), 3);
        }
    }
}
