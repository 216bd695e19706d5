



/// <summary>
/// Abstract base that lets override fields of any value type be merged untyped.
/// </summary>
public abstract class BaseOverrideField {
	public abstract object Merge(object def);
}
