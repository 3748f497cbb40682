// Handle to a streamed (disc) sound.
public interface SnIStream
{
}
