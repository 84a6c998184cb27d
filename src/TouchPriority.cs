/// <summary>
/// The order in which SimplyTouch hands the touches to its delegates: lower values run first.
/// A press reaches the GUI's tray button, the tray, the glass, the tool, the food in the fridge,
/// the fridge and shelf, then the food on the table.
/// </summary>
public enum TouchPriority {
	GUI,
	TRAY,
	GLASS,
	TOOL,
	FRIDGE_FOOD,
	SHELVES,
	FOOD,
}
