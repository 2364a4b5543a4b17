/*
 * Enumerates connection states: NotConnected, Expired, NewSeason and Connected.
 */
namespace Velveno.Hunter.Domain;

public enum AuthStatus
{
    NotConnected,
    Expired,
    NewSeason,
    Connected
}
