/// <summary>
/// The file behind a GameImage. IsNullFile is set when no such file exists, so the image keeps its blank
/// placeholder and is never loaded again.
/// </summary>
public class GameImageData
{
    public string FullPath;
    public bool IsNullFile = false;

    public GameImageData( string FullPath )
    {
        this.FullPath = FullPath;
    }
}
