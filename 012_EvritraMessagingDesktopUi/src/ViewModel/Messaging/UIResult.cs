/*
 * Lists six outcomes a shown UI can report: error, acceptance, decline, or three dismissal causes.
 */
namespace Evritra.Messaging.Desktop.Ui.ViewModel.Messaging
{
    public enum UIResult
    {
        UIDisplayError,
        OfferAccepted,
        UIDimissedBySystem,
        UIDismissedByUser,
        UIDismissedByTimeout,
        OfferDeclined
    }
}
