// Stand-in for the UIToolBox library: an empty namespace that src/ names only in a using line.
namespace UIToolBox
{
    // Placeholder: a namespace exists only if it holds a type; this only makes the using line resolve.
    internal static class UIToolBoxPlaceholder
    {
    }
}
