/// <summary>
/// Contract for objects that expose a readable property name string.
/// </summary>
public interface IGenericProperty
{
	string propertyName { get; }
}
