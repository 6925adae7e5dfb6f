/*
 * Three values 0 to 2; None is 0 and the default.
 */
namespace InControl {
    public enum BindingSourceRejectionType : int {
        None = 0,
        DuplicateBindingOnAction = 1,
        DuplicateBindingOnActionSet = 2,
    }
}
