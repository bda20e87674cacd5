/*
 * Contract for showing a message under a cancellation token. DisplayResult reports whether the
 * message was shown, clicked, dismissed, rejected as invalid, failed or canceled.
 */
using GenericMessagingPlugin.Model;
using System.Threading;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Notify
{
    public enum DisplayResult
    {
        Unknown,
        Invalid,
        Displayed,
        DisplayedAndClicked,
        DisplayedAndDismissed,
        Error,
        Canceled
    }

    public interface INotificationDisplayAgent
    {
        Task<DisplayResult> DisplayMessageAsync(Message message, CancellationToken cancelToken);
    }
}
