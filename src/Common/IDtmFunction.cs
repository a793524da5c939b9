using System;
using System.Drawing;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common
{
    /// <summary>
    ///   Gives information about a specific function.
    /// </summary>
    public interface IDtmFunction
    {
        /// <summary>
        ///   Event that is raised whenever the function is enabled or disabled.
        /// </summary>
        event EventHandler FunctionChanged;

        /// <summary>
        /// The ID/name of the function.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Is the function currently enabled by the tool(-chain)?
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Is the function locked (cannot be used at the moment).
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Is the function visible (allthough probably disabled).
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Text for displaying the function (e.g. for menu items).
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Image for displaying the function (e.g. for menu items).
        /// </summary>
        Image Image { get; }
    }
}
