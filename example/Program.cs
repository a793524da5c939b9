// Plays the host framework: a window holding the control, connected to the stand-in plugin with
// one function and one data reference. Arguments: the init string, and a value for the reference.
using System;
using System.Windows.Forms;
using HostStandIn;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string initString = args.Length > 0 ? args[0] : "<Init FunctionName=\"Calibrate\" FunctionParameters=\"CalibrationValue\"/>";
        StubPlugin plugin = new StubPlugin("CalibrationValue");
        plugin.AddFunction("Calibrate", "Calibrate device");
        plugin.OnFunctionStarted += (id, success) => Console.WriteLine("Started " + Describe(plugin, id) + ": " + success);
        plugin.OnFunctionFinished += (id, success) => Console.WriteLine("Finished " + Describe(plugin, id) + ": " + success);

        Form form = new Form();
        form.Text = "Example host";
        GenericFunctionExecutionControl control = new GenericFunctionExecutionControl();
        form.Controls.Add(control);
        control.ShowPlugin += (s, e) => control.Show();
        control.HidePlugin += (s, e) => control.Hide();

        bool disconnected = false;
        control.OnDisconnected += (s, e) =>
        {
            Console.WriteLine("OnDisconnected");
            disconnected = true;
            form.BeginInvoke(new MethodInvoker(form.Close));
        };
        // The window closes once the control reports that it is disconnected.
        form.FormClosing += (s, e) =>
        {
            if (disconnected) return;
            e.Cancel = true;
            control.Disconnect();
        };
        form.Shown += (s, e) =>
        {
            control.Connect(plugin, initString);
            if (args.Length > 1) plugin.Write("CalibrationValue", args[1]);
        };
        Application.Run(form);
    }

    static string Describe(StubPlugin plugin, int id)
    {
        Tuple<string, object> start = plugin.Started[id];
        return start.Item1 + "(" + start.Item2 + ")";
    }
}
