/// <summary>
/// Two languages; English is 0 and so the default value.
/// </summary>
public enum Languages {
	English,
	Japanese
}
