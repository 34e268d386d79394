// Stand-in for Google Play Games' GooglePlayGames.BasicApi namespace: src names it only in a using
// line, so this empty configuration type is all there is.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration { }
}
