/*
 * Four shapes to draw as wire or solid spheres and cubes, numbered 0 to 3.
 */
namespace ExitGames.Client.GUI {
    public enum GizmoType {
        WireSphere = 0,
        Sphere = 1,
        WireCube = 2,
        Cube = 3
    }
}
