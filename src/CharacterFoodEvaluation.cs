using UnityEngine;

/// <summary>
/// The character's taste: a score per food type, the thresholds that turn a score into love, like,
/// neutral, dislike or hate, and the spice amounts that count as passed.
/// </summary>
public class CharacterFoodEvaluation : MonoBehaviour {

	// Score thresholds, from highest to lowest.
	public float Love;
	public float Like;
	public float Neutral;
	public float Dislike;
	public float Hate;

	public float SaltThreshold;
	public float PepperThreshold;
	public float HotThreshold;
	public float SourThreshold;
	public float SoyThreshold;
	public float KetchupThreshold;
	public float DressingThreshold;

	/// <summary>
	/// Score per FoodType, indexed by (int)type.
	/// </summary>
	public float[] FoodScores;

	/// <summary>
	/// The score of a food type, 0 when it has none.
	/// </summary>
	public float GetFoodScore (FoodType type) {
		int i = (int)type;
		if(FoodScores == null || i < 0 || i >= FoodScores.Length) {
			return 0f;
		}
		return FoodScores[i];
	}
}
