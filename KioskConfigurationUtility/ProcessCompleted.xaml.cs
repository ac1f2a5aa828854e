/*
 * Confirmation window that MainWindow's timer shows after the final save, shortly before the
 * application shuts down.
 */
namespace KioskConfigurationUtility
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ProcessCompleted.xaml
    /// </summary>
    public partial class ProcessCompleted : Window
    {
        public ProcessCompleted()
        {
            InitializeComponent();
        }
    }
}
