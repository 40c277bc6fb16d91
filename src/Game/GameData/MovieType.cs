/*
 * Names kinds of movie, with None as the zero default, and IntroCutscene carries display text.
 */
namespace Game.GameData
{
    public enum MovieType
    {
        None,
        Inn,
        Camp,
        Watcher,
        [System.ComponentModel.Description("Intro Cutscene")]
        IntroCutscene,
    }
}
