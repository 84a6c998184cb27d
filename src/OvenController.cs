// Declared only: filled by the issue on the oven.
using UnityEngine;

public class OvenController : SingleBehaviour<OvenController> {

	public delegate void OvenDelegate();

	public event OvenDelegate OnOvenOpen;
	public event OvenDelegate OnOvenClose;
}
