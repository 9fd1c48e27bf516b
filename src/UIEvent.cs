/// <summary>
/// Three UI input kinds: double click, single click and drag, numbered 0 to 2.
/// </summary>
public enum UIEvent
{
    DoubleClick = 0,
    SingleClick = 1,
    Drag = 2,
}
