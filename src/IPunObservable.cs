/// <summary>
/// Interface whose single method receives a PhotonStream and PhotonMessageInfo for view
/// serialization.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
