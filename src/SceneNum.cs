/// <summary>
/// Level numbers passed to Application.LoadLevel and compared with loadedLevel.
/// </summary>
public class SceneNum
{
    public const int Splash = 0;
    public const int Menu = 1;
    public const int Game = 2;
}
