/*
 * The About window hides instead of closing, so the same instance can be shown again later.
 */
using System.ComponentModel;

namespace digiMIX18
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : System.Windows.Window
    {
        public AboutWindow() => InitializeComponent();

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }
    }
}
