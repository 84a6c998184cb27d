using UnityEngine;

/// <summary>
/// Its presence marks the character view tool.
/// </summary>
public class CharacterViewController : SingleBehaviour<CharacterViewController> {
}
