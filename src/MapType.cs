/// <summary>
/// The names match the event names, so MapGenerator.GetMapType finds an event's map by name.
/// </summary>
public enum MapType
{
    Classic,
    EasterEvent,
    HalloweenEvent,
    WinterEvent
}
