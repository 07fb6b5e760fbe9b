/*
 * Single-method contract for hiding the on-screen keyboard.
 */
namespace BrivaVan.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
