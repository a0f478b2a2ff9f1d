/// <summary>
/// Choices for which rigidbody velocities to serialize; OnlyVelocity is the default.
/// </summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity, 
    OnlyAngularVelocity, 
    All
}
