/*
 * Declares an empty, sealed internal attribute type with no members.
 */
namespace Microsoft.CodeAnalysis
{ 
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
