/// <summary>
/// Transfer stages in numeric order: DataBegin 0, DataSlice 1 and DataEnd 2.
/// </summary>
public enum eSubCmd_TransmitStage {
    DataBegin,
    DataSlice,
    DataEnd,
}
