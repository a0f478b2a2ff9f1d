/// <summary>
/// Internal join kinds, from CreateRoom at 0 to JoinOrCreateRoom at 3.
/// </summary>
internal enum JoinType
{ 
    CreateRoom, 
    JoinRoom, 
    JoinRandomRoom, 
    JoinOrCreateRoom 
}
