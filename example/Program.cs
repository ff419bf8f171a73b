// The Silverlight host's part: starts the App, presses Start, gives the stand-in camera the image
// files, pumps the dispatcher until each frame is processed, and prints what the demo draws.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SeldaLix;

var files = args.ToList();
if (files.Count > 1 && files[0] == "--collector")
{
    DemoEventsCollectorClient.CollectorAddress = files[1];
    files.RemoveRange(0, 2);
}
if (files.Count == 0)
{
    Console.Error.WriteLine("usage: Example [--collector http://127.0.0.1:PORT/Services/DemoEventsCollector.asmx] FRAME.pgm|FRAME.ppm ...");
    return 2;
}

var app = new App();
app.RaiseStartup();
var webcam = (WebcamControl)app.RootVisual;
webcam.FirstFaceDetectedPositionChanged += face => Console.WriteLine("  first face: " + (face.HasValue ? $"{face.Value.X:F0},{face.Value.Y:F0} {face.Value.Width:F0}x{face.Value.Height:F0}" : "none"));

var camera = CaptureDeviceConfiguration.GetDefaultVideoCaptureDevice();
foreach (var file in files)
    camera.Show(file);
((HyperlinkButton)webcam.FindName("startButton")).PerformClick();

var overlay = (Grid)webcam.FindName("detectedFacesGrid");
foreach (var file in files)
{
    Console.WriteLine(file + ":");
    // The frame's capture completes and is processed, then the next frame is asked for.
    webcam.Dispatcher.RunNext();
    webcam.Dispatcher.RunNext();
    foreach (var element in overlay.Children)
    {
        if (element is Border box)
            Console.WriteLine($"  box {box.Margin.Left:F0},{box.Margin.Top:F0} {box.Width:F0}x{box.Height:F0}");
        else if (element is Line line && line.X1 == line.X2)
            Console.WriteLine($"  cross {line.X1:F0},{(line.Y1 + line.Y2) / 2:F0}");
    }
}
return 0;
