using System.Windows;

namespace LorladexSetupGuide
{
    public class App : Application
    {
    }
}
