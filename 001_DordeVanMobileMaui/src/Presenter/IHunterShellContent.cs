namespace DordeVan.Mobile.Maui.Presenter
{
    /// <summary>
    /// Marks a page that is a root item of the Shell: starting on it switches to Shell mode.
    /// </summary>
    public interface IHunterShellContent
    {
    }
}
