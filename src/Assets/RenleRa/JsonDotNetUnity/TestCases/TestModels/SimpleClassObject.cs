/*
 * An empty model class, with no members, in a test-models namespace.
 */
namespace Assets.RenleRa.JsonDotNetUnity.TestCases.TestModels
{
    public class SimpleClassObject
    {
    }
}
