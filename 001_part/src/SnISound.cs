// A playable sound definition.
public interface SnISound
{
	SnIChannel Play();
	SnIChannel Play(bool inForce);
}
