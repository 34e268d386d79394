/// <summary>
/// Two music tracks; Normal is another name for Main, value 0.
/// </summary>
public enum BackgroundMusic
{
    Main,
    Battle,
    Normal = Main
}
