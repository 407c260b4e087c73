namespace VslideLib
{
/// <summary>
/// Values run zero to three in declared order; reordering changes stored numbers.
/// </summary>
public enum ThumbStyleConstants
{
  tscNormal,
  tscPointedLeft,
  tscPointedRight,
  tscLined,
}

public enum TickMarkConstants
{
  vtmcNone,
  vtmcLeft,
  vtmcRight,
  vtmcBoth,
}

public enum BevelConstants
{
  /// <summary>
  /// bcNone, being zero, is this type's default value.
  /// </summary>
  bcNone,
  bcRaised,
  bcInset,
  bcLowered,
}

}
