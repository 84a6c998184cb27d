/*
 * Shared enumerations for the game: character states and identities, food object states, food
 * types with the reactions and tastes tied to them, touch phases, kitchen tools and cooking
 * effects.
 */
using UnityEngine;

public enum CharacterState {
	IDLE,
	EATING,
	GAPEING,
	REACTING,
	BUSY,
}


public enum Character {
	GIRL,
	BOY,
	MONSTER,
}

public enum FoodGameObjectState {
	NORMAL,
	FLOATING,
	FALLING,
	EATING,
}

/**
 * All foodtypes used in the game.
 */ 
public enum FoodType {
    /// <summary>
    /// TRASH is the first member, so it is the zero default of any unset FoodType.
    /// </summary>
    TRASH,
    BREAD,
    BROCCOLI,
    CARROT,
    FISH,
    MEAT,
    MONSTER_FRUIT,
    MUSHROOM,
    PEAR,
    POTATO,
    SALLAD,
    SAUSAGE,
    TOMATO,
    CORN,
    PINEAPPLE,
    CHICKEN,
    SHRIMP,
    WATERMELON,
    PEACH,
    ORANGE,
    STRAWBERRY,
    ONION,
    RICE,
    SPAGHETTI,
    SQUID,
}

/**
 * Attributes which apply to a FoodType, like 'NEUTRAL' or 'HATE'
 */ 
public enum FoodValue {
	/// <summary>
	/// NONE is the first member, so an unset FoodValue reads as NONE.
	/// </summary>
	NONE,
    LOVE,
    LIKE,
    NEUTRAL,
    DISLIKE,
    HATE,
    IGNORE,
	SALTY,
	PEPPERY,
	HOT,
	SOUR,
	WARM,
	BURP,
	SUPER_LOVE,
	CONFUSED,
	SPIT_OUT,
	FAINT,
}

public enum SpiceTaste {
	SALT,
	PEPPER,
	HOT_SAUCE,
	LEMON,
	SOY,
	KETCHUP,
	DRESSING,
}

/// <summary>
/// Press, Hold and Release name the phases of a single touch.
/// </summary>
public enum STTouchState {
	Press,
	Hold,
	Release,
}

public enum ToolType {
	CharacterView,
	CuttingBoard,
	Boiler,
	FryingPan,
	Juicer,
	Oven,
	DeepFryer,
}
public enum ToolEffect {
	FRYING,
	BOILING,
	BAKEING,
	DEEP_FRYING,
}
