using UnityEngine;

/// <summary>
/// Attach to anchor and bead objects that should be connected by LineConnector.
/// For repeated setups, place a prefab per bead and add this component there.
/// </summary>
public class LineConnectorPoint : MonoBehaviour
{
	/// <summary>
	/// No behaviour; FillPointsFromRoot only looks for this component's presence.
	/// </summary>
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
