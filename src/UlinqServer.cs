/// <summary>
/// Holds one static, reassignable server address string for callers to read.
/// </summary>
public static class UlinqServer
{
    public static string URL = "http://192.168.1.21";
}
