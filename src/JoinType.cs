/// <summary>
/// Internal enum of four join modes 0 to 3; the default is CreateGame.
/// </summary>
internal enum JoinType : int {
    CreateGame = 0,
    JoinGame = 1,
    JoinRandomGame = 2,
    JoinOrCreateOnDemand = 3,
}
