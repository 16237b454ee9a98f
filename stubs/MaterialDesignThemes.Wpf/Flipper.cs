// Stand-in for MaterialDesignThemes' Flipper: the program only casts an event's sender to it.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class Flipper : ContentControl
    {
    }
}
