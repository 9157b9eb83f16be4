/*
 * A pollable condition for local notifications, refreshed through Update and queried through
 * IsTriggering.
 */
namespace landetor.Common.LocalNotifications
{
    public interface NotificationTrigger
    {
        void Update();
        bool IsTriggering();
    }
}
