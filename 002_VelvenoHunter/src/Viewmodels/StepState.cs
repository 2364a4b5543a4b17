/*
 * Names three step states: First, Default and Last.
 */
namespace Velveno.Hunter.Viewmodels;

public enum StepState
{
    First,
    Default,
    Last
}
