using System.Drawing;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common
{
    /// <summary>
    /// This interface is used to transport data about an action of the user between the framework and a module.
    /// </summary>
    public interface IGuiToolbarAction
    {
        string ActionDefinition { get; }
        int FunctionId { get; set; }
        string ModuleId { get; set; }
        string RootMenu { get; }
        string CurrentlyDisplayedMenu { get; }
        string ToolbarName { get; }
        string PressedToolbarItem { get; }
        bool IsOnline { get; }
        Bitmap Screenshot { get; }
    }
}
