// Named UI item priorities.
namespace qualavex
{
	public static class LayerType
	{
		public const int Invisible = 16;
	}
}
