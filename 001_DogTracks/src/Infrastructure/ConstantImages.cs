namespace BrilaTix.Infrastructure;

/// <summary>
/// Names of the images that code picks at run time.
/// </summary>
public static class ConstantImages
{
    public const string ic_likes_dark = "ic_likes_dark.png";
    public const string ic_likes_light = "ic_likes_light.png";
    public const string ic_likesnot_dark = "ic_likesnot_dark.png";
    public const string ic_likesnot_light = "ic_likesnot_light.png";
}
