// Stand-in for the CRIWARE library class: the switch telling it to read sound files from the
// downloaded copies in persistentDataPath rather than from StreamingAssets.
public static class CriWare
{
	public static bool downloadAssets;
}
