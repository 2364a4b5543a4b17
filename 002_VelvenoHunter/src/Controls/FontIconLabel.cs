namespace Velveno.Hunter.Controls;

/// <inheritdoc />
public class FontIconLabel : Label
{
    /// <inheritdoc />
    public FontIconLabel()
    {

    }
}
