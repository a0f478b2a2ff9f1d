/// <summary>
/// Platform asset numbers as constants: the general value and Android's are both 138, while iOS is
/// 0.
/// </summary>
public static class AssetNumber
{
    public const int ANDROID_NUMBER = 138;
    public const int IOS_NUMBER = 0;
    public const int ASSET_NUMBER = 138;
}
