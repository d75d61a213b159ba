/*
 * Declares an empty, sealed internal attribute type deriving directly from Attribute.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed class IsReadOnlyAttribute : Attribute { 
    }
}
