/*
 * Names the two sides, LEFT and RIGHT, used for samples.
 */
namespace Velveno.Hunter.Infrastructure;

public enum SampleSide
{
    LEFT,
    RIGHT
}
