namespace Core
{
    /// <summary>
    /// Queues the game's local notifications; NotificationManager calls ScheduleAll when the game
    /// goes to the background.
    /// </summary>
    public abstract class BaseScheduler
    {
        public abstract void ScheduleAll();
    }
}
