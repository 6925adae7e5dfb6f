/*
 * Three severities 0 to 2: Info, Warning, Error; the default is Info.
 */
namespace InControl {
    public enum LogMessageType : int {
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}
