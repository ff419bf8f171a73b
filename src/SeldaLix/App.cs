using System.Windows;

namespace SeldaLix
{
    /// <summary>
    /// Shows the webcam control with its Start button, and reports the start.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var webcamControl = new WebcamControl();
            webcamControl.Initialize("Start");
            this.RootVisual = webcamControl;
            DemoEventsCollectorClient.SendEvent("Startup", WebcamControl.AssemblyVersion);
        }
    }
}
