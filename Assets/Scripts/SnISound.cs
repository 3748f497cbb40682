// A playable sound definition.
public interface SnISound
{
}
