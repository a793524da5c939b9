/*
 * Round-trips a GuiToolbarAction through BinaryFormatter and a MemoryStream, checking that every
 * constructor value and the screenshot's size and pixels come back, and that a null screenshot
 * stays null.
 */
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;

public class GuiToolbarActionTests
{
    static GuiToolbarAction RoundTrip(GuiToolbarAction action)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, action);
        // Rewinds the stream so Deserialize reads from the start.
        stream.Position = 0;
        return (GuiToolbarAction)formatter.Deserialize(stream);
    }

    [Fact]
    public void EveryFieldAndTheScreenshotSurviveSerialization()
    {
        Bitmap screenshot = new Bitmap(2, 2);
        screenshot.SetPixel(0, 0, Color.Red);
        screenshot.SetPixel(1, 1, Color.Blue);
        GuiToolbarAction copy = RoundTrip(new GuiToolbarAction("Action", 7, "Module", "Root", "Shown", "Toolbar", "Item", true, screenshot));

        Assert.Equal("Action", copy.ActionDefinition);
        Assert.Equal(7, copy.FunctionId);
        Assert.Equal("Module", copy.ModuleId);
        Assert.Equal("Root", copy.RootMenu);
        Assert.Equal("Shown", copy.CurrentlyDisplayedMenu);
        Assert.Equal("Toolbar", copy.ToolbarName);
        Assert.Equal("Item", copy.PressedToolbarItem);
        Assert.True(copy.IsOnline);
        Assert.Equal(new Size(2, 2), copy.Screenshot.Size);
        // Colors are compared by ARGB value because GetPixel returns an unnamed color, which
        // Color.Equals would not treat as equal to the named Color.Red.
        Assert.Equal(Color.Red.ToArgb(), copy.Screenshot.GetPixel(0, 0).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), copy.Screenshot.GetPixel(1, 1).ToArgb());

        Assert.Null(RoundTrip(new GuiToolbarAction("Action", 7, "Module", "Root", "Shown", "Toolbar", "Item", false, null)).Screenshot);
    }
}
