/// <summary>
/// Choices for which transform parts to serialize, from OnlyPosition at 0 to All at 4.
/// </summary>
public enum OnSerializeTransform
{
    OnlyPosition, 
    OnlyRotation, 
    OnlyScale, 
    PositionAndRotation, 
    All
}
