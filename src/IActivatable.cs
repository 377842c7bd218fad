/// <summary>
/// What an Activator turns on while its switch is active, and off after.
/// </summary>
public interface IActivatable
{
    void Activate();

    void Deactivate();
}
