/*
 * Contract for awaitable popups: error and info messages, a custom one with subject and button,
 * and a two-choice question returning bool.
 */
using System.Threading.Tasks;

namespace DordeVan.Mobile.Maui.Services;

public interface IPopupService
{
    Task ErrorPopup(string message);

    Task InfoPopup(string message);

    Task Popup(string subject, string message, string button);

    Task<bool> QuestionPopup(string subject, string question, string firstProposal, string secondProposal);
}
