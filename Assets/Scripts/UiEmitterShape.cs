// Shape of the area a UI emitter spawns particles in.
namespace qualavex
{
	public enum UiEmitterShape
	{
		Rectangle,
		Ellipse,
	}
}
