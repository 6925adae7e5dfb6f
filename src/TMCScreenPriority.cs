/// <summary>
/// Twelve priorities numbered 0 to 11; Ambient is lowest at 0 and Urgent highest at 11.
/// </summary>
public enum TMCScreenPriority : int {
    Ambient = 0,
    StoryDialogue = 1,
    AmbientInMindspace = 2,
    AbilityAcquired = 3,
    Map = 4,
    Subtitles = 5,
    SubtitlesAudioLog = 6,
    PopupHelp = 7,
    Options = 8,
    InputBindings = 9,
    ModalDialog = 10,
    Urgent = 11,
}
