/// <summary>
/// Seasonal events an avatar can be tied to; None means no event.
/// </summary>
public enum SpecialEvent
{
    None,
    Christmas,
    StValentin
}
