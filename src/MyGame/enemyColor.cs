namespace MyGame
{
    /// <summary>
    /// Colour of an enemy; each colour has its own bullet pattern.
    /// </summary>
    public enum enemyColor
    {
        Blue,
        Red,
        Green,
        Purple,
        Teal,
        Gray
    }
}
