/*
 * Hands out a TaskFactory identified by name, with a given limit on concurrent tasks.
 */
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface ITaskFactoryProvider
    {
        TaskFactory GetTaskFactory(string name, int maxConcurrentTasks);
    }
}
