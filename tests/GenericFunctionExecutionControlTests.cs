/*
 * Runs GenericFunctionExecutionControl against a StubPlugin that knows the data references P1 and
 * P2 and the functions F1 "Measure" and F2 "Calibrate", with each control placed on a shown form.
 * The stub raises its events on its own worker thread, so the tests never assume an event has
 * already arrived: they pump the UI thread with WaitFor until a visible effect appears. Starts
 * reads back the StartFunction calls the stub recorded, in call order. With parallelization off,
 * the Console.Error redirection in one test cannot capture output from another test running at the
 * same time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HostStandIn;
using Xunit;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GenericFunctionExecutionControlTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh plugin with its own
    /// worker thread; subscribing to any reference other than P1 or P2 fails.
    /// </summary>
    readonly StubPlugin _plugin = new StubPlugin("P1", "P2");
    readonly StubFunction _function;
    readonly Form _form = new Form();

    public GenericFunctionExecutionControlTests()
    {
        _function = _plugin.AddFunction("F1", "Measure");
        _plugin.AddFunction("F2", "Calibrate");
        // The form is shown before any control is added, so each control in Shown joins a form
        // that already has a window handle.
        _form.Show();
    }

    public void Dispose()
    {
        _form.Dispose();
    }

    /// <summary>
    /// Adds the control to the form first, then connects it with the given init string.
    /// </summary>
    GenericFunctionExecutionControl Shown(string initString)
    {
        GenericFunctionExecutionControl control = new GenericFunctionExecutionControl();
        _form.Controls.Add(control);
        control.Connect(_plugin, initString);
        return control;
    }

    static Button ButtonOf(GenericFunctionExecutionControl control)
    {
        // Relies on the button being the control's first child; the cast throws if it is not.
        return (Button)control.Controls[0];
    }

    /// <summary>
    /// Pumps the UI thread, which serves the plugin's events, until the condition holds.
    /// </summary>
    static void WaitFor(Func<bool> condition)
    {
        // The 10-second limit makes a missing event fail with "timed out" instead of hanging; each
        // pass runs queued UI work through DoEvents, then sleeps 5 ms.
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    Tuple<string, object>[] Starts()
    {
        // The dictionary has no order, but the stub hands out ids from one increasing counter, so
        // sorting by id gives call order even where Write has used up ids in between.
        return _plugin.Started.OrderBy(start => start.Key).Select(start => start.Value).ToArray();
    }

    void WriteAndWait(string reference, string value)
    {
        bool seen = false;
        // The handler is added before Write so the update cannot be missed. It is never removed,
        // but each handler matches only its own value. The null value sent when a subscription
        // starts never matches, because value is never null.
        _plugin.OnUpdate += (id, objectId, newValue) => seen |= value.Equals(newValue);
        _plugin.Write(reference, value);
        WaitFor(() => seen);
    }

    [Fact]
    public void ConnectCopiesTheFunctionAndRejectsBadInitStrings()
    {
        // The function is disabled and hidden before Connect, so the button must take its starting
        // state from the function.
        _function.IsEnabled = false;
        _function.IsVisible = false;
        GenericFunctionExecutionControl control = Shown("<Init FunctionName=\"F1\"/>");
        Assert.Equal("Measure", ButtonOf(control).Text);
        Assert.False(ButtonOf(control).Enabled);

        Exception second = Assert.Throws<Exception>(() => control.Connect(_plugin, "<Init FunctionName=\"F1\"/>"));
        Assert.Contains("already", second.Message);
        GenericFunctionExecutionControl unshown = new GenericFunctionExecutionControl();
        // One string has an unknown attribute and the other is an unclosed element; each must
        // throw with the whole init string in the message.
        foreach (string bad in new[] { "<Init FunctionName=\"F1\" Color=\"red\"/>", "<Init FunctionName=\"F1\"" })
        {
            Exception wrong = Assert.Throws<Exception>(() => unshown.Connect(_plugin, bad));
            Assert.Contains(bad, wrong.Message);
        }
        // A failed Connect leaves the control free to connect; nothing handles HidePlugin here.
        unshown.Connect(_plugin, "<Init FunctionName=\"F1\"/>");
    }

    [Fact]
    public void ClickWithoutFunctionParametersStartsWithoutParameters()
    {
        // With no FunctionParameters, the start is recorded as ("F1", null).
        ButtonOf(Shown("<Init FunctionName=\"F1\"/>")).PerformClick();
        Assert.Equal(Tuple.Create("F1", (object)null), Assert.Single(Starts()));
    }

    [Fact]
    public void EachClickPassesTheLatestValue()
    {
        Button button = ButtonOf(Shown("<Init FunctionName=\"F1\" FunctionParameters=\"P1\"/>"));
        // Each click must pass the reference's value at click time, so "first" and then "second".
        WriteAndWait("P1", "first");
        button.PerformClick();
        WriteAndWait("P1", "second");
        button.PerformClick();
        Assert.Equal(new[] { Tuple.Create("F1", (object)"first"), Tuple.Create("F1", (object)"second") }, Starts());
    }

    [Fact]
    public void TwoControlsEachPassTheirOwnReferencesValue()
    {
        Button first = ButtonOf(Shown("<Init FunctionName=\"F1\" FunctionParameters=\"P1\"/>"));
        Button second = ButtonOf(Shown("<Init FunctionName=\"F2\" FunctionParameters=\"P2\"/>"));
        // Each control has its own subscription, so F1 gets "one" and F2 gets "two", never the
        // other control's value.
        WriteAndWait("P1", "one");
        WriteAndWait("P2", "two");
        first.PerformClick();
        second.PerformClick();
        Assert.Equal(new[] { Tuple.Create("F1", (object)"one"), Tuple.Create("F2", (object)"two") }, Starts());
    }

    [Fact]
    public void FunctionChangesReachTheButtonAndTheHost()
    {
        GenericFunctionExecutionControl control = Shown("<Init FunctionName=\"F1\"/>");
        string raised = "";
        control.HidePlugin += (sender, args) => raised += "Hide ";
        control.ShowPlugin += (sender, args) => raised += "Show ";

        // Hiding must reach the host as HidePlugin and also hide the button; the raised string
        // records the order, "Hide " then "Show ".
        _function.IsVisible = false;
        WaitFor(() => raised == "Hide ");
        Assert.False(ButtonOf(control).Visible);
        _function.IsVisible = true;
        WaitFor(() => raised == "Hide Show ");
        Assert.True(ButtonOf(control).Visible);

        // The worker raises the text change before the enabled change, so the text is checked only
        // after the later change has arrived.
        _function.Text = "Measure again";
        _function.IsEnabled = false;
        WaitFor(() => !ButtonOf(control).Enabled);
        Assert.Equal("Measure again", ButtonOf(control).Text);
    }

    [Fact]
    public void AFailedSubscriptionThrowsCannotObserve()
    {
        StringWriter log = new StringWriter();
        TextWriter standardError = Console.Error;
        // The log is synchronized because the worker thread writes to it while the UI thread reads
        // it; the finally restores the real stream even after a timeout.
        Console.SetError(TextWriter.Synchronized(log));
        try
        {
            // Unknown is not a reference the stub knows, so the subscription reply fails. The
            // message is expected in the log because the stub writes any exception thrown by a
            // handler to standard error.
            Shown("<Init FunctionName=\"F1\" FunctionParameters=\"Unknown\"/>");
            WaitFor(() => log.ToString().Contains("Cannot observe Unknown"));
        }
        finally
        {
            Console.SetError(standardError);
        }
    }

    [Fact]
    public void DisconnectRaisesOnDisconnectedOnceTheSubscriptionIsGone()
    {
        GenericFunctionExecutionControl plain = Shown("<Init FunctionName=\"F1\"/>");
        GenericFunctionExecutionControl subscribed = Shown("<Init FunctionName=\"F2\" FunctionParameters=\"P2\"/>");
        int disconnected = 0;
        plain.OnDisconnected += (sender, args) => disconnected++;
        subscribed.OnDisconnected += (sender, args) => disconnected++;

        plain.Disconnect();
        // The control without a subscription raises OnDisconnected during the Disconnect call
        // itself.
        Assert.Equal(1, disconnected);
        subscribed.Disconnect();
        // The subscribed control waits for the stub's OnUnsubscribed, which is queued on the
        // worker, so the count stays 1 until the UI thread is pumped.
        Assert.Equal(1, disconnected);
        WaitFor(() => disconnected == 2);
    }
}
