/// <summary>
/// Names four chunk states: Unload, Calced, BlockLoading and BlockLoaded.
/// </summary>
public enum ChunkStatus
{
    Unload,
    Calced,
    BlockLoading,
    BlockLoaded
}
