// Declared only: filled by the issue on the character.
using UnityEngine;

public class CharacterEyesController : SingleBehaviour<CharacterEyesController> {

	public Vector3 MouthCenter;
	public Transform HeadBone;
	public float ExtraRotation;

	public void LookAtFood (FoodGameObject fgo, float seconds, bool force = false) {
	}

	public void LookAtTransform (Transform t, float seconds) {
	}

	public bool GotLookAtTransform () {
		return false;
	}

	public void Disable () {
	}

	public void Enable () {
	}

	public void Reverse () {
	}

	public void Unreverse () {
	}
}
