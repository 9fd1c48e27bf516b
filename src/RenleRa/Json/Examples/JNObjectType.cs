/*
 * Distinguishes a base-class object from a subclass object, as 0 and 1.
 */
namespace RenleRa.Json.Examples
{
    public enum JNObjectType
    {
        BaseClass = 0,
        SubClass = 1,
    }
}
