/*
 * Property kinds in alphabetical order, so None is 5 and default is Color.
 */
namespace CinemaDirector {
    public enum PropertyTypeInfo {
        Color,
        Double,
        Float,
        Int,
        Long,
        None,
        Quaternion,
        Vector2,
        Vector3,
        Vector4
    }
}
