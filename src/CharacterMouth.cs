// Declared only: filled by the issue on the character.
using UnityEngine;

public class CharacterMouth : SingleBehaviour<CharacterMouth> {

	/// <summary>
	/// The dragged food at the mouth, else null.
	/// </summary>
	public FoodGameObject GotFood () {
		return null;
	}
}
