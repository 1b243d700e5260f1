namespace MainApp
{
    /// <summary>
    /// A game's state, kept as an int in GameStateInfo.gameState.
    /// </summary>
    public enum GameState
    {
    }
}
