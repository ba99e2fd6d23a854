/// <summary>
/// The update server's traffic light for the service, read while on the main menu. Green is all
/// well; Yellow and Red warn of trouble.
/// </summary>
public enum ServerRunStatus
{
    Green = 0,
    Yellow = 1,
    Red = 2,
}
