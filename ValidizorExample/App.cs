/*
 * Starts the WPF application: Main creates the App, sets Window1.xaml as its startup window, then
 * runs it on a single-threaded apartment thread.
 */
using System;
using System.Windows.Controls;

namespace ValidizorExample {
    public class App : System.Windows.Application {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }
        
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void Main() {
            ValidizorExample.App app = new ValidizorExample.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
