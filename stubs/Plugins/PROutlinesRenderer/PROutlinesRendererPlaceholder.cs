// Stand-in for the PROutlinesRenderer library: an empty namespace that src/ names only in a using line.
namespace PROutlinesRenderer
{
    // Placeholder: a namespace exists only if it holds a type; this only makes the using line resolve.
    internal static class PROutlinesRendererPlaceholder
    {
    }
}
