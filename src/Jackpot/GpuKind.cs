/*
 * GPU families, each value a separate power of two from Apple at 1 to Other at 2048, so values can
 * be or-ed together; Unknown is 0.
 */
namespace Jackpot {
    public enum GpuKind {
        Unknown = 0,
        Apple = 1,
        ApplePowerVR = 2,
        AndroidPowerVR = 4,
        Adreno3xxAndUnder = 8,
        Adreno4xxAndOver = 16,
        Mali = 32,
        MaliOther = 64,
        Tegra = 128,
        TegraK1OrX1 = 256,
        OtherOpenGLES2xAndUnder = 512,
        OtherOpenGLES3xAndOver = 1024,
        Other = 2048
    }
}
