using UnityEngine;

/// <summary>
/// Base of the game's singletons: Instance is the live object of type T. Awake stores it and
/// OnDestroy clears it. A subclass that declares its own Awake or OnDestroy hides these, so
/// Instance also looks the object up in the running scene when nothing live is stored.
/// </summary>
public class SingleBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance {
		get {
			// A destroyed object compares equal to null, so a stale one is looked up again.
			if(instance == null) {
				instance = Object.FindObjectOfType<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake() {
		instance = this as T;
	}

	protected virtual void OnDestroy() {
		if((object)instance == (object)this) {
			instance = null;
		}
	}
}
