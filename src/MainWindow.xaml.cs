/*
 * Main window shell; its content comes from the XAML, and App sets its data context.
 */
using System.Windows;

namespace AgentDetectionUtility
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
