/// <summary>
/// Marks a script that registers handlers with KoEvents, so they can be removed by script.
/// </summary>
public interface KoEventListener
{
}
