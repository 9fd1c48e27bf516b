/// <summary>
/// Two dialog outcomes, with OK as 0 and NO as 1.
/// </summary>
public enum DialogResult
{
    OK = 0,
    NO = 1,
}
