/// <summary>
/// Enumerations the scripts share: song types, video rewards, analytics locations and events,
/// income type, play mode and difficulty.
/// </summary>
public enum SONGTYPE
{
    OPEN,
    VIDEO
}

public enum VIDEOREWARD
{
    UNLOCKSONG,
    X2DIAMOND
}

public enum LOCATION_NAME
{
    UNLOCK_PUSH_SONG,
    X2Diamond,
    GAME_SETTINGS
}

public enum FIRE_EVENT
{
    Challenge_Start,
    LocalSong_Remove
}

public enum Income_Type
{
    VIDEO_X2
}

public enum GAME_PLAY
{
    NORMAL,
    CHALLENGE
}

namespace Evvezo.Midi.Configs
{
    public enum Difficulty
    {
        EASY
    }
}
