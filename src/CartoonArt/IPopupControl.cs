/*
 * Declares two read-write boolean flags that implementing popup controls must expose.
 */
namespace CartoonArt
{
    public interface IPopupControl
    {
        bool CloseApp { get; set; }

        bool ShowOpenDialogOnExit { get; set; }
    }
}
