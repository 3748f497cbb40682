// Calorie component of the QB pass drill: its table rows are the throw lengths.
public class QBPassGameCalories : GameCalorie
{
	public enum ThrowType
	{
		SHORT,
		MEDIUM,
		LONG
	}
}
