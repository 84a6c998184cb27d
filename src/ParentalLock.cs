// Declared only: filled by the issue on the parents' links.
using UnityEngine;

public class ParentalLock {

	public delegate void ParentalLockDelegate(bool success);

	public static bool visible;

	public static void Show (ParentalLockDelegate callback) {
	}
}
