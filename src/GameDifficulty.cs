// How hard a custom map is, from its players' three-star clears (MapData.getGameDifficulty).
public enum GameDifficulty
{
    Easy,
    Normal,
    Hard,
}
