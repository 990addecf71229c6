/*
 * Draws lines through an ordered list of transforms and splits the chain wherever a point is
 * missing or inactive. Each LateUpdate first hides every pooled LineRenderer. DrawSegment then
 * reactivates one, or clones a new one from the template, for each run of two or more active
 * points.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineConnector : MonoBehaviour
{
	[Tooltip("Ordered objects to connect with lines (anchors + beads).")]
	public List<Transform> Points = new List<Transform>();

	[Tooltip("Template LineRenderer to copy settings from.")]
	public LineRenderer LineTemplate;

	public Transform ConnectorRoot;

	private readonly List<LineRenderer> segments = new List<LineRenderer>();

	void Start()
	{
		// Optional: hide template if present in scene
		if (LineTemplate == null)
		{
            Debug.LogError("LineTemplate is not assigned in LineConnector.");
			return;
		}

		// Zero positions keep the template itself from drawing anything.
		LineTemplate.positionCount = 0;
	}

	void LateUpdate()
	{
        foreach (LineRenderer seg in segments)
            seg.gameObject.SetActive(false);
		if (Points == null || Points.Count < 2 || LineTemplate == null)
			return;

		// Collect active point positions in chain formation (break chain if inactive object).
		List<Vector3> segment = new List<Vector3>();
		int segmentIndex = 0;

		// Points A, B, C (inactive), D, E, F give two lines, A–B and D–E–F. A lone active point
		// between gaps draws nothing.
		for (int i = 0; i < Points.Count; i++)
		{
			Transform t = Points[i];
			if (t != null && t.gameObject.activeSelf)
			{
				segment.Add(t.position);
			}
			else
			{
				DrawSegment(segment, ref segmentIndex);
				segment.Clear();
			}
		}

		DrawSegment(segment, ref segmentIndex);
	}

	private void DrawSegment(List<Vector3> segment, ref int segmentIndex)
	{
		if (segment.Count < 2)
			return;

		LineRenderer lr;
		if (segmentIndex < segments.Count)
		{
			lr = segments[segmentIndex];
			lr.gameObject.SetActive(true);
		}
		else
		{
			// The pool only grows, and surplus renderers stay inactive until they are reused.
			lr = Instantiate(LineTemplate, transform);
			segments.Add(lr);
		}

		lr.positionCount = segment.Count;
		lr.SetPositions(segment.ToArray());
		lr.loop = false;
		segmentIndex++;
	}

	/// <summary>
	/// Helper to populate points from hierarchy order:
	/// all LineConnectorPoint components under the given root.
	/// </summary>
	public void FillPointsFromRoot(Transform root)
	{
		// Order follows GetComponentsInChildren depth-first with the root included, and points
		// inactive at fill time are left out.
		Points.Clear();
		if (root == null)
			return;

		foreach (LineConnectorPoint p in root.GetComponentsInChildren<LineConnectorPoint>())
		{
			Points.Add(p.transform);
		}
	}
}
