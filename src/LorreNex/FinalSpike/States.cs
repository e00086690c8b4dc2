/*
 * The states that the game's scripts switch between: a player's movement and hit states, the
 * ball's flight states, the match flow, the game mode chosen on the title, and the steps of the
 * select and title screens. The first member of each is the one a new field starts with.
 */
namespace LorreNex.FinalSpike {
    public enum PlayerStates { NONE, IDLE, RUNNING, JUMPING, FALLING, FASTFALLING, CROUCHING, SLIDING, SPIKING, AIRSPIKING, SETTING, STUNNED, WIN, LOSE }

    // Not WAITING first: BallScript.Awake's SetCurrentState(WAITING) must run its entry.
    public enum BallStates { FALLING, WAITING, HITUP, SPIKED, FSPIKED, PSET, DEFLECTED, OUTOFBOUNDS, SCORED }

    public enum GameStates { NONE, PREGAME, PLAY, GAMEEND }

    public enum GameType { NONE, VS_SINGLES, PRACTICE }

    public enum SelectScreenStates { SETUP, CHARASELECT, CHARASELECTCANCEL, STAGESELECT, STAGESELECT_RANDOMIZING, BTNCONFIG, END }

    public enum TitleScreenStates { INITIALIZE, MAIN, GAMETYPE, OPTIONS, OPT_MATCHSETTINGS, OPT_SOUNDSETTINGS, CONTROLS, CREDITS }
}
