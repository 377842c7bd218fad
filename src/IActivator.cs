/// <summary>
/// A switch that an Activator watches.
/// </summary>
public interface IActivator
{
    bool IsActive();
}
