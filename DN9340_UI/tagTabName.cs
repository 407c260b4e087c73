namespace DN9340_UI
{
	/// <summary>
	/// The pages of a channel in the unit window, as the nav bar buttons open them.
	/// </summary>
	public enum tagTabName
	{
		enLevelDelay,
		enFilters,
		enParametrics,
		enGraphic,
		enDynamic
	}
}
