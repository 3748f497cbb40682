/// <summary>
/// Wraps a single UnityEngine.WiiAudioStream behind SnIStream. Every property forwards to that
/// stream. While the field is null, reads return false or zero and writes are ignored.
/// </summary>
public class SnStream : SnIStream
{
    private UnityEngine.WiiAudioStream mAudioStream = null;

    public bool pPlaying { get { return mAudioStream == null ? false : mAudioStream.playing; } }
    public bool pPaused { get { return mAudioStream == null ? false : mAudioStream.paused; } set { if (mAudioStream != null) mAudioStream.paused = value; } }
    public bool pActive { get { return mAudioStream == null ? false : mAudioStream.active; } }
    public uint pPosition { get { return (mAudioStream == null) ? 0 : mAudioStream.position; } }
    public uint pLength { get { return (mAudioStream == null) ? 0 : mAudioStream.length; } }
    public float pVolume{ get { return (mAudioStream == null) ? 0 : mAudioStream.volume; } set { if (mAudioStream != null) mAudioStream.volume = value; } }
    public bool pLoop { get { return mAudioStream == null ? false : mAudioStream.looped; } set { if (mAudioStream != null) mAudioStream.looped = value; } }

    /// <summary>
    /// Internal, so code outside the assembly goes through the Create overloads.
    /// </summary>
    internal SnStream(string inStreamName, int inPriority, float inVolume)
    {
        mAudioStream = new UnityEngine.WiiAudioStream(inStreamName, inPriority, inVolume);
    }

    /// <summary>
    /// Defaults are priority 1 and volume 1.0f; the three overloads differ only in which defaults
    /// they fill.
    /// </summary>
    public static SnIStream Create(string inStreamName) { return new SnStream(inStreamName, 1, 1.0f); }
    public static SnIStream Create(string inStreamName, int inPriority) { return new SnStream(inStreamName, inPriority, 1.0f); }
    public static SnIStream Create(string inStreamName, int inPriority, float inVolume) { return new SnStream(inStreamName, inPriority, inVolume); }

    /// <summary>
    /// Clearing the field makes repeat calls do nothing. Nothing here recreates the stream, so a
    /// stopped instance stays inert.
    /// </summary>
    public void Stop() { if (mAudioStream != null) { mAudioStream.Stop(); mAudioStream = null; } }
}
