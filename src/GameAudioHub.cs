/*
 * Public fields hold each sound effect, in groups: food, glass and water, tray, shelf and fridge,
 * juicer and blender, then the egg clock.
 */
using UnityEngine;

/// <summary>
/// The game's sounds, one per field.
/// </summary>
public class GameAudioHub : SingleBehaviour<GameAudioHub>
{
	public SAEffect FoodSelectPop;
	public SAEffect FoodStartScaleAttachment;
	public SAEffect FoodCancelScaleAttachment;
	public SAEffect FoodAttached;
	public SAEffect FoodHitWall;
	/// <summary>
	/// Food hits are split by what the food strikes: wall, other food, plate or metal.
	/// </summary>
	public SAEffect FoodHitFood;
	public SAEffect FoodHitPlate;
	public SAEffect FoodHitMetal;
	public SAEffect FoodCut;
	public SAEffect FoodRoughness;
	public SAEffect FoodInJuicer;

	public SAEffect GlassHitTable;
	public SAEffect WaterTapLoop;

	public SAEffect TrayOpen;
	public SAEffect TrayClose;
	public SAEffect ShelfOpen;
	public SAEffect ShelfClose;
	public SAEffect FridgeOpen;
	public SAEffect FridgeClose;
	public SAEffect FridgeAmbiace;

	public SAEffect JuicerButton;
	public SAEffect JuicerCloseLid;
	public SAEffect JuicerPourLoop;
	public SAEffect BlendingEmptyLoop;
	public SAEffect BlendingFoodLoop;
	public SAEffect PuffEffect;

	/// <summary>
	/// The egg clock's ticking, its winding and its ring.
	/// </summary>
	public SAEffect TickingNoiseLoop;
	public SAEffect EggClockWind;
	public SAEffect EggClockRing;
}
