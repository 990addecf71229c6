using UnityEngine;

/// <summary>
/// The grid that gemstones are placed on: it follows where the mouse points on its plane (the plane through the grid,
/// facing its up direction).
/// </summary>
public class UniversalHexagonGrid : MonoBehaviour
{
    public Vector3 MousePosition { get; private set; }

    void Update()
    {
        if (!Camera.main)
            return;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (new Plane(transform.up, transform.position).Raycast(ray, out float distance))
            MousePosition = ray.GetPoint(distance);
    }
}
