/*
 * Single-method contract for a task that runs without arguments.
 */
namespace ValmeVan.Domain.Services.Notifications
{
    public interface IMyTask
    {
        void ExecuteTask();
    }
}
