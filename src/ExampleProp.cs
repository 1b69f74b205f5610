/// <summary>
/// An empty class marked serializable, with no fields or members.
/// </summary>
[System.Serializable]
public class ExampleProp
{
}
