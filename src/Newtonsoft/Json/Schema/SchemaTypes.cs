/*
 * Declare how a schema without an id gets one, and the validation event callback.
 */
namespace Newtonsoft.Json.Schema
{
    public enum UndefinedSchemaIdHandling
    {
        None = 0,
        UseTypeName = 1,
        UseAssemblyQualifiedName = 2,
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
