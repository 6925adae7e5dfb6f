/*
 * Struct pairing message text with a LogMessageType; the type defaults to Info.
 */
namespace InControl {
    public struct LogMessage {
        public string text;
        public LogMessageType type;
    }
}
