namespace SYRATO.SELLEZO.ClientService
{
    /// <summary>
    /// Lifecycle used by the service host: Start at startup, Stop at shutdown, Resume after the
    /// machine wakes from suspend.
    /// </summary>
    public interface IService
    {
        void Start();
        void Stop();
        void Resume();
    }
}
