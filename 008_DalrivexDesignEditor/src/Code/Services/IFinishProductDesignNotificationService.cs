/*
 * Exposes whether the notification is enabled and sends a JSON object notification asynchronously.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface IFinishProductDesignNotificationService
    {
        bool IsFinishProductDesignNotificationEnabled { get; }

        Task Notify(JObject jsonNotificationData);
    }
}
