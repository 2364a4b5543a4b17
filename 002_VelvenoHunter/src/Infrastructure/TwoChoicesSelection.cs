/*
 * Represents a choice between two options, LEFT or RIGHT.
 */
namespace Velveno.Hunter.Infrastructure;

public enum TwoChoicesSelection
{
    LEFT,
    RIGHT
}
