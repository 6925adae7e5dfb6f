/// <summary>
/// Four heuristic choices 0 to 3; None is last, so the default is Manhattan.
/// </summary>
public enum Heuristic : int {
    Manhattan = 0,
    DiagonalManhattan = 1,
    Euclidean = 2,
    None = 3,
}
