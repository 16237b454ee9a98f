using System.Windows;

namespace MaterialDesignDemo
{
    /// <summary>
    /// The start: opens MainWindow with the theme and the program's strings merged.
    /// </summary>
    public partial class App : Application
    {
    }
}
