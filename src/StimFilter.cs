/// <summary>
/// Predicate that takes a BrainStim and returns a bool.
/// </summary>
public delegate bool StimFilter(BrainStim stim);
