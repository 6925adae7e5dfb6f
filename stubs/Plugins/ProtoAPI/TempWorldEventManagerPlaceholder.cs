// Stand-in for the ProtoAPI.TempWorldEventManager library: an empty namespace that src/ names only in a using line.
namespace ProtoAPI.TempWorldEventManager
{
    // Placeholder: a namespace exists only if it holds a type; this only makes the using line resolve.
    internal static class TempWorldEventManagerPlaceholder
    {
    }
}
