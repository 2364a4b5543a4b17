/*
 * Tells whether the hunting mode count is unique, multiple or undefined.
 */
namespace Velveno.Hunter.Domain;

public enum HuntingModeCount
{
    Unique,
    Multiple,
    Undefined
}
