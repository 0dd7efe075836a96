/*
 * Declares a theme loader that loads from a file, returns a colour or the caller's default,
 * returns images and reports borderless mode.
 */
using System.Drawing;

namespace AlnoZa.AppFxApi
{
    public interface IThemeLoader
    {
        bool Load(string fileName);
        Color GetColor(string elementName, Color defaultValue);
        Image GetImage(string elementName);
        bool IsBorderless { get; }
    }   
}
