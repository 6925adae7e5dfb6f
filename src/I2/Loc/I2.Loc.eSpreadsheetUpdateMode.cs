/*
 * Four update modes 0 to 3 in I2.Loc; the default is None.
 */
namespace I2.Loc {
    public enum eSpreadsheetUpdateMode : int {
        None = 0,
        Replace = 1,
        Merge = 2,
        AddNewTerms = 3,
    }
}
