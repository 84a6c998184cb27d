using UnityEngine;

/// <summary>
/// The character's eyes. At rest they look ahead, turned by ExtraRotation (set by the character
/// toward the camera); LookAtFood and LookAtTransform turn them to a target for some seconds.
/// Disable drops the target and refuses new ones until Enable. Reverse turns them away from what
/// they look at (or from the food at the mouth), up and to the other side, until Unreverse.
/// </summary>
public class CharacterEyesController : SingleBehaviour<CharacterEyesController> {

	public Transform Mouth;
	public Vector3 MouthCenter;
	public Transform HeadBone;
	public float ExtraRotation;
	
	public Transform[] Eyes;
	public float MaxAngle = 30f;
	public float TurnSpeed = 10f;
	
	[HideInInspector]
	public FoodGameObject lookAtFood;
	[HideInInspector]
	public Transform lookAtTransform;
	[HideInInspector]
	public bool disabled;
	[HideInInspector]
	public bool reversed;
	[HideInInspector]
	public Vector2 angles;
	
	private float lookTimer;
	private Quaternion[] restRotations;
	
	void Start () {
		restRotations = new Quaternion[Eyes.Length];
		for(int i = 0; i < Eyes.Length; i++) {
			restRotations[i] = Eyes[i].localRotation;
		}
		MouthCenter = Mouth.position;
	}
	
	/// <summary>
	/// Looks at the food for some seconds. Refused while disabled or while a LookAtTransform still
	/// runs, unless forced.
	/// </summary>
	public void LookAtFood (FoodGameObject fgo, float seconds, bool force = false) {
		if(fgo == null || (!force && (disabled || GotLookAtTransform()))) {
			return;
		}
		lookAtFood = fgo;
		lookAtTransform = null;
		lookTimer = seconds;
	}

	public void LookAtTransform (Transform t, float seconds) {
		if(disabled) {
			return;
		}
		lookAtTransform = t;
		lookAtFood = null;
		lookTimer = seconds;
	}

	/// <summary>
	/// Whether a LookAtTransform look still runs.
	/// </summary>
	public bool GotLookAtTransform () {
		return lookAtTransform != null && lookTimer > 0;
	}

	public void Disable () {
		disabled = true;
		lookAtFood = null;
		lookAtTransform = null;
		lookTimer = 0;
	}

	public void Enable () {
		disabled = false;
	}

	public void Reverse () {
		reversed = true;
	}

	public void Unreverse () {
		reversed = false;
	}
	
	void LateUpdate () {
		MouthCenter = Mouth.position;
		lookTimer -= Time.deltaTime;
		
		Vector3 target = Vector3.zero;
		bool gotTarget = false;
		if(lookTimer > 0 && lookAtFood != null) {
			target = lookAtFood.GetCenterInWorld();
			gotTarget = true;
		} else if(lookTimer > 0 && lookAtTransform != null) {
			target = lookAtTransform.position;
			gotTarget = true;
		} else if(reversed) {
			FoodGameObject fgo = CharacterMouth.Instance.GotFood();
			if(fgo != null) {
				target = fgo.GetCenterInWorld();
				gotTarget = true;
			}
		}
		
		// Angles (pitch, yaw) from the eyes' rest pose, at most MaxAngle.
		Vector2 targetAngles = new Vector2(0, ExtraRotation);
		if(gotTarget) {
			Vector3 d = Quaternion.Inverse(Eyes[0].parent.rotation * restRotations[0]) * (target - Eyes[0].position);
			targetAngles.x = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
			targetAngles.y = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
		}
		if(reversed) {
			targetAngles.x = -MaxAngle;
			targetAngles.y = targetAngles.y > 0 ? -MaxAngle : MaxAngle;
		}
		targetAngles.x = Mathf.Clamp(targetAngles.x, -MaxAngle, MaxAngle);
		targetAngles.y = Mathf.Clamp(targetAngles.y, -MaxAngle, MaxAngle);
		
		angles = Vector2.Lerp(angles, targetAngles, Mathf.Clamp01(Time.deltaTime * TurnSpeed));
		for(int i = 0; i < Eyes.Length; i++) {
			Eyes[i].localRotation = restRotations[i] * Quaternion.Euler(angles.x, angles.y, 0);
		}
	}
}
