// Stand-in for the ArabicSupport library: an empty namespace that src/ names only in a using line.
namespace ArabicSupport
{
    // Placeholder: a namespace exists only if it holds a type; this only makes the using line resolve.
    internal static class ArabicSupportPlaceholder
    {
    }
}
