// Declared only: filled by the issue on the hose.
using UnityEngine;

public class Hose : MonoBehaviour {

	public delegate void HoseDelegate();

	public event HoseDelegate OnHoseTouched;
	public event HoseDelegate OnHoseReleaseed;
}
